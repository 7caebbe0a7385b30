using System;
using System.Globalization;
using System.Threading;
using LMBrickDotNetWrapper;
using SecurityServices;
using SecurityServices.SyslogClient;
using SecurityServices.SyslogClient.Events;

namespace Example
{
    /// <summary>
    /// What a caller of the two libraries does first. Usage: Example.exe syslog-host syslog-port
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe syslog-host syslog-port");
                return 2;
            }
            int failures = 0;

            // A self-signed certificate with a subject alternative name, put in the whitelist store and validated.
            ICertificateManager certificates = new CertificateMngt();
            ISubjectAltNameList names = new SubjectAltNameList();
            names.AddSubjectAlternativeName(SanType.DnsName, "example.local");
            ICertificate certificate = certificates.CreateSelfSignedCertificate("SecurityExample", CertAuthenticationType.NoAuthentication, "", 0, 0, "Example", null, names);
            if (certificate == null)
            {
                Console.WriteLine("certificate: not created: " + certificates.GetErrorMessage());
                failures++;
            }
            else
            {
                bool added = certificates.AddCertificateToWhiteListStore(certificate);
                bool valid = certificates.ValidateCertificate("example.local", certificate);
                Console.WriteLine("certificate: {0}, whitelisted: {1}, valid: {2}", certificate.GetThumbprint(), added, valid);
                certificates.RemCertificateFromStore(certificate);
                failures += added && valid ? 0 : 1;
            }

            // One authentication message to the syslog server.
            try
            {
                ISyslogClient syslog = new SecurityServices.SyslogClient.SyslogClient();
                ISyslogMessageFactory messages = syslog.getSyslogMessageFactory();
                messages.SetSender(syslog.getSyslogMessageSenderFactory().createSyslogUdpServer(args[0], int.Parse(args[1], CultureInfo.InvariantCulture)));
                messages.SetAppName("Example");
                messages.SetTargetStandard(Standard._62443);
                messages.AuthenticationMessage("Example", AuthenticationEvent.CONNECTION_SUCCESS, syslog.getCTI013Messages().ConnectionSuccess_Logon(), "lo", args[0], Environment.UserName);
                // The message is sent by the factory's worker; SetSender(null) ends the worker and drops what is still queued.
                Thread.Sleep(1000);
                messages.SetSender(null);
                Console.WriteLine("syslog: authentication message sent to {0}:{1}", args[0], args[1]);
            }
            catch (Exception e)
            {
                Console.WriteLine("syslog: " + e.Message);
                failures++;
            }

            // The licence: the stand-in of the licence library refuses it.
            using (var brick = new CommonLoadBrick("Example", "1.0"))
            {
                Console.WriteLine("licence: " + (brick.IsInitialized ? "initialized" : "not initialized"));
            }
            return failures == 0 ? 0 : 1;
        }
    }
}
