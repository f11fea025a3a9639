/*
 * Runs a tray-resident form that lists SQL Server instances and services from an SQLServiceList,
 * shows the selected service's state, and starts, pauses or stops it through a remote
 * ServiceManager object reached over an IPC channel. A timer periodically starts
 * ServiceStatusWorker, which refreshes the ServiceController SC off the UI thread; its completion
 * and every selection change go through UpdateNotifyIcon, which sets the tray icon, tooltip and
 * context menu and, when the form is showing, the status picture and buttons. Start/stop/pause
 * requests run on ServiceActionWorker and report a returned Exception on completion. The flags
 * StartingUp, RefreshingServices, ChangingInstance and UpdatingStatus mute event handlers while
 * the code itself changes combo boxes or the check box, and OkToClose decides whether closing
 * hides the form or ends the program.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Management;
using System.ServiceProcess;
using System.Security.Permissions;
using brarevel;
using SQL2005_Service_Manager.Properties;

namespace SQL2005_Service_Manager
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Application Name to Display in Titles
		/// </summary>
		private const string APP_NAME = "SQL2005 Service Manager";

		private string servername = System.Environment.MachineName;

		/// <summary>
		/// The three action words are passed as the ServiceActionWorker argument and forwarded
		/// unchanged to the remote ServiceAction call.
		/// </summary>
		private const string START = "START";

		private const string STOP = "STOP";

		private const string PAUSE = "PAUSE";

		/// <summary>
		/// The start mode string that WMI's Win32_Service StartMode reports for an automatic
		/// service; ServiceStartupIsAutomatic compares against it.
		/// </summary>
		private const string STARTUP_AUTO = "Auto";

		/// <summary>
		/// These two values are what SetServiceStartupType sends to the remote service, which is a
		/// different spelling from the STARTUP_AUTO value read back through WMI.
		/// </summary>
		private const string STARTUP_AUTOMATIC = "Automatic";

		private const string STARTUP_MAN = "Manual";

		/// <summary>
		/// Source of the instance list, each instance's services, and the mapping from service name
		/// to display name used for menus and icons.
		/// </summary>
		private SQLServiceList sl = new SQLServiceList();

		/// <summary>
		/// currentinstance holds the selected instance name; currentservice holds the service name
		/// (the combo's value member), not its display name, and is read by the background workers.
		/// </summary>
		private string currentinstance;

		/// <summary>
		/// Defaults to the machine name and is replaced by the saved setting only when that setting
		/// is non-empty.
		/// </summary>
		private string defaultinstance = System.Environment.MachineName;

		/// <summary>
		/// Status polling interval in seconds; 30 gives a timer interval of 30 × 1000 = 30000 ms.
		/// </summary>
		private int polling = 30;

		private string currentservice;
		
		private string defaultservice = "SQL Server";

		/// <summary>
		/// Reset to 0 at the start of each action and raised to 1 when its error is shown, so each
		/// action shows at most one error box.
		/// </summary>
		private int ErrorCount;

		/// <summary>
		/// True until MainForm_Load finishes, so selection and check-box events raised while the
		/// combos are first filled are ignored.
		/// </summary>
		private bool StartingUp = true;

		/// <summary>
		/// Set only around btnRefresh_Click's rebuild, so the combo box handlers ignore rebinding.
		/// </summary>
		private bool RefreshingServices;

		/// <summary>
		/// Set while cmbInstance_SelectedIndexChanged swaps the service list; timer ticks, service
		/// selection and the auto-start check box all stand down while it is true.
		/// </summary>
		private bool ChangingInstance;

		/// <summary>
		/// Set while UpdateStatusIcon writes chkAutoStart, so the check box handler does not send
		/// that value back as a startup type change.
		/// </summary>
		private bool UpdatingStatus;

		/// <summary>
		/// Only when this is true does FormClosing let the form close instead of hiding it.
		/// </summary>
		private bool OkToClose;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbInstance;
		private System.Windows.Forms.ComboBox cmbService;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.PictureBox pbStatus;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.StatusStrip ServicestatusStrip;
		private System.Windows.Forms.ToolStripStatusLabel svcStatusLabel;
		private System.Windows.Forms.ToolTip txtToolTip;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip ctxMenu;
		private System.Windows.Forms.ToolStripMenuItem openMenuItem;
		private System.Windows.Forms.ToolStripMenuItem currentServiceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem analysisServicesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fullTextSearchToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSDTCToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sQLServerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sQLAgentToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reportingServicesToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem serviceStartToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem servicePauseToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem serviceStopToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.CheckBox chkAutoStart;
		private System.ServiceProcess.ServiceController SC;
		private System.ComponentModel.BackgroundWorker ServiceStatusWorker;
		private System.ComponentModel.BackgroundWorker ServiceActionWorker;
		private System.Windows.Forms.Timer ServiceStatusTimer;
		private System.Windows.Forms.ToolStripProgressBar ServiceActionProgressBar;
		private System.Windows.Forms.ToolStripMenuItem CurrentInstancetoolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sSISServiceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sQLBrowserToolStripMenuItem;
		
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The timer is created disabled here and is only enabled at the end of MainForm_Load,
			// after the combos have a current service.
			InitializeBackgoundWorkers();
			InitializeTimer();
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// The form starts hidden so that the program lives in the notification area until the
			// user opens it.
			this.Hide();
			// Settings are loaded before the combos are filled because PopulateComboBoxes picks
			// its initial selections from the default instance and service.
			LoadUserSettings();
			PopulateComboBoxes();
			SetInstanceToolBarText();
			ServiceStatusTimer.Enabled = true;
			// Cleared last, so every SelectedIndexChanged raised while the combos are filled above
			// is ignored by the handlers.
			StartingUp = false;
		}
		
		private void InitializeBackgoundWorkers()
		{
			// Neither worker reports progress or can be cancelled; a started action runs until the
			// remote call returns, and the UI learns its outcome only in RunWorkerCompleted.
			ServiceStatusWorker.WorkerReportsProgress = false;
			ServiceStatusWorker.WorkerSupportsCancellation = false;
			ServiceStatusWorker.DoWork += new DoWorkEventHandler(ServiceStatusWorker_DoWork);
			ServiceStatusWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ServiceStatusWorker_RunWorkerCompleted);
			ServiceActionWorker.WorkerReportsProgress = false;
			ServiceActionWorker.WorkerSupportsCancellation = false;
			ServiceActionWorker.DoWork += new DoWorkEventHandler(ServiceActionWorker_DoWork);
			ServiceActionWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ServiceActionWorker_RunWorkerCompleted);	
		}
		
		private void InitializeTimer()
		{
			// With the default polling of 30 this gives 30000 ms; LoadUserSettings may replace it
			// later.
			ServiceStatusTimer.Interval = polling * 1000;
			ServiceStatusTimer.Enabled = false;
		}
		
		private void LoadUserSettings()
		{
			if (String.IsNullOrEmpty(Settings.Default.DefaultInstance) == false) {
				defaultinstance = Settings.Default.DefaultInstance;
			}
			// The saved default service may be null, which PopulateComboBoxes and the instance
			// handler check before searching for it.
			defaultservice = Settings.Default.DefaultService;
			polling = Settings.Default.PollingInterval;
			// A zero or negative polling value leaves the timer interval as it was, because a
			// Windows Forms timer interval must be positive; the polling field still takes the new
			// value.
			if (polling > 0) {
				ServiceStatusTimer.Interval = polling * 1000;
			}
		}

		private void ServiceStatusWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on a worker thread and only refreshes SC; the UI is updated later from
			// RunWorkerCompleted on the UI thread.
			BackgroundRefreshService();
		}
		
		private void ServiceActionWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Resetting the count here lets this action's error, if any, be shown once on
			// completion.
			ErrorCount = 0;
			string action = e.Argument.ToString();
			// The result is null on success or an Exception describing the failure; errors are
			// returned rather than thrown so completion can show them on the UI thread.
			e.Result = ServiceAction(this.currentinstance, this.currentservice, action);
		}
		
		private void ServiceStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			UpdateNotifyIcon();
		}

		private void ServiceActionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ServiceActionProgressBar.Enabled = false;
			ServiceActionProgressBar.Visible = false;
			// The error box appears only when an Exception came back and none has yet been shown
			// for this action.
			if (e.Result != null && this.ErrorCount == 0)
			{
				this.ErrorCount++;
				ShowError((System.Exception)e.Result);
			}
			// Controls disabled when the action began are re-enabled here in every case, success
			// or failure, and the tray state is redrawn from the refreshed controller.
			EnableAllControls(true);
			UpdateNotifyIcon();
		}
			
		private void ServiceStatusTimer_Tick(object sender, System.EventArgs e)
		{
			// Every condition must hold: a service chosen, startup finished, no instance swap in
			// progress, and neither worker busy, since calling RunWorkerAsync on a busy
			// BackgroundWorker throws InvalidOperationException.
			if (this.currentservice != null && StartingUp == false && ChangingInstance == false && ServiceStatusWorker.IsBusy == false && ServiceActionWorker.IsBusy == false) {
				ServiceStatusWorker.RunWorkerAsync();
			}
		}
		
		private void BackgroundRefreshService()
		{
			if (this.currentservice != null) {
				// Pointing SC at the current service and calling Refresh makes its later Status
				// read reflect the service's present state.
				this.SC.ServiceName = this.currentservice;
				this.SC.Refresh();	
			}
		}
		
		private System.Exception ServiceAction(string currentinstance, string currentservice, string action)
		{
			// Any null argument makes the method do nothing and report success by returning null.
			if (currentservice != null && currentinstance != null && action != null) {
				this.SC.ServiceName = currentservice;
				System.ServiceProcess.ServiceControllerStatus s;
				try {
					s = this.SC.Status;
					// Activator.GetObject gives a remoting proxy for the well-known object at this
					// IPC URL; the remote call itself returns an Exception instead of throwing
					// one.
					brarevel.ServiceManager.ServiceManager sm = (brarevel.ServiceManager.ServiceManager)Activator.GetObject(typeof(brarevel.ServiceManager.ServiceManager), "ipc://sqlservicemanager/ServiceManager.rem");
					System.Exception ex = sm.ServiceAction(currentservice, action);
					if (ex != null) {
						// Messages that contain "IPC Port" at a position after the first character
						// are swapped for a message telling the user to check the
						// SQLServiceManager service; any other error is returned as it is.
						if (ex.Message.IndexOf("IPC Port") > 0) {
							Exception NewEx = new Exception("Unable to communicate with the SQLServiceManager service" + Environment.NewLine + "Check that the SQLServiceManager service is running");
							return NewEx;
						} else {
							return ex;
						}
					}
				} catch (Exception e) {
					// An exception thrown by the proxy, for example when the IPC channel cannot be
					// reached, gets the same "IPC Port" translation as a returned one.
					if (e.Message.IndexOf("IPC Port") > 0) {
						Exception NewEx= new Exception("Unable to communicate with the SQLServiceManager service" + Environment.NewLine + "Check that the SQLServiceManager service is running");
						return NewEx;
					} else {
						return e;
					}
				}
				// Refreshing after a successful action lets the completion handler read the new
				// status from SC.
				this.SC.Refresh();
				return null;
			} else {
				return null;
			}
		}
		
		private bool ServiceStartupIsAutomatic(string servicename)
		{
			// Builds a WMI object path such as Win32_Service.Name='MSSQLSERVER' and reads the
			// service's StartMode property from it.
			string q = "Win32_Service.Name='" + servicename + "'";
			ManagementPath p = new ManagementPath(q);
			ManagementObject service = new ManagementObject(p);
			try {
				string startupmode = service["StartMode"].ToString();
				// Only the exact string "Auto" counts as automatic; "Manual", "Disabled" or any
				// other mode returns false.
				if (startupmode == STARTUP_AUTO) {
					return true;
				} else {
					return false;
				}
			} catch (ManagementException ex) {
				// Both failure paths show the error and report false, so the check box ends up
				// unchecked when the start mode cannot be read.
				ShowError(ex);
				return false;
			} catch (System.Exception ex) {
				ShowError(ex);
				return false;
			} finally {
				// The WMI object is disposed on every path, including after a returned value.
				service.Dispose();
				service = null;
			}
		}

		private void SetServiceStartupType(string servicename, string startuptype)
		{
			// Polling is paused during the remote call and resumed in finally, so it restarts even
			// when the call throws.
			ServiceStatusTimer.Enabled = false;
			try {
				brarevel.ServiceManager.ServiceManager sm = (brarevel.ServiceManager.ServiceManager)Activator.GetObject(typeof(brarevel.ServiceManager.ServiceManager), "ipc://sqlservicemanager/ServiceManager.rem");
				System.Exception ex = sm.SetServiceStartupType(servicename, startuptype);
				// Unlike ServiceAction, failures here are shown at once instead of being returned,
				// with the same "IPC Port" translation.
				if (ex != null) {
					if (ex.Message.IndexOf("IPC Port") > 0) {
						Exception NewEx = new Exception("Unable to communicate with the SQLServiceManager service" + Environment.NewLine + "Check that the SQLServiceManager service is running");
						ShowError(NewEx);
					} else {
						ShowError(ex);
					}
				}
			} catch (Exception e) {
				if (e.Message.IndexOf("IPC Port") > 0) {
					Exception NewEx = new Exception("Unable to communicate with the SQLServiceManager service" + Environment.NewLine + "Check that the SQLServiceManager service is running");
					ShowError(NewEx);
				} else {
					ShowError(e);
				}
			} finally {
				ServiceStatusTimer.Enabled = true;
			}
		}
		
		private void SetInstanceToolBarText()
		{
			// Rebuilds the instance submenu of the tray menu from scratch each time it is called.
			CurrentInstancetoolStripMenuItem.DropDownItems.Clear();
			string s = this.sl.InstanceList();
			if (s != null) {
				int z = 0;
				int indexdefault = 0; 
				// The instance list arrives as one comma-separated string; for "A,B" with default
				// instance "B", two items are added and the second, index 1, is checked.
				string[] names = s.Split(",".ToCharArray());
				foreach (string i in names) {
					// When no name equals the default instance, indexdefault stays 0 and the first
					// item is checked; if several match, the last one wins.
					if (i == this.defaultinstance) {
						indexdefault = z;
					}
					// Each item shares instanceToolStripMenuItem_Click, which works from the
					// clicked item's text.
					CurrentInstancetoolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem(i, null, new EventHandler(this.instanceToolStripMenuItem_Click)));
					z = z + 1;
				}
				ToolStripMenuItem tsmi = (ToolStripMenuItem)CurrentInstancetoolStripMenuItem.DropDownItems[indexdefault];
				tsmi.Checked = true;
				
				tsmi = null;
			}
		}
		
		private void SetInstanceToolBarCheck()
		{
			// At most one item ends checked: the first whose text equals currentinstance, or none
			// when nothing matches.
			ClearSelectedInstanceItem();
			foreach (ToolStripMenuItem tsmi in CurrentInstancetoolStripMenuItem.DropDownItems) {
				if (tsmi.Text == this.currentinstance) {
					tsmi.Checked = true;
					break;
				}
			}
		}
		
		private void ClearSelectedInstanceItem()
		{
			foreach (ToolStripMenuItem tsmi in CurrentInstancetoolStripMenuItem.DropDownItems) {
				tsmi.Checked = false;				
			}	
		}
		
		/// <summary>
		/// Covers the form's buttons and combos and the tray's start/pause/stop items and submenus;
		/// chkAutoStart, Options, About and Exit are left as they are.
		/// </summary>
		private void EnableAllControls(bool enable)
		{			
			this.btnPause.Enabled = enable;
			this.btnStop.Enabled = enable;
			this.btnStart.Enabled = enable;
			this.btnRefresh.Enabled = enable;
			this.cmbInstance.Enabled = enable;
			this.cmbService.Enabled = enable;
			serviceStopToolStripMenuItem.Enabled = enable;
			serviceStartToolStripMenuItem.Enabled = enable;
			servicePauseToolStripMenuItem.Enabled = enable;
			currentServiceToolStripMenuItem.Enabled = enable;
			CurrentInstancetoolStripMenuItem.Enabled = enable;
		}

		private void PopulateComboBoxes() 
		{
			// Both data sources are detached first so that rebinding starts from empty lists.
			this.cmbInstance.DataSource = null;
			this.cmbService.DataSource = null;
			this.cmbInstance.DataSource = this.sl.Instances();
			this.cmbInstance.DisplayMember = "InstanceName";
			this.cmbInstance.ValueMember = "InstanceName";
			// With no instances nothing is selected and currentinstance and currentservice keep
			// their earlier values, which are null at startup, so the controls end up disabled.
			if (this.cmbInstance.Items.Count > 0) {
				// set default instance
				if (this.defaultinstance != null) {
					// FindStringExact searches the displayed InstanceName text; a default that is
					// not listed falls back to the first instance, and a null default leaves
					// whatever selection binding produced.
					int indexi = this.cmbInstance.FindStringExact(this.defaultinstance);
					if (indexi > -1) {
						this.cmbInstance.SelectedIndex = indexi;
					} else {
						this.cmbInstance.SelectedIndex = 0;
					}
				}
				currentinstance = this.cmbInstance.SelectedValue.ToString();
				// The service list is bound to the chosen instance, shown by DisplayName and
				// valued by ServiceName, so the default service is matched by its display name but
				// currentservice stores the service name.
				this.cmbService.DataSource = this.sl.Services(this.currentinstance);
				this.cmbService.DisplayMember = "DisplayName";
				this.cmbService.ValueMember = "ServiceName";
				if (this.cmbService.Items.Count > 0) {
					// set default service
					if (this.defaultservice != null) {
						int indexs = this.cmbService.FindStringExact(this.defaultservice);
						if (indexs > -1) {
							this.cmbService.SelectedIndex = indexs;
						} else {
							this.cmbService.SelectedIndex = 0;
						}
					}
					currentservice = this.cmbService.SelectedValue.ToString();
				}
			}
			
			// Controls are enabled and the tray refreshed only when both an instance and a service
			// are selected; otherwise everything that acts on a service is disabled.
			if (this.currentinstance != null && this.currentservice != null) {
				EnableAllControls(true);
				UpdateNotifyIcon();
				SetToolBarMenu();				
			} else {
				EnableAllControls(false);
			}
		}
		
		private void SetToolBarMenu()
		{
			// All eight tray service items start disabled and are enabled only for service types
			// present in the current list.
			analysisServicesToolStripMenuItem.Enabled = false;
			fullTextSearchToolStripMenuItem.Enabled = false;
			mSDTCToolStripMenuItem.Enabled = false;
			reportingServicesToolStripMenuItem.Enabled = false;
			sQLAgentToolStripMenuItem.Enabled = false;
			sQLServerToolStripMenuItem.Enabled = false;
			sSISServiceToolStripMenuItem.Enabled = false;
			sQLBrowserToolStripMenuItem.Enabled = false;
			if (cmbService.Items.Count > 0) {
				for (int i = 0; i < cmbService.Items.Count; i++) {
					System.Data.DataRowView dr = (System.Data.DataRowView)cmbService.Items[i];
					// The third column of each bound row holds the service type text compared
					// against the tray item captions below; types not listed leave every item
					// unchanged.
					string type = dr[2].ToString();
					switch (type)
					{
						case "Analysis Services":
							analysisServicesToolStripMenuItem.Enabled = true;
							break;
						case "Full Text Search":
							fullTextSearchToolStripMenuItem.Enabled = true;
							break;
						case "MSDTC":
							mSDTCToolStripMenuItem.Enabled = true;
							break;
						case "Reporting Services":
							reportingServicesToolStripMenuItem.Enabled = true;
							break;
						case "SQL Agent":
							sQLAgentToolStripMenuItem.Enabled = true;
							break;
						case "SQL Server":
							sQLServerToolStripMenuItem.Enabled = true;
							break;
						case "SSIS Service":
							sSISServiceToolStripMenuItem.Enabled = true;
							break;
						case "SQL Browser":
							sQLBrowserToolStripMenuItem.Enabled = true;
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// Static and internal, so other classes in the assembly can report errors the same way.
		/// </summary>
		internal static void ShowError(System.Exception ex) 
		{
			string s = ex.Message;
			// Walks the InnerException chain so an outer message "A" wrapping "B" is shown as "A",
			// newline, "B".
			while (ex.InnerException != null)
			{
				s += Environment.NewLine + ex.InnerException.Message;
				ex = ex.InnerException;
			}
			MessageBox.Show(s, "SQL2005 Service Manager - Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		private void UpdateStatusIcon()
		{
			if (this.currentservice != null) {
				// The status picture, label, buttons and check box are only refreshed when the
				// form is visible or still starting up; the tray alone is kept current otherwise.
				if (this.Visible || StartingUp) {
					if (pbStatus.Image != null) {
						// The previous image is disposed before a new one is assigned so each
						// refresh does not leave an undisposed image behind.
						pbStatus.Image.Dispose();
					}

					SC.ServiceName = this.currentservice;
					// Refresh is called here so the picture reflects the live state rather than
					// the controller's last cached value.
					SC.Refresh();
					System.ServiceProcess.ServiceControllerStatus s;
					s = SC.Status;
					try {
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
								pbStatus.Image = Resources.run;
								svcStatusLabel.Text = "Service Running";
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								pbStatus.Image = Resources.stop;
								svcStatusLabel.Text = "Service Stopped";
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								pbStatus.Image = Resources.pause;
								svcStatusLabel.Text = "Service Paused";
								break;
							default:
								pbStatus.Image = Resources.unknown;
								svcStatusLabel.Text = "";
								break;
						}
						UpdateButtons(s);
						
						// The flag keeps chkAutoStart_CheckedChanged from turning this display
						// update into a startup type change.
						UpdatingStatus = true;
						this.chkAutoStart.Checked = (ServiceStartupIsAutomatic(this.currentservice)) ? true : false;
						UpdatingStatus = false;
					} catch {
					}
				}
			}
		}
		
		private void UpdateButtons(System.ServiceProcess.ServiceControllerStatus state)
		{
			switch (state) {
				case System.ServiceProcess.ServiceControllerStatus.Running:
					// Pause is enabled for a running service only when it reports that it can
					// pause and continue; a paused service re-enables Start, which doubles as
					// Continue.
					btnPause.Enabled = (SC.CanPauseAndContinue) ? true : false;
					btnStop.Enabled = true;
					btnStart.Enabled = false;
					break;
				case System.ServiceProcess.ServiceControllerStatus.Stopped:
					btnPause.Enabled = false;
					btnStop.Enabled = false;
					btnStart.Enabled = true;
					break;
				case System.ServiceProcess.ServiceControllerStatus.Paused:
					btnPause.Enabled = false;
					btnStop.Enabled = false;
					btnStart.Enabled = true;
					break;
				// Pending, starting and stopping states disable all three buttons until the next
				// status update.
				default:
					btnPause.Enabled = false;
					btnStop.Enabled = false;
					btnStart.Enabled = false;
					break;
			}
		}
		
		private void UpdateNotifyIcon()
		{
			if (this.currentservice != null) {
				SC.ServiceName = this.currentservice;
				System.ServiceProcess.ServiceControllerStatus s;
				// Status is read without a Refresh here; on the timer path ServiceStatusWorker has
				// just refreshed SC, and after an action ServiceAction has.
				s = SC.Status;
				string servicedisplayname = sl.ServiceToDisplay(this.currentservice);
				// The tooltip reads like "Running - \\PC1 - SQL Server", using the status name,
				// the instance and the service's display name.
				string tooltip = SC.Status + " - \\\\" + this.currentinstance + " - " + servicedisplayname;
				currentServiceToolStripMenuItem.DropDown.Enabled = true;
				SetContextMenuText(this.currentservice);
				
				// don't bother with CanPauseAndContinue - if the service can't be paused then windows won't allow it
				switch (servicedisplayname) {
					case "SQL Server":
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
								notifyIcon.Icon = Resources._16_1_001;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								notifyIcon.Icon = Resources._16_1_003;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								notifyIcon.Icon = Resources._16_1_002;
								break;
							default:
								notifyIcon.Icon = Resources._16_1_005;
								break;
						}
						break;
					case "SQL Agent":
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
					
								notifyIcon.Icon = Resources._16_1_012;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								notifyIcon.Icon = Resources._16_1_011;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								notifyIcon.Icon = Resources._16_1_010;
								break;
							default:
								notifyIcon.Icon = Resources._16_1_005;
								break;
						}
						break;
					case "Analysis Services":
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
								notifyIcon.Icon = Resources._16_1_050;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								notifyIcon.Icon = Resources._16_1_049;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								notifyIcon.Icon = Resources._16_1_048;
								break;
							default:
								notifyIcon.Icon = Resources._16_1_051;
								break;
						}
						break;
					case "Full Text Search":
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
								notifyIcon.Icon = Resources._16_1_042;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								notifyIcon.Icon = Resources._16_1_041;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								notifyIcon.Icon = Resources._16_1_040;
								break;
							default:
								notifyIcon.Icon = Resources._16_1_043;
								break;
						}
						break;
					case "MSDTC":
					case "Reporting Services":
					case "SSIS Service":
					case "SQL Browser":
						switch (s) {
							case System.ServiceProcess.ServiceControllerStatus.Running:
								notifyIcon.Icon = Resources._16_1_001;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Paused:
								notifyIcon.Icon = Resources._16_1_003;
								break;
							case System.ServiceProcess.ServiceControllerStatus.Stopped:
								notifyIcon.Icon = Resources._16_1_002;
								break;
							default:
								notifyIcon.Icon = Resources._16_1_005;
								break;
						}
						break;
					default:
						notifyIcon.Icon = Resources._16_1_005;
						break;
				}
				// the tray's tooltip holds at most 63 characters
				notifyIcon.Text = (tooltip.Length > 63) ? tooltip.Substring(0, 63) : tooltip;
				// Status picture, label and buttons are updated only when the form is visible or
				// starting up, which also re-reads the live status there.
				if (this.Visible || StartingUp) {
					UpdateStatusIcon();
				}
			}
					
		}

		private void SetContextMenuText(string currentservice)
		{
			string currentservicedisplayname = this.sl.ServiceToDisplay(currentservice);				
			System.ServiceProcess.ServiceControllerStatus s;
			s = this.SC.Status;
			// Only the tray item matching the display name is checked and all others cleared; an
			// unrecognised name leaves the check marks as they were.
			switch (currentservicedisplayname) {
				case "Analysis Services":
					this.analysisServicesToolStripMenuItem.Checked = true;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "MSDTC":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = true;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "Reporting Services":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = true;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "Full Text Search":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = true;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "SQL Agent":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = true;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "SQL Server":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = true;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "SSIS Service":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = true;
					this.sQLBrowserToolStripMenuItem.Checked = false;
					break;
				case "SQL Browser":
					this.analysisServicesToolStripMenuItem.Checked = false;
					this.mSDTCToolStripMenuItem.Checked = false;
					this.fullTextSearchToolStripMenuItem.Checked = false;
					this.reportingServicesToolStripMenuItem.Checked = false;
					this.sQLAgentToolStripMenuItem.Checked = false;
					this.sQLServerToolStripMenuItem.Checked = false;
					this.sSISServiceToolStripMenuItem.Checked = false;
					this.sQLBrowserToolStripMenuItem.Checked = true;
					break;
			}
			// The action items carry the service's display name, so the menu reads for example
			// "SQL Server - Start".
			currentServiceToolStripMenuItem.Text = "Service on \\\\" + currentinstance;
			serviceStartToolStripMenuItem.Text = currentservicedisplayname + " - Start";
			serviceStopToolStripMenuItem.Text = currentservicedisplayname + " - Stop";
			servicePauseToolStripMenuItem.Text = currentservicedisplayname + " - Pause";
			// The enabling rules match UpdateButtons: running allows stop and, if supported,
			// pause; stopped or paused allows start; any pending state allows nothing.
			if (s == System.ServiceProcess.ServiceControllerStatus.Running) {
				serviceStartToolStripMenuItem.Enabled = false;
				if (SC.CanPauseAndContinue) {
					servicePauseToolStripMenuItem.Enabled = true;
				} else {
					servicePauseToolStripMenuItem.Enabled = false;
				}
				serviceStopToolStripMenuItem.Enabled = true;
			} else if (s == System.ServiceProcess.ServiceControllerStatus.Stopped) {
				serviceStartToolStripMenuItem.Enabled = true;
				servicePauseToolStripMenuItem.Enabled = false;
				serviceStopToolStripMenuItem.Enabled = false;
			} else if (s == System.ServiceProcess.ServiceControllerStatus.Paused) {
				serviceStartToolStripMenuItem.Enabled = true;
				servicePauseToolStripMenuItem.Enabled = false;
				serviceStopToolStripMenuItem.Enabled = false;
			} else {
				serviceStartToolStripMenuItem.Enabled = false;
				servicePauseToolStripMenuItem.Enabled = false;
				serviceStopToolStripMenuItem.Enabled = false;
			}
		}
		
		private static int CountStrings(string str, string regexStr) 
		{
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regexStr);
			return regex.Matches(str).Count;
		}
		
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			// Polling stops during the rebuild so no status worker reads the combos while they are
			// rebound.
			ServiceStatusTimer.Enabled = false;
			RefreshingServices = true;
			// Positions are found by text before the rebuild and reapplied after; a name that is
			// no longer listed gives -1, which clears that combo's selection.
			int indexcmbInstance = this.cmbInstance.FindStringExact(this.currentinstance);
			int indexcmbService = this.cmbService.FindStringExact(this.sl.ServiceToDisplay(this.currentservice));
			PopulateComboBoxes();
			// The flag is cleared before restoring positions, so the handlers run normally;
			// restoring the same instance changes nothing in cmbInstance_SelectedIndexChanged.
			RefreshingServices = false;
			this.cmbInstance.SelectedIndex = indexcmbInstance;
			this.cmbService.SelectedIndex = indexcmbService;
			ServiceStatusTimer.Enabled = true;
			System.Windows.Forms.Application.DoEvents();
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			// The marquee bar is shown only when the form is visible; actions started from the
			// tray menu show no progress.
			if (this.Visible) {
				ServiceActionProgressBar.Enabled = true;
				ServiceActionProgressBar.Visible = true;
			}
			svcStatusLabel.Text = "Service Starting";
			// Every control stays disabled until ServiceActionWorker_RunWorkerCompleted re-enables
			// it, which keeps further actions from being requested while this one runs.
			EnableAllControls(false);
			ServiceActionWorker.RunWorkerAsync(START);
			System.Windows.Forms.Application.DoEvents();
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			// Same sequence as btnStart_Click, with STOP as the worker argument.
			if (this.Visible) {
				ServiceActionProgressBar.Enabled = true;
				ServiceActionProgressBar.Visible = true;
			}
			svcStatusLabel.Text = "Service Stopping";
			EnableAllControls(false);
			ServiceActionWorker.RunWorkerAsync(STOP);
			System.Windows.Forms.Application.DoEvents();
		}

		private void btnPause_Click(object sender, System.EventArgs e)
		{
			// Same sequence as btnStart_Click, with PAUSE as the worker argument.
			if (this.Visible) {
				ServiceActionProgressBar.Enabled = true;
				ServiceActionProgressBar.Visible = true;
			}
			svcStatusLabel.Text = "Service Pausing";
			EnableAllControls(false);
			ServiceActionWorker.RunWorkerAsync(PAUSE);
			System.Windows.Forms.Application.DoEvents();
		}

		private void cmbInstance_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignored during startup and refresh because PopulateComboBoxes sets instance, service
			// and tray state itself.
			if (StartingUp == false && RefreshingServices == false) {
				string selectedi = this.cmbInstance.SelectedValue.ToString();
				if (selectedi != this.currentinstance) {
					// The flag stays set while the service list is swapped, so
					// cmbService_SelectedIndexChanged, timer ticks and the auto-start handler
					// ignore the intermediate selections.
					ChangingInstance = true;
					this.cmbService.DataSource = null;
					this.cmbService.Items.Clear();
					this.cmbService.DataSource = this.sl.Services(selectedi);
					this.cmbService.DisplayMember = "DisplayName";
					this.cmbService.ValueMember = "ServiceName";
					// When the new instance has no services, currentservice keeps the previous
					// instance's service name.
					if (this.cmbService.Items.Count > 0) {
						// set default service
						if (this.defaultservice != null) {
							int indexs = this.cmbService.FindStringExact(this.defaultservice);
							if (indexs > -1) {
								this.cmbService.SelectedIndex = indexs;
							} else {
								this.cmbService.SelectedIndex = 0;
							}
						}
						currentservice = this.cmbService.SelectedValue.ToString();
					}
					// currentinstance changes only after the service list is rebound; the tray
					// check, the enabled service types and the icon are then recomputed for the
					// new instance.
					this.currentinstance = selectedi;
					SetInstanceToolBarCheck();
					ChangingInstance = false;
					SetToolBarMenu();
					UpdateNotifyIcon();
				}
			}
		}
		
		private void cmbService_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (StartingUp == false && RefreshingServices == false && ChangingInstance == false) {
				// SelectedValue is the ServiceName column, so currentservice receives the service
				// name rather than the caption shown.
				string newservice = this.cmbService.SelectedValue.ToString();
				if (newservice != null && newservice != this.currentservice) {
					this.currentservice = newservice;
					UpdateNotifyIcon();
				}
			}
		}
		
		/// <summary>
		/// Closing from the title bar only hides the form, so the program keeps running in the
		/// tray; a Windows shutdown or the Exit menu item lets it close.
		/// </summary>
		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			
			// Allow shutdown if windows is shutting down
			if (e.CloseReason == CloseReason.WindowsShutDown) OkToClose = true;
           	
            // Don't allow the form to close until the user has clicked
            // "Exit" in the popup menu.
            if (!OkToClose) {
            	e.Cancel = true;  // Cancel the event (form is not closed)
            	this.Hide();  // Hide the form
            }	
		}
		
		
		private void openMenuItem_Click(object sender, System.EventArgs e)
		{
			// A visible but minimized form is only restored; a hidden one is shown first.
			// Double-clicking the tray icon also lands here.
			if (FormWindowState.Minimized == this.WindowState && this.Visible) {
				this.WindowState = FormWindowState.Normal;
			} else {
				this.Show();
				this.WindowState = FormWindowState.Normal;
			}
			
			UpdateNotifyIcon();
			System.Windows.Forms.Application.DoEvents();
		}

		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			try {
				// OkToClose is set before Close so MainForm_FormClosing does not cancel it, and
				// the timer is stopped so no new status work starts.
				this.OkToClose = true;
				this.ServiceStatusTimer.Enabled = false;
				this.ServiceStatusWorker.Dispose();
				this.ServiceActionWorker.Dispose();
				this.Close();
			} catch {
			} finally {
				// Runs in finally, so the program ends even if closing or disposing throws.
				System.Windows.Forms.Application.Exit();
			}
		}

		private void optionsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The dialog receives the current values and the shared service list.
			OptionForm opf = new OptionForm();
			opf.DefaultService = this.defaultservice;
			opf.Pollinginterval = this.polling;
			opf.DefaultInstance = this.defaultinstance;
			opf.ServiceList = sl;
			DialogResult dr = opf.ShowDialog(this);
			opf.Dispose();
			// On OK the values are read back from Settings.Default, not from the dialog; a new
			// default instance or service only takes effect when PopulateComboBoxes or the
			// instance handler runs next.
			if (dr == DialogResult.OK) {
				LoadUserSettings();
			}
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// The tray action items reuse the button handlers, so the form's progress bar appears only
		/// when the form is visible.
		/// </summary>
		private void serviceStartToolStripMenuItem_Click(object sender, System.EventArgs e)
		{	
			btnStart_Click(sender, e);
		}
		
		private void servicePauseToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			btnPause_Click(sender, e);
		}

		private void serviceStopToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			btnStop_Click(sender,e);
		}

		private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutForm aForm = new AboutForm();
			aForm.ShowDialog(this);
			aForm.Dispose();
		}

		private void analysisServicesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Selecting the combo entry whose caption equals this menu text raises
			// cmbService_SelectedIndexChanged, which switches currentservice and redraws the tray;
			// the other service items below work the same way.
			analysisServicesToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(analysisServicesToolStripMenuItem.Text);
		}

		private void fullTextSearchToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			fullTextSearchToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(fullTextSearchToolStripMenuItem.Text);
		}

		private void mSDTCToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			mSDTCToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(mSDTCToolStripMenuItem.Text);
		}

		private void reportingServicesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			reportingServicesToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(reportingServicesToolStripMenuItem.Text);
		}

		private void sQLAgentToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			sQLAgentToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(sQLAgentToolStripMenuItem.Text);
		}

		private void sQLServerToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			sQLServerToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(sQLServerToolStripMenuItem.Text);
		}

		private void sSISServiceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			sSISServiceToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(sSISServiceToolStripMenuItem.Text);
		}
		
		private void sQLBrowserToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			sQLBrowserToolStripMenuItem.Checked = true;
			cmbService.SelectedIndex = cmbService.FindStringExact(sQLBrowserToolStripMenuItem.Text);
		}

		private void chkAutoStart_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reacts only to the user's own clicks; the guards skip the changes made during
			// startup, an instance swap or a status update.
			if (StartingUp == false && ChangingInstance == false && UpdatingStatus == false) {
				if (this.chkAutoStart.CheckState == CheckState.Checked) {
					// Checked asks the remote service for "Automatic" and unchecked for "Manual"
					// start of the current service.
					SetServiceStartupType(currentservice, STARTUP_AUTOMATIC);
				} else {
					SetServiceStartupType(currentservice, STARTUP_MAN);
				}
			}
		}

		private void instanceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The clicked item becomes the only checked one, and selecting the same name in
			// cmbInstance raises its handler, which does the actual switch.
			ClearSelectedInstanceItem();
			ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
			tsmi.Checked = true;
			this.cmbInstance.SelectedIndex = this.cmbInstance.FindStringExact(tsmi.Text);
		}
	}
}
