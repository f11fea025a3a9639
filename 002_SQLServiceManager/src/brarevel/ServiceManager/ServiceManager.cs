/*
 * Remoted object that starts, stops, pauses and changes the startup type of a fixed set of SQL
 * Server related services on the local machine. As a MarshalByRefObject its methods run in the
 * hosting service's process. Failures from the service calls come back as returned Exception
 * objects, not thrown ones. Null means success or a refused request. Both public methods first
 * pass the name through CheckService, which decides by name alone.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Management;

namespace brarevel.ServiceManager
{
    /// <summary>
    /// The Demand requires callers to carry the strong-name identity for this public key.
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100f997c2248ee0599af0599f1621bf234b84fb518dd378ff67444f5acad7f7bfa0100a19ab9ea42385d619fa639122f857b0f42b497cd687f65863ef7e776211c122f5b7e49bb94732251c9a4022997662fae1ff2106276db457f02f022cd251ce7168b0558ca59a249733272def908f067637b0f9c8202058ed0654f701ca65bb")]
    public class ServiceManager : MarshalByRefObject
    {
        #region constants
        const string START = "START";
        const string STOP = "STOP";
        const string PAUSE = "PAUSE";
        /// <summary>
        /// Upper bound for each WaitForStatus call; if the target status is not reached, the
        /// resulting timeout exception is caught and returned.
        /// </summary>
        static readonly TimeSpan WAITTIMEOUT = TimeSpan.FromSeconds(60);
        #endregion

        public ServiceManager()
        {
        }

        public Exception ServiceAction(string currentservice, string action)
        {
            // Null arguments or a name refused by CheckService return null with no action, the
            // same as success.
            if (currentservice != null && action != null && this.CheckService(currentservice))
            {
                ServiceController sc = new ServiceController();
                sc.MachineName = Environment.MachineName;
                sc.ServiceName = currentservice;

                try
                {
                    ServiceControllerStatus s = sc.Status;
                    // Actions match case-sensitively; any other string falls through and returns
                    // null.
                    switch (action)
                    {
                        case START:
                            // START starts a stopped service or resumes a paused one that supports
                            // pausing; any other status, such as Running, is left alone.
                            if (s == ServiceControllerStatus.Stopped)
                            {
                                sc.Start();
                                sc.WaitForStatus(ServiceControllerStatus.Running, WAITTIMEOUT);
                            }
                            else
                                if (sc.CanPauseAndContinue && s == ServiceControllerStatus.Paused)
                                {
                                    sc.Continue();
                                    sc.WaitForStatus(ServiceControllerStatus.Running, WAITTIMEOUT);
                                }
                            break;
                        case STOP:
                            if (s == ServiceControllerStatus.Running)
                            {//stop only when Running
                                sc.Stop();
                                sc.WaitForStatus(ServiceControllerStatus.Stopped, WAITTIMEOUT);
                            }
                            break;
                        case PAUSE:
                            if (sc.CanPauseAndContinue && s == ServiceControllerStatus.Running)
                            {
                                sc.Pause();
                                sc.WaitForStatus(ServiceControllerStatus.Paused, WAITTIMEOUT);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors from reading Status, for example an unknown service name, or from the
                    // control calls land here; the controller is disposed before the exception is
                    // returned.
                    sc.Dispose();
                    return ex;
                }

                sc.Refresh();
                sc.Dispose();
                return null;
            }
            return null;
        }

        public Exception SetServiceStartupType(string servicename, string startuptype)
        {
            if (this.CheckService(servicename))
            {
                // Backslashes and single quotes are escaped for the quoted WMI object path, e.g.
                // MSSQL$A'B becomes Win32_Service.Name='MSSQL$A\'B'.
                string escapedname = servicename.Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementPath path = new ManagementPath("Win32_Service.Name='" + escapedname + "'");
                ManagementObject svc = new ManagementObject(path);
                try
                {
                    // ChangeStartMode returns 0 on success; any other code is wrapped into a new
                    // Exception.
                    uint result = Convert.ToUInt32(svc.InvokeMethod("ChangeStartMode", new object[] { startuptype }));
                    if (result != 0)
                        return new Exception("Unable to change the startup type of " + servicename + " to " + startuptype + " (error " + result + ")");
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
                    // Disposes the WMI object on every path out of the try.
                    svc.Dispose();
                    svc = null;
                }
                return null;
            }
            return null;
        }

        bool CheckService(string service)
        {
            // Upper-casing makes matching case-insensitive: mssql$sqlexpress becomes
            // MSSQL$SQLEXPRESS, matches the MSSQL$ prefix and returns true. Prefix checks also
            // accept suffixed names such as REPORTSERVER$X.
            string ser = service.ToUpper();

            if (ser == "MSSQLSERVER" || ser.StartsWith("MSSQL$"))
                return true;
            if (ser == "SQLSERVERAGENT" || ser.StartsWith("SQLAGENT$"))
                return true;
            if (ser == "MSDTC")
                return true;
            if (ser.StartsWith("MSDTSSERVER"))
                return true;
            if (ser.StartsWith("MSFTESQL") || ser == "MSSEARCH")
                return true;
            if (ser.StartsWith("REPORTSERVER"))
                return true;
            if (ser == "SQLBROWSER")
                return true;
            if (ser.StartsWith("MSOLAP") || ser == "MSSQLSERVEROLAPSERVICE")
                return true;
            if (ser.StartsWith("MSSQLFDLAUNCHER") || ser == "MSSQLFDLAUNCHER")
                return true;

            return false;
        }
    }
}
