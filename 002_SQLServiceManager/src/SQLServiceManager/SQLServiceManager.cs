/*
 * Windows service that, while running, exposes a ServiceManager object to local clients over a
 * .NET Remoting IPC (named pipe) channel. Starting registers the channel and a singleton at
 * ServiceManager.rem. Stopping or system shutdown stops and unregisters it. serverChannel is the
 * only state shared between start and stop.
 */
using System;
using System.ServiceProcess;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Collections;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

namespace SQLServiceManager
{
    public class SQLServiceManager : ServiceBase
    {
        const string defaultgroup = "Users";
        const string channelname = "sqlservicemanager";
        IpcChannel serverChannel;
        System.ComponentModel.IContainer components;

        public SQLServiceManager()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            StartListener();
        }

        protected override void OnStop()
        {
            StopListener();
        }

        protected override void OnShutdown()
        {
            StopListener();
        }

        void StartListener()
        {
            try
            {
                // The Builtin Users group is found by its well-known SID and translated to an
                // account name, because that name is localized.
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                string currentgroup = sid.Translate(typeof(NTAccount)).ToString();
                string groupname = SQLServiceManager.defaultgroup;
                if (!String.IsNullOrEmpty(currentgroup))
                {
                    if (currentgroup.IndexOf("\\") > 0)
                        groupname = currentgroup.Split('\\')[1];
                    else
                        groupname = currentgroup;
                }
                if (String.IsNullOrEmpty(groupname))
                    groupname = SQLServiceManager.defaultgroup;

                IDictionary props = new Hashtable();
                props["portName"] = SQLServiceManager.channelname;
                props["exclusiveAddressUse"] = false;
                // authorizedGroup limits which accounts may connect to the pipe; it gets the
                // translated name as returned, domain prefix included.
                props["authorizedGroup"] = currentgroup;


                serverChannel = new IpcChannel(props, null, null);
                ChannelServices.RegisterChannel(serverChannel, false);
                // Singleton mode means one ServiceManager instance serves every client call to
                // ServiceManager.rem.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(brarevel.ServiceManager.ServiceManager), "ServiceManager.rem", WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry(this.ServiceName, "Error: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                // Rethrowing after logging makes OnStart fail, so the service never reports a
                // start without a listener.
                throw;
            }
        }

        void StopListener()
        {
            // Null when StartListener never reached channel creation.
            if (serverChannel != null)
            {
                try
                {
                    serverChannel.StopListening(null);
                    ChannelServices.UnregisterChannel(serverChannel);
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so stop and shutdown still complete.
                    System.Diagnostics.EventLog.WriteEntry(this.ServiceName, "Error: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnShutdown is only called when CanShutdown is true; ServiceName is also the event log
        /// source the error handlers use.
        /// </summary>
        void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "SQLServiceManager";
        }
    }
}
