/*
 * Runs the whole tray program against a running service and a services file, then checks what its
 * window, tray icon and menus show and what its actions write to the file. SetUp writes the file
 * and starts the service; each test then calls Start, which sets the user settings and runs the
 * program's entry point on an STA thread of its own, waiting until MainForm's handle exists. Every
 * read or click of a control goes through Ui, which marshals onto that thread. TearDown exits the
 * program if it still runs, then stops the service.
 */
using System;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using SQL2005_Service_Manager;

namespace Tests
{
    /// <summary>
    /// The tray program (jobs T1 to T14), started as Program starts it, with the service of 002
    /// serving its IPC endpoint.
    /// </summary>
    [TestFixture]
    public class TrayTests
    {
        /// <summary>
        /// Instance names and tooltips begin with the machine name.
        /// </summary>
        static readonly string Machine = Environment.MachineName;

        /// <summary>
        /// Set when the program's Main returns, so TearDown and T13 can tell that the program has
        /// ended.
        /// </summary>
        ManualResetEvent ended;
        MainForm form;

        [SetUp]
        public void SetUp()
        {
            // Two instances, a disabled agent of SQLEXPRESS, one shared service, and one service
            // of no known kind.
            Harness.WriteServices(
                "MSSQLSERVER|Running|Auto|True",
                "SQLSERVERAGENT|Stopped|Manual|False",
                "MSSQL$SQLEXPRESS|Stopped|Manual|True",
                "SQLAgent$SQLEXPRESS|Stopped|Disabled|False",
                "MSDTC|Running|Auto|False",
                "Spooler|Running|Auto|False");
            Harness.StartService();
        }

        [TearDown]
        public void TearDown()
        {
            // WaitOne(0) only tests the event; a program that is still running is exited through
            // its menu and given three seconds to end before the service stops.
            if (this.ended != null && !this.ended.WaitOne(0))
            {
                this.Click("exitToolStripMenuItem");
                this.ended.WaitOne(3000);
            }

            Harness.StopService();
        }

        static ApplicationSettingsBase Settings
        {
            get
            {
                // The settings class is found by its full name in MainForm's assembly, and its
                // Default instance is read.
                Type type = typeof(MainForm).Assembly.GetType("SQL2005_Service_Manager.Properties.Settings");
                return (ApplicationSettingsBase)type.GetProperty("Default").GetValue(null, null);
            }
        }

        /// <summary>Runs the program's Main on a thread of its own, with these user settings.</summary>
        void Start(string instance, string service, int polling)
        {
            // Set before Main runs, so MainForm reads these values as it starts; PollingInterval
            // is in seconds, as T11 shows 60 giving a timer interval of 60000 ms.
            Settings["DefaultInstance"] = instance;
            Settings["DefaultService"] = service;
            Settings["PollingInterval"] = polling;
            // The thread sets this local, so a later Start never signals an earlier test's event.
            ManualResetEvent ended = this.ended = new ManualResetEvent(false);
            Thread ui = new Thread(delegate()
            {
                // Mono's Windows Forms posts the workers' results to a control of the first thread
                // that made one: this run's thread takes that place.
                Control parking = new Control();
                // CreateControl gives the control its handle on this thread, which the field set
                // next needs.
                parking.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, parking);
                // EntryPoint is Program.Main, which returns only when the program's message loop
                // ends.
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
                ended.Set();
            });
            // Windows Forms needs a single-threaded apartment; Main's STAThread attribute has no
            // effect on a thread started this way, so it is set here.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive if the program never ends.
            ui.IsBackground = true;
            ui.Start();
            // Invoke needs the form's handle, so the test waits for it before touching the form.
            Harness.WaitFor(delegate { return Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated; });
            this.form = (MainForm)Application.OpenForms[0];
            // An empty Invoke returns only after the UI thread has handled the messages queued
            // before it, so startup work posted earlier has run.
            this.Ui(delegate { });
        }

        object Ui(Func<object> f)
        {
            // Control.Invoke runs the delegate on the form's thread and blocks until it returns,
            // rethrowing any exception here.
            return this.form.Invoke(f);
        }

        void Ui(Action a)
        {
            this.form.Invoke(a);
        }

        T Field<T>(string name)
        {
            return Harness.Get<T>(this.form, name);
        }

        void Click(string item)
        {
            this.Ui(delegate { this.Field<ToolStripItem>(item).PerformClick(); });
        }

        string Tooltip
        {
            // The tray tooltip starts with the service's state, then the instance and the kind,
            // for example Stopped - \\MACHINE\SQLEXPRESS - SQL Server.
            get { return (string)this.Ui(delegate { return this.Field<NotifyIcon>("notifyIcon").Text; }); }
        }

        string[] Column(string combo, int column)
        {
            return (string[])this.Ui(delegate
            {
                ComboBox cmb = this.Field<ComboBox>(combo);
                string[] values = new string[cmb.Items.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    // The combo boxes are bound to DataTables, so each item is a DataRowView;
                    // column 0 of cmbInstance is InstanceName and column 1 of cmbService is
                    // ServiceName.
                    values[i] = ((DataRowView)cmb.Items[i])[column].ToString();
                }

                return values;
            });
        }

        /// <summary>Clicks a button of the window and waits for the service's action to be done.</summary>
        void Act(string button, string expected)
        {
            this.Ui(delegate { this.Field<Button>(button).PerformClick(); });
            // The click's result arrives later, so the action counts as done only once the tooltip
            // shows the expected state and btnRefresh is enabled again.
            Harness.WaitFor(delegate { return this.Tooltip.StartsWith(expected) && (bool)this.Ui(delegate { return this.Field<Button>("btnRefresh").Enabled; }); });
        }

        Form WaitForDialog(Type type)
        {
            Form dialog = null;
            Harness.WaitFor(delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Only a visible form of the type counts, since ShowDialog has then shown it.
                    if (f.GetType() == type && f.Visible)
                    {
                        dialog = f;
                    }
                }

                return dialog != null;
            });
            return dialog;
        }

        [Test]
        public void T01_StartListsInstancesAndShowsTheDefaultInTheTray()
        {
            // Default instance SQLEXPRESS with a 30-second poll, so the tooltip must show that
            // instance's SQL Server as Stopped.
            this.Start(Machine + "\\SQLEXPRESS", "SQL Server", 30);
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<NotifyIcon>("notifyIcon").Visible; }));
            Assert.AreEqual("Stopped - \\\\" + Machine + "\\SQLEXPRESS - SQL Server", this.Tooltip);
            // Rows follow the file: MSSQLSERVER first, then MSSQL$SQLEXPRESS.
            CollectionAssert.AreEqual(new[] { Machine, Machine + "\\SQLEXPRESS" }, this.Column("cmbInstance", 0));
            ToolStripItemCollection items = this.Field<ToolStripMenuItem>("CurrentInstancetoolStripMenuItem").DropDownItems;
            Assert.AreEqual(2, items.Count);
            // The second menu entry, the default instance, is the checked one.
            Assert.IsTrue(((ToolStripMenuItem)items[1]).Checked);
        }

        [Test]
        public void T02_OpenShowsStateAndCloseHidesToTheTray()
        {
            this.Start("", "SQL Server", 30);
            // Closing the window must hide it rather than end the program.
            this.Ui(delegate { this.form.Close(); });
            Assert.IsFalse((bool)this.Ui(delegate { return this.form.Visible; }));
            this.Click("openMenuItem");
            Assert.IsTrue((bool)this.Ui(delegate { return this.form.Visible; }));
            // MSSQLSERVER is Running, can pause and starts Auto, which settles the state of the
            // buttons and the check box checked below.
            Assert.AreEqual("Service Running", this.Ui(delegate { return this.Field<ToolStripStatusLabel>("svcStatusLabel").Text; }));
            Assert.IsFalse((bool)this.Ui(delegate { return this.Field<Button>("btnStart").Enabled; }));
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<Button>("btnPause").Enabled; }));
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<Button>("btnStop").Enabled; }));
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<CheckBox>("chkAutoStart").Checked; }));
        }

        [Test]
        public void T03_ChooseInstanceListsItsServices()
        {
            this.Start("", "SQL Server", 30);
            // Item 1 of the Current Instance menu is SQLEXPRESS.
            this.Ui(delegate { this.Field<ToolStripMenuItem>("CurrentInstancetoolStripMenuItem").DropDownItems[1].PerformClick(); });
            // Column 1 is ServiceName: the instance's two services plus MSDTC, which appears under
            // every instance, while Spooler and the default instance's services are absent.
            CollectionAssert.AreEquivalent(new[] { "MSSQL$SQLEXPRESS", "SQLAgent$SQLEXPRESS", "MSDTC" }, this.Column("cmbService", 1));
            Assert.AreEqual("Stopped - \\\\" + Machine + "\\SQLEXPRESS - SQL Server", this.Tooltip);
        }

        [Test]
        public void T04_ChooseServiceShowsItsState()
        {
            this.Start("", "SQL Server", 30);
            // With the default instance current, SQL Agent means SQLSERVERAGENT, which is Stopped.
            this.Click("sQLAgentToolStripMenuItem");
            Assert.AreEqual("Stopped - \\\\" + Machine + " - SQL Agent", this.Tooltip);
            // A stopped service can be started from the tray menu.
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<ToolStripMenuItem>("serviceStartToolStripMenuItem").Enabled; }));
        }

        [Test]
        public void T05_T06_T07_StartPauseAndStopThroughTheService()
        {
            this.Start(Machine + "\\SQLEXPRESS", "SQL Server", 30);
            // Each Act waits for the tooltip, so the file is read only after the service has
            // written it.
            this.Act("btnStart", "Running");
            Assert.AreEqual("MSSQL$SQLEXPRESS|Running|Manual|True", Harness.Line("MSSQL$SQLEXPRESS"));
            this.Act("btnPause", "Paused");
            Assert.AreEqual("MSSQL$SQLEXPRESS|Paused|Manual|True", Harness.Line("MSSQL$SQLEXPRESS"));
            // Start on a paused service continues it.
            this.Act("btnStart", "Running");
            this.Act("btnStop", "Stopped");
            Assert.AreEqual("MSSQL$SQLEXPRESS|Stopped|Manual|True", Harness.Line("MSSQL$SQLEXPRESS"));
        }

        [Test]
        public void T08_PollingShowsAChangeMadeOutside()
        {
            // A 1-second poll lets the tray notice a change made by another client well within
            // WaitFor's 15 seconds.
            this.Start("", "SQL Server", 1);
            // The change goes straight to the service, not through the form, so only polling can
            // show it.
            Harness.Call("ServiceAction", "MSSQLSERVER", "STOP");
            Harness.WaitFor(delegate { return this.Tooltip.StartsWith("Stopped"); });
            Assert.IsTrue((bool)this.Ui(delegate { return this.Field<ToolStripMenuItem>("serviceStartToolStripMenuItem").Enabled; }));
        }

        [Test]
        public void T09_RefreshServicesReadsNewlyInstalledServices()
        {
            this.Start("", "SQL Server", 30);
            // A new instance is appended while the program runs; btnRefresh must read the file
            // anew to list it.
            System.IO.File.AppendAllText(Environment.GetEnvironmentVariable("SERVICES_FILE"), "MSSQL$NEW|Stopped|Manual|True\n");
            this.Ui(delegate { this.Field<Button>("btnRefresh").PerformClick(); });
            CollectionAssert.Contains(this.Column("cmbInstance", 0), Machine + "\\NEW");
        }

        [Test]
        public void T10_StartupCheckBoxShowsAndSetsTheStartMode()
        {
            this.Start(Machine + "\\SQLEXPRESS", "SQL Server", 30);
            // SQLEXPRESS starts Manual, so the box is unchecked.
            Assert.IsFalse((bool)this.Ui(delegate { return this.Field<CheckBox>("chkAutoStart").Checked; }));
            // Checking the box is expected to have written Auto by the time Invoke returns, as no
            // wait comes before the assertion.
            this.Ui(delegate { this.Field<CheckBox>("chkAutoStart").Checked = true; });
            Assert.AreEqual("MSSQL$SQLEXPRESS|Stopped|Auto|True", Harness.Line("MSSQL$SQLEXPRESS"));
            this.Click("openMenuItem");
            this.Click("sQLAgentToolStripMenuItem");
            // The disabled agent shows unchecked, and switching to it leaves its line unchanged.
            Assert.IsFalse((bool)this.Ui(delegate { return this.Field<CheckBox>("chkAutoStart").Checked; }));
            Assert.AreEqual("SQLAgent$SQLEXPRESS|Stopped|Disabled|False", Harness.Line("SQLAgent$SQLEXPRESS"));
            this.Click("sQLServerToolStripMenuItem");
            // Unchecking writes Manual, not Disabled.
            this.Ui(delegate { this.Field<CheckBox>("chkAutoStart").Checked = false; });
            Assert.AreEqual("MSSQL$SQLEXPRESS|Stopped|Manual|True", Harness.Line("MSSQL$SQLEXPRESS"));
        }

        [Test]
        public void T11_OptionsAreSavedAndUsed()
        {
            this.Start("", "SQL Server", 30);
            // BeginInvoke, because the click opens a modal dialog and Invoke would block until the
            // dialog closed.
            this.form.BeginInvoke(new Action(delegate { this.Field<ToolStripItem>("optionsToolStripMenuItem").PerformClick(); }));
            Form options = this.WaitForDialog(typeof(OptionForm));
            options.Invoke(new Action(delegate
            {
                // Index 1 of the default-instance list is SQLEXPRESS.
                Harness.Get<ComboBox>(options, "cmbDefaultInstance").SelectedIndex = 1;
                Harness.Get<ComboBox>(options, "cmbDefaultService").SelectedItem = "SQL Agent";
                Harness.Get<NumericUpDown>(options, "udPolling").Value = 60;
                Harness.Get<Button>(options, "btnOK").PerformClick();
            }));
            Harness.WaitFor(delegate { return !options.Visible; });
            // Reload discards the values held in memory and reads the stored ones, so the asserts
            // show that OK saved them.
            Settings.Reload();
            Assert.AreEqual(Machine + "\\SQLEXPRESS", Settings["DefaultInstance"]);
            Assert.AreEqual("SQL Agent", Settings["DefaultService"]);
            Assert.AreEqual(60, Settings["PollingInterval"]);
            // The new polling interval is applied to the running timer at once: 60 seconds becomes
            // 60000 ms.
            Assert.AreEqual(60000, this.Ui(delegate { return this.Field<System.Windows.Forms.Timer>("ServiceStatusTimer").Interval; }));
            Assert.AreEqual("SQL Agent", this.Ui(delegate { return this.Field<string>("defaultservice"); }));
        }

        [Test]
        public void T12_AboutOpensAndCloses()
        {
            this.Start("", "SQL Server", 30);
            // BeginInvoke again, since About is shown as a modal dialog.
            this.form.BeginInvoke(new Action(delegate { this.Field<ToolStripItem>("aboutToolStripMenuItem").PerformClick(); }));
            Form about = this.WaitForDialog(typeof(AboutForm));
            about.Invoke(new Action(delegate { Harness.Get<Button>(about, "btnOK").PerformClick(); }));
            // OK must both close the dialog and dispose it.
            Harness.WaitFor(delegate { return about.IsDisposed; });
        }

        [Test]
        public void T13_ExitEndsTheProgram()
        {
            this.Start("", "SQL Server", 30);
            this.Click("exitToolStripMenuItem");
            // Exit must let Main return within ten seconds.
            Assert.IsTrue(this.ended.WaitOne(10000));
        }

        [Test]
        public void T14_FailedActionComesBackWithItsReason()
        {
            this.Start("", "SQL Server", 30);
            // MainForm's private ServiceAction takes instance, service name and action, and
            // returns a failure instead of throwing: here the service's refusal to start a
            // disabled service.
            Exception disabled = (Exception)this.Ui(delegate { return Harness.Invoke(this.form, "ServiceAction", Machine + "\\SQLEXPRESS", "SQLAgent$SQLEXPRESS", "START"); });
            StringAssert.Contains("disabled", disabled.Message);
            // With the service stopped, the call must come back with an exception rather than
            // throw or return null.
            Harness.StopService();
            Exception unreachable = (Exception)this.Ui(delegate { return Harness.Invoke(this.form, "ServiceAction", Machine, "MSSQLSERVER", "START"); });
            // Started again before the assertion, so TearDown has a running service to stop even
            // if the assertion fails.
            Harness.StartService();
            Assert.IsNotNull(unreachable);
        }
    }
}
