// Stands in for the framework's System.DirectoryServices, whose Mono copy speaks LDAP only: the members that
// UserManager calls, on the WinNT provider's path "WinNT://<machine>,computer". Windows' local account
// database can't be had here, so its users and groups are this machine's own, read with getent and changed
// with useradd, groupadd, chpasswd, usermod, gpasswd, userdel and groupdel (as root).
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private readonly string m_strName;
        private readonly string m_strClass;
        private bool m_bExists;
        private string m_strPassword;
        private string m_strDescription;

        public DirectoryEntry(string path)
        {
            Path = path;
            m_bExists = true;
        }

        internal DirectoryEntry(string name, string schemaClassName, bool exists)
        {
            Path = "WinNT://" + Environment.MachineName + "/" + name;
            m_strName = name;
            m_strClass = schemaClassName;
            m_bExists = exists;
        }

        public string Path { get; private set; }

        public DirectoryEntries Children
        {
            get
            {
                // Only the machine's own computer entry serves Children here, and any other path
                // or a user or group entry throws NotSupportedException, whereas the framework's
                // DirectoryEntry returns the children of whatever object its path binds to.
                if (m_strClass != null || !string.Equals(Path, "WinNT://" + Environment.MachineName + ",computer", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Path not served: " + Path);
                return new DirectoryEntries();
            }
        }

        // Put and SetPassword are kept until CommitChanges (a group has no comment field, so its Description is
        // dropped); a group's Add and a user's ChangePassword act at once.
        public object Invoke(string methodName, params object[] args)
        {
            // Only these four method names are served and any other throws NotSupportedException,
            // while the framework's Invoke calls the named ADSI method by late binding.
            if (methodName == "Put" && m_strClass != null && args.Length == 2 && (string)args[0] == "Description")
                m_strDescription = (string)args[1];
            else if (methodName == "SetPassword" && m_strClass == "user")
                m_strPassword = (string)args[0];
            else if (methodName == "Add" && m_strClass == "group")
                DirectoryEntries.Run("gpasswd", "-a " + ((string)args[0]).Substring(((string)args[0]).LastIndexOf('/') + 1) + " " + m_strName, null);
            else if (methodName == "ChangePassword" && m_strClass == "user")
            {
                IntPtr token = IntPtr.Zero;
                if (!LogonUser(m_strName, ".", (string)args[0], 2, 0, ref token))
                    throw new COMException("The specified network password is not correct.", unchecked((int)0x80070056));
                DirectoryEntries.Run("chpasswd", string.Empty, m_strName + ":" + (string)args[1]);
            }
            else
                throw new NotSupportedException("Method not served: " + methodName);
            return null;
        }

        public void CommitChanges()
        {
            if (!m_bExists)
            {
                DirectoryEntries.Run(m_strClass == "user" ? "useradd" : "groupadd", (m_strClass == "user" ? "-M " : "") + m_strName, null);
                m_bExists = true;
            }
            if (m_strPassword != null)
                DirectoryEntries.Run("chpasswd", string.Empty, m_strName + ":" + m_strPassword);
            if (m_strDescription != null && m_strClass == "user")
                DirectoryEntries.Run("usermod", "-c \"" + m_strDescription + "\" " + m_strName, null);
            m_strPassword = null;
            m_strDescription = null;
        }

        /// <summary>
        /// Name and SchemaClassName are internal here, while the framework's DirectoryEntry exposes
        /// both as public properties.
        /// </summary>
        internal string Name { get { return m_strName; } }

        internal string SchemaClassName { get { return m_strClass; } }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, ref IntPtr token);
    }

    public class DirectoryEntries
    {
        internal DirectoryEntries() { }

        // Throws when there is no such account or group, as the WinNT provider does.
        public DirectoryEntry Find(string name, string schemaClassName)
        {
            if (Run("getent", Database(schemaClassName) + " " + name, null, false) != 0)
                throw new COMException("The " + schemaClassName + " name could not be found.", unchecked((int)0x800708AD));
            return new DirectoryEntry(name, schemaClassName, true);
        }

        public DirectoryEntry Add(string name, string schemaClassName)
        {
            // Only the user and group classes are accepted, while the framework hands any schema
            // class name to the provider.
            Database(schemaClassName);
            return new DirectoryEntry(name, schemaClassName, false);
        }

        public void Remove(DirectoryEntry entry)
        {
            Run(entry.SchemaClassName == "user" ? "userdel" : "groupdel", entry.Name, null);
        }

        private static string Database(string schemaClassName)
        {
            if (schemaClassName == "user") return "passwd";
            if (schemaClassName == "group") return "group";
            throw new NotSupportedException("Class not served: " + schemaClassName);
        }

        internal static void Run(string command, string arguments, string input)
        {
            Run(command, arguments, input, true);
        }

        private static int Run(string command, string arguments, string input, bool check)
        {
            var start = new ProcessStartInfo(command, arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                if (input != null) process.StandardInput.WriteLine(input);
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (check && process.ExitCode != 0)
                    throw new COMException(command + " failed (" + process.ExitCode + "): " + error.Trim());
                return process.ExitCode;
            }
        }
    }
}
