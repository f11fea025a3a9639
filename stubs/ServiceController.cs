/*
 * Stand-in for Windows' Service Control Manager, compiled in off Windows, where Mono's
 * System.ServiceProcess.ServiceController throws NotImplementedException. The services
 * installed on this machine are the lines of the text file named by the environment variable
 * SERVICES_FILE, one a line: Name|Status|StartMode|CanPauseAndContinue
 * (e.g. MSSQLSERVER|Running|Auto|True); a line starting with # is a comment. Every read reads
 * the file and every change rewrites it, so that the tray program and the service, two
 * processes, see the same services.
 * Names match without regard to case, as on Windows.
 */
namespace System.ServiceProcess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    internal enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// Controls one installed service, as the SCM does.
    /// </summary>
    internal class ServiceController
    {
        private string machinename = ".";

        public string MachineName
        {
            get { return this.machinename; }
            set { this.machinename = value; }
        }

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), this.Field(1)); }
        }

        public bool CanPauseAndContinue
        {
            get { return bool.Parse(this.Field(3)); }
        }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            foreach (string[] fields in ServicesFile.Read())
            {
                ServiceController sc = new ServiceController();
                sc.ServiceName = fields[0];
                services.Add(sc);
            }

            return services.ToArray();
        }

        public void Start()
        {
            if (this.Field(2) == "Disabled")
            {
                throw new InvalidOperationException("Cannot start service " + this.ServiceName + " on computer '" + this.machinename + "': the service is disabled.");
            }

            this.SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            this.SetStatus(ServiceControllerStatus.Stopped);
        }

        public void Pause()
        {
            this.SetStatus(ServiceControllerStatus.Paused);
        }

        public void Continue()
        {
            this.SetStatus(ServiceControllerStatus.Running);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (this.Status != desiredStatus)
            {
                if (DateTime.Now > end)
                {
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                }

                Thread.Sleep(250);
            }
        }

        public void Refresh()
        {
            // Status is read from the file every time: there is nothing cached to clear.
        }

        public void Dispose()
        {
            // No handle is held: the file is opened only while it is read or written.
        }

        private string Field(int index)
        {
            return ServicesFile.Find(this.ServiceName)[index];
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            ServicesFile.Change(this.ServiceName, 1, status.ToString());
        }
    }

    /// <summary>
    /// Reads and rewrites the file of installed services that SERVICES_FILE names.
    /// </summary>
    internal static class ServicesFile
    {
        internal static List<string[]> Read()
        {
            List<string[]> services = new List<string[]>();
            string path = Environment.GetEnvironmentVariable("SERVICES_FILE");
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    if (IsService(line))
                    {
                        services.Add(line.Trim().Split('|'));
                    }
                }
            }

            return services;
        }

        internal static string[] Find(string name)
        {
            foreach (string[] fields in Read())
            {
                if (String.Equals(fields[0], name, StringComparison.OrdinalIgnoreCase))
                {
                    return fields;
                }
            }

            throw NotInstalled(name);
        }

        internal static void Change(string name, int index, string value)
        {
            bool found = false;
            string path = Environment.GetEnvironmentVariable("SERVICES_FILE");
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            for (int i = 0; i < lines.Length; i++)
            {
                string[] fields = lines[i].Trim().Split('|');
                if (IsService(lines[i]) && String.Equals(fields[0], name, StringComparison.OrdinalIgnoreCase))
                {
                    fields[index] = value;
                    lines[i] = String.Join("|", fields);
                    found = true;
                }
            }

            if (!found)
            {
                throw NotInstalled(name);
            }

            // Written beside the file, then moved over it, so that the other process never reads half a file.
            File.WriteAllLines(path + ".new", lines);
            File.Replace(path + ".new", path, null);
        }

        private static bool IsService(string line)
        {
            return line.Trim().Length > 0 && !line.StartsWith("#");
        }

        private static InvalidOperationException NotInstalled(string name)
        {
            return new InvalidOperationException("Service " + name + " was not found on this computer.");
        }
    }
}
