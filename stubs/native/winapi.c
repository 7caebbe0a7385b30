/*
 * Stand-in for the Windows system libraries that the project P/Invokes (advapi32, kernel32), built by the
 * build with gcc and found by Mono through the <dllmap> in each assembly's .dll.config.
 * - The 32-bit registry view (RegOpenKeyEx, RegQueryValueEx, RegCloseKey): it does not exist here, so every
 *   key is answered as not found.
 * - LogonUser checks the name and password against this machine's own accounts (the shadow file, readable by
 *   root) and gives the account's uid as the token, because Mono's WindowsIdentity takes a uid as its token.
 * - CloseHandle accepts that token.
 */
#include <crypt.h>
#include <errno.h>
#include <pwd.h>
#include <shadow.h>
#include <stdint.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_LOGON_FAILURE 1326

int RegOpenKeyEx(uintptr_t key, const void *subKey, uint32_t options, int32_t access, intptr_t *result)
{
	*result = 0;
	return ERROR_FILE_NOT_FOUND;
}

int RegQueryValueEx(intptr_t key, const void *valueName, int32_t reserved, uint32_t *type, void *data, uint32_t *size)
{
	return ERROR_FILE_NOT_FOUND;
}

int RegCloseKey(intptr_t key)
{
	return ERROR_SUCCESS;
}

int LogonUser(const char *userName, const char *domain, const char *password, int32_t logonType, int32_t logonProvider, intptr_t *token)
{
	struct passwd *account = userName ? getpwnam(userName) : NULL;
	struct spwd *shadow = userName ? getspnam(userName) : NULL;
	const char *hash = shadow ? shadow->sp_pwdp : (account ? account->pw_passwd : NULL);
	const char *computed;

	*token = 0;
	if (account == NULL || hash == NULL || password == NULL || hash[0] == '\0' || hash[0] == '!' || hash[0] == '*')
	{
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	computed = crypt(password, hash);
	if (computed == NULL || strcmp(computed, hash) != 0)
	{
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	*token = (intptr_t)account->pw_uid;
	return 1;
}

int CloseHandle(intptr_t handle)
{
	return 1;
}
