#!/usr/bin/env bash
# The slapd that the LDAP tests run against: bash tests/ldap/slapd.sh start|stop
# Settings from the environment: LDAP_TEST_HOST (default 127.0.0.1), LDAP_TEST_PORT (33389) and
# LDAP_TEST_DIR (/tmp/security-slapd: config, data, pid and the server certificate made at start).
# start prints the export line that the tests read (eval "$(bash tests/ldap/slapd.sh start)").
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
host=${LDAP_TEST_HOST:-127.0.0.1} port=${LDAP_TEST_PORT:-33389} dir=${LDAP_TEST_DIR:-/tmp/security-slapd}
uri="ldap://$host:$port"
stop() {
	[ -f "$dir/slapd.pid" ] || return 0
	local pid; pid=$(cat "$dir/slapd.pid")
	kill "$pid" 2>/dev/null || true
	for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
	rm -f "$dir/slapd.pid"
}
case "${1:-}" in
start)
	stop
	rm -rf "$dir" && mkdir -p "$dir/data"
	if [[ $host =~ ^[0-9.]+$ ]]; then san="IP:$host"; else san="DNS:$host"; fi
	openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=$host" -addext "subjectAltName=$san" \
		-keyout "$dir/server.key" -out "$dir/server.crt" 2>/dev/null
	sed "s|@DIR@|$dir|g" "$here/slapd.conf" > "$dir/slapd.conf"
	/usr/sbin/slapd -f "$dir/slapd.conf" -h "$uri/"
	for _ in $(seq 50); do ldapsearch -x -H "$uri" -b "" -s base >/dev/null 2>&1 && break; sleep 0.2; done
	ldapadd -x -H "$uri" -D cn=admin,dc=example,dc=com -w admin-secret -f "$here/seed.ldif" >/dev/null
	echo "export LDAP_TEST_HOST=$host LDAP_TEST_PORT=$port LDAP_TEST_DIR=$dir"
	;;
stop) stop ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
