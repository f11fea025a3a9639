/*
 * Stand-in for WMI's Win32_Service class, compiled in off Windows, where Mono's
 * System.Management throws NotImplementedException. It reads and changes the services file
 * of the Service Control Manager stand-in (ServiceController.cs, SERVICES_FILE).
 */
namespace System.Management
{
    using System;
    using System.ServiceProcess;

    /// <summary>
    /// A WMI object path, such as Win32_Service.Name='MSSQLSERVER'.
    /// </summary>
    internal class ManagementPath
    {
        private string path;

        public ManagementPath(string path)
        {
            this.path = path;
        }

        internal string Path
        {
            get { return this.path; }
        }
    }

    /// <summary>
    /// One Win32_Service instance, named by its path's Name key, where \ and ' may be escaped by a backslash.
    /// </summary>
    internal class ManagementObject : IDisposable
    {
        private string name;

        public ManagementObject(ManagementPath path)
        {
            string p = path.Path;
            int start = p.IndexOf("Name='") + "Name='".Length;
            this.name = p.Substring(start, p.LastIndexOf('\'') - start).Replace("\\'", "'").Replace("\\\\", "\\");
        }

        public object this[string propertyName]
        {
            get
            {
                if (propertyName != "StartMode")
                {
                    throw new ManagementException("Not found");
                }

                return this.Find()[2];
            }
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "ChangeStartMode")
            {
                throw new ManagementException("Method not found");
            }

            this.Find();
            string mode = (string)args[0];
            if (mode != "Automatic" && mode != "Manual" && mode != "Disabled")
            {
                // WMI's return value for an invalid parameter.
                return 21u;
            }

            ServicesFile.Change(this.name, 2, mode == "Automatic" ? "Auto" : mode);
            return 0u;
        }

        public void Dispose()
        {
        }

        private string[] Find()
        {
            try
            {
                return ServicesFile.Find(this.name);
            }
            catch (InvalidOperationException)
            {
                throw new ManagementException("Not found");
            }
        }
    }

    /// <summary>
    /// A WMI failure.
    /// </summary>
    [Serializable]
    internal class ManagementException : Exception
    {
        public ManagementException(string message)
            : base(message)
        {
        }
    }
}
