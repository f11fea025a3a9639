/*
 * Gives each test a services file of its own, a service running in an application domain of its
 * own, and reflective access to private members. WriteServices points SERVICES_FILE at a new
 * temporary file, which every later ServiceController and ManagementObject read then sees.
 * StartService must come before Call, which reaches the service's IPC endpoint at Url, and
 * StopService ends that service. Invoke unwraps TargetInvocationException so tests see the called
 * method's own exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The services file of the stand-in for the SCM and WMI, the service of 002 as mono-service
    /// starts it, and a client that reaches it over IPC as the tray program does.
    /// </summary>
    static class Harness
    {
        public const string Url = "ipc://sqlservicemanager/ServiceManager.rem";

        /// <summary>
        /// Set by StartService and used by StopService; a second StartService overwrites both, so
        /// only the latest service can be stopped.
        /// </summary>
        static AppDomain domain;
        static Host service;

        public static void WriteServices(params string[] lines)
        {
            // A new GUID in each name keeps each test's file apart, so no earlier test's changes
            // carry over.
            string path = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, lines);
            // Environment variables belong to the process, so the service's domain, which shares
            // the process, reads the same file.
            Environment.SetEnvironmentVariable("SERVICES_FILE", path);
        }

        /// <summary>The services file's line for a service.</summary>
        public static string Line(string name)
        {
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("SERVICES_FILE")))
            {
                // Matches with case and with the following separator, so Line("MSSQL") does not
                // match MSSQLSERVER's line; callers pass names as the file spells them.
                if (line.StartsWith(name + "|"))
                {
                    return line;
                }
            }

            return null;
        }

        /// <summary>Starts the service in an application domain of its own, as in a process of its own.</summary>
        public static void StartService()
        {
            // Reuses this domain's setup so the new domain finds the same assemblies and
            // configuration.
            domain = AppDomain.CreateDomain("service", null, AppDomain.CurrentDomain.SetupInformation);
            service = (Host)domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
            // Invoke also finds non-public methods, so OnStart is reached directly, with an empty
            // argument array.
            service.Run("OnStart", new object[] { new string[0] });
        }

        public static void StopService()
        {
            service.Run("OnStop");
            // Unloading after OnStop discards the service object and all its state, so the next
            // StartService begins from a new one.
            AppDomain.Unload(domain);
        }

        class Host : MarshalByRefObject
        {
            SQLServiceManager.SQLServiceManager service = new SQLServiceManager.SQLServiceManager();

            public void Run(string method, params object[] args)
            {
                Invoke(this.service, method, args);
            }
        }

        /// <summary>Calls ServiceAction or SetServiceStartupType over IPC.</summary>
        public static Exception Call(string method, params object[] args)
        {
            // The remote type is looked up by name in the service's assembly; Activator.GetObject
            // only builds a proxy for Url, so an unreachable endpoint fails at the call, not here.
            Type type = typeof(SQLServiceManager.SQLServiceManager).Assembly.GetType("brarevel.ServiceManager.ServiceManager");
            // The called methods return an Exception, null on success, so the cast yields the
            // failure the service reports.
            return (Exception)Invoke(Activator.GetObject(type, Url), method, args);
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the method's own exception, so tests see for example
                // InvalidOperationException rather than the reflection wrapper.
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            // Finds only private fields declared on the target's own type, not those of its base
            // classes.
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms for up to 15 seconds, then throws TimeoutException.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException();
                }

                Thread.Sleep(100);
            }
        }
    }
}
