/*
 * Starts, stops, pauses or resumes a local Windows service, and changes a service's startup mode
 * through WMI. It acts only on names that CheckService accepts as database-related. Both public
 * methods return a failure as an Exception value instead of throwing it. They return null both on
 * success and when the name is rejected. Callers must satisfy the strong-name identity demand on
 * the class, and because it derives from MarshalByRefObject, an instance can be used by reference
 * across application domains.
 */
namespace brarevel.ServiceManager
{
    using SQL2005_Service_Manager;
    using System;
    using System.Management;
    using System.Security.Permissions;
    using System.ServiceProcess;

    /// <summary>
    /// Defines the <see cref="ServiceManager" />.
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100f997c2248ee0599af0599f1621bf234b84fb518dd378ff67444f5acad7f7bfa0100a19ab9ea42385d619fa639122f857b0f42b497cd687f65863ef7e776211c122f5b7e49bb94732251c9a4022997662fae1ff2106276db457f02f022cd251ce7168b0558ca59a249733272def908f067637b0f9c8202058ed0654f701ca65bb")]
    public class ServiceManager : MarshalByRefObject
    {
        /// <summary>
        /// The switch compares these action strings exactly, including case. Any other action does
        /// nothing and returns null.
        /// </summary>
        private const string START = "START";
        private const string STOP = "STOP";
        private const string PAUSE = "PAUSE";

        /// <summary>
        /// How long an action waits for the service to reach its new state before the wait's
        /// TimeoutException is returned.
        /// </summary>
        private static readonly TimeSpan WAITTIMEOUT = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager"/> class.
        /// </summary>
        public ServiceManager()
        {
        }

        /// <summary>
        /// The ServiceAction.
        /// </summary>
        /// <param name="currentservice">The currentservice<see cref="string"/>.</param>
        /// <param name="action">The action<see cref="string"/>.</param>
        /// <returns>The <see cref="Exception"/>.</returns>
        public Exception ServiceAction(string currentservice, string action)
        {
            // A null name or action is ignored and reported as success. This check also keeps null
            // from reaching CheckService.
            if (currentservice != null && action != null)
            {
                if (this.CheckService(currentservice))
                {
                    // The controller always targets the local machine. Errors from reading the
                    // status and from the requested action come back as the return value.
                    System.ServiceProcess.ServiceController sc = new ServiceController();
                    sc.MachineName = Environment.MachineName;
                    sc.ServiceName = currentservice;
                    try
                    {
                        ServiceControllerStatus currentstatus = sc.Status;
                        switch (action)
                        {
                            case START:
                                // START also resumes a service. A Paused service that supports
                                // pause and continue is continued, while Running or pending states
                                // are left alone. WaitForStatus gives up after WAITTIMEOUT, so a
                                // service that fails to start does not block the call forever.
                                if (currentstatus == ServiceControllerStatus.Stopped)
                                {
                                    sc.Start();
                                    sc.WaitForStatus(ServiceControllerStatus.Running, WAITTIMEOUT);
                                }
                                else
                                {
                                    if (sc.CanPauseAndContinue && currentstatus == ServiceControllerStatus.Paused)
                                    {
                                        sc.Continue();
                                        sc.WaitForStatus(ServiceControllerStatus.Running, WAITTIMEOUT);
                                    }
                                }

                                break;
                            case STOP:
                                // Only a Running service is stopped. A Paused or pending service
                                // is left unchanged.
                                if (currentstatus == ServiceControllerStatus.Running)
                                {
                                    sc.Stop();
                                    sc.WaitForStatus(ServiceControllerStatus.Stopped, WAITTIMEOUT);
                                }

                                break;
                            case PAUSE:
                                // A service that cannot pause is skipped without error, and only a
                                // Running one is paused.
                                if (sc.CanPauseAndContinue)
                                {
                                    if (currentstatus == ServiceControllerStatus.Running)
                                    {
                                        sc.Pause();
                                        sc.WaitForStatus(ServiceControllerStatus.Paused, WAITTIMEOUT);
                                    }
                                }

                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        sc.Dispose();
                        return ex;
                    }

                    // Refresh clears the controller's cached status after the change.
                    sc.Refresh();
                    sc.Dispose();
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// The SetServiceStartupType.
        /// </summary>
        /// <param name="servicename">The servicename<see cref="string"/>.</param>
        /// <param name="startuptype">The startuptype<see cref="string"/>.</param>
        /// <returns>The <see cref="Exception"/>.</returns>
        public Exception SetServiceStartupType(string servicename, string startuptype)
        {
            if (this.CheckService(servicename))
            {
                // The name is placed into the WMI object path of the matching Win32_Service
                // instance. startuptype is passed as the single argument to ChangeStartMode.
                string path = "Win32_Service.Name='" + servicename + "'";
                ManagementPath p = new ManagementPath(path);
                ManagementObject mo = new ManagementObject(p);
                // Unlike ServiceAction, this method does not check for null first. A null
                // servicename reaches CheckService and throws there instead of being returned.
                try
                {
                    // A nonzero return code, such as 21 for an unknown start mode, is a failure.
                    uint result = Convert.ToUInt32(mo.InvokeMethod("ChangeStartMode", new Object[] { startuptype }));
                    if (result != 0)
                    {
                        return new Exception("Unable to change the startup type of " + servicename + " to " + startuptype + " (error " + result + ")");
                    }
                }
                catch (ManagementException mex)
                {
                    return mex;
                }
                catch (Exception ex)
                {
                    return ex;
                }
                finally
                {
                    // The management object is disposed on every path, including when an exception
                    // is returned.
                    mo.Dispose();
                    mo = null;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// The CheckService.
        /// </summary>
        /// <param name="service">The service<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool CheckService(string service)
        {
            // Names are compared after upper-casing. For example, "mssql$sqlexpress" becomes
            // "MSSQL$SQLEXPRESS" and passes the "MSSQL$" prefix test. Names with a dollar-suffixed
            // instance are matched by prefix, and fixed names by equality.
            string currentservice = service.ToUpper();
            if (currentservice == "MSSQLSERVER" || currentservice.StartsWith("MSSQL$"))
            {
                return true;
            }

            if (currentservice == "SQLSERVERAGENT" || currentservice.StartsWith("SQLAGENT$"))
            {
                return true;
            }

            if (currentservice == "MSDTC")
            {
                return true;
            }

            // Prefix tests accept any suffix, so "MSDTSSERVER" followed by any characters is
            // accepted too.
            if (currentservice.StartsWith("MSDTSSERVER"))
            {
                return true;
            }

            if (currentservice.StartsWith("MSFTESQL") || currentservice == "MSSEARCH")
            {
                return true;
            }

            if (currentservice.StartsWith("REPORTSERVER"))
            {
                return true;
            }

            if (currentservice == "SQLBROWSER")
            {
                return true;
            }

            if (currentservice.StartsWith("MSOLAP") || currentservice == "MSSQLSERVEROLAPSERVICE")
            {
                return true;
            }

            if (currentservice.StartsWith("MSSQLFDLAUNCHER") || currentservice == "MSSQLFDLAUNCHER")
            {
                return true;
            }

            // Any other name, such as an unrelated system service, is rejected, and both public
            // methods then do nothing and return null.
            return false;
        }
    }
}
