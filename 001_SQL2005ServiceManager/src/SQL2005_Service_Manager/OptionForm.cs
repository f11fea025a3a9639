/*
 * Lets the user pick a default instance, a default service and a polling interval, and saves these
 * choices to the application's user settings. Before showing the form, a caller sets ServiceList
 * and may set the three default properties. The Load event then fills both combo boxes and
 * preselects the stored choices. OK copies the selections into the backing fields and the
 * persisted settings before closing, so the properties read afterwards hold the new values. Cancel
 * closes without changing either.
 */
namespace SQL2005_Service_Manager
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Defines the <see cref="OptionForm" />.
    /// </summary>
    public class OptionForm : Form
    {
        #region private variables

        /// <summary>
        /// Defines the defaultinstance.
        /// </summary>
        private string defaultinstance = Environment.MachineName;

        /// <summary>
        /// Defines the defaultservice.
        /// </summary>
        private string defaultservice = "SQL Server";

        /// <summary>
        /// Defines the pollinginterval.
        /// </summary>
        private int pollinginterval = 30;

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the DefaultInstance.
        /// </summary>
        public string DefaultInstance
        {
            // A value set before the form loads decides which entry LoadOptions preselects. After
            // OK it holds the instance the user chose.
            get { return this.defaultinstance; }
            set { this.defaultinstance = value; }
        }

        /// <summary>
        /// Gets or sets the DefaultService.
        /// </summary>
        public string DefaultService
        {
            get { return this.defaultservice; }
            set { this.defaultservice = value; }
        }

        /// <summary>
        /// Gets or sets the Pollinginterval.
        /// </summary>
        public int Pollinginterval
        {
            // Holds a number of seconds. LoadOptions raises anything under 30 to 30 before showing
            // it, for example 10 is shown as 30.
            get { return this.pollinginterval; }
            set { this.pollinginterval = value; }
        }

        /// <summary>
        /// Sets the ServiceList.
        /// </summary>
        public SQLServiceList ServiceList
        {
            // This property is write-only. It must be set before the form is shown, because
            // LoadOptions binds the instance list from it and has no fallback when it is null.
            set { this._sl = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionForm"/> class.
        /// </summary>
        public OptionForm()
        {
            this.InitializeComponent();
        }

        #region form events

        /// <summary>
        /// The OptionForm_Load.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OptionForm_Load(object sender, EventArgs e)
        {
            // The lists are filled here rather than in the constructor. This lets the caller set
            // ServiceList and the defaults after construction but before display.
            this.LoadOptions();
        }

        /// <summary>
        /// The btnCancel_Click.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is saved, so the fields and settings keep the values they had when the form
            // opened. The button's DialogResult makes ShowDialog report Cancel.
            this.Close();
        }

        /// <summary>
        /// The btnOK_Click.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Settings are saved before closing. If saving fails, the error is shown and the
            // dialog still closes, and the button's DialogResult still reports OK.
            this.SaveUserSettings();
            this.Close();
        }

        #endregion

        /// <summary>
        /// The LoadOptions.
        /// </summary>
        private void LoadOptions()
        {
            // load instance list
            this.cmbDefaultInstance.BeginUpdate();
            // Each entry's InstanceName is used both as its display text and as its value, so the
            // FindStringExact calls below match against the instance name.
            this.cmbDefaultInstance.DataSource = this._sl.Instances();
            this.cmbDefaultInstance.DisplayMember = "InstanceName";
            this.cmbDefaultInstance.ValueMember = "InstanceName";
            if (!string.IsNullOrEmpty(this.defaultinstance))
            {
                // When the stored instance is no longer listed, the selection falls back to the
                // machine name. If that is missing too, FindStringExact returns -1 and the
                // selection is cleared. When defaultinstance is empty, the selection is left as
                // the binding set it.
                int index = this.cmbDefaultInstance.FindStringExact(this.defaultinstance);
                if (index > -1)
                {
                    this.cmbDefaultInstance.SelectedIndex = index;
                }
                else
                {
                    this.cmbDefaultInstance.SelectedIndex = this.cmbDefaultInstance.FindStringExact(Environment.MachineName);
                }
            }

            this.cmbDefaultInstance.EndUpdate();

            // load service list
            this.cmbDefaultService.BeginUpdate();
            this.cmbDefaultService.Items.Add("Analysis Services");
            this.cmbDefaultService.Items.Add("Full Text Search");
            this.cmbDefaultService.Items.Add("MSDTC");
            this.cmbDefaultService.Items.Add("Reporting Services");
            this.cmbDefaultService.Items.Add("SQL Agent");
            this.cmbDefaultService.Items.Add("SQL Browser");
            this.cmbDefaultService.Items.Add("SQL Server");
            this.cmbDefaultService.Items.Add("SSIS Service");
            // Sorting after the items are added puts them in alphabetical order, so the indices
            // found below refer to the sorted list. For example, "Analysis Services" ends up at 0
            // and "SSIS Service" at 7.
            this.cmbDefaultService.Sorted = true;
            if (this.defaultservice != null)
            {
                // A stored name that is not in the list falls back to "SQL Server". A null
                // defaultservice leaves nothing selected.
                int index = this.cmbDefaultService.FindStringExact(this.defaultservice);
                if (index > -1)
                {
                    this.cmbDefaultService.SelectedIndex = index;
                }
                else
                {
                    this.cmbDefaultService.SelectedIndex =
                        this.cmbDefaultService.FindStringExact("SQL Server");
                }
            }

            this.cmbDefaultService.EndUpdate();

            // load polling interval
            this.udPolling.Value = ((this.pollinginterval >= 30) ? this.pollinginterval : 30);
        }

        /// <summary>
        /// The SaveUserSettings.
        /// </summary>
        private void SaveUserSettings()
        {
            try
            {
                // An index of -1 means nothing is chosen, and then the previous value is kept
                // instead of being overwritten.
                if (this.cmbDefaultInstance.SelectedIndex > -1)
                {
                    // The cast relies on the instance list being bound to data rows. The first
                    // column of the selected row is taken as the instance name.
                    DataRowView dvr = (DataRowView)this.cmbDefaultInstance.Items[this.cmbDefaultInstance.SelectedIndex];
                    this.defaultinstance = dvr[0].ToString();
                }

                if (this.cmbDefaultService.SelectedIndex > -1)
                {
                    this.defaultservice = this.cmbDefaultService.Items[this.cmbDefaultService.SelectedIndex].ToString();
                }

                // The control sets no decimal places, so the cast to int drops nothing. Its range
                // is 30 to 600, and the arrows step by 10.
                this.pollinginterval = (int)this.udPolling.Value;

                // The fields are updated first so the public properties match what is persisted.
                // Save then writes the user-scoped settings.
                Properties.Settings.Default.DefaultInstance = this.defaultinstance;
                Properties.Settings.Default.DefaultService = this.defaultservice;
                Properties.Settings.Default.PollingInterval = this.pollinginterval;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                // Any failure while reading the selections or saving is shown to the user instead
                // of being thrown, so the OK handler always goes on to close.
                MainForm.ShowError(ex);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionForm));
            this.label1 = new Label();
            this.cmbDefaultService = new ComboBox();
            this.label2 = new Label();
            this.udPolling = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.label3 = new Label();
            this.cmbDefaultInstance = new ComboBox();
            ((ISupportInitialize)(this.udPolling)).BeginInit();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 51);
            this.label1.Name = "label1";
            this.label1.Size = new Size(86, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Default Service :";
            //
            // cmbDefaultService
            //
            this.cmbDefaultService.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDefaultService.FormattingEnabled = true;
            this.cmbDefaultService.Location = new Point(104, 48);
            this.cmbDefaultService.Name = "cmbDefaultService";
            this.cmbDefaultService.Size = new Size(179, 21);
            this.cmbDefaultService.TabIndex = 1;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 82);
            this.label2.Name = "label2";
            this.label2.Size = new Size(131, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Polling Interval (seconds) :";
            //
            // udPolling
            //
            this.udPolling.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.udPolling.Location = new Point(149, 80);
            this.udPolling.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.udPolling.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.udPolling.Name = "udPolling";
            this.udPolling.Size = new Size(56, 20);
            this.udPolling.TabIndex = 3;
            this.udPolling.Value = new decimal(new int[] { 30, 0, 0, 0 });
            //
            // btnOK
            //
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(125, 119);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(76, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(207, 119);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(76, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 19);
            this.label3.Name = "label3";
            this.label3.Size = new Size(91, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Default Instance :";
            //
            // cmbDefaultInstance
            //
            this.cmbDefaultInstance.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDefaultInstance.FormattingEnabled = true;
            this.cmbDefaultInstance.Location = new Point(104, 16);
            this.cmbDefaultInstance.Name = "cmbDefaultInstance";
            this.cmbDefaultInstance.Size = new Size(179, 21);
            this.cmbDefaultInstance.TabIndex = 7;
            //
            // OptionForm
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(295, 153);
            this.Controls.Add(this.cmbDefaultInstance);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.udPolling);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbDefaultService);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SQL2005 Service Manager Options";
            this.Load += new EventHandler(this.OptionForm_Load);
            ((ISupportInitialize)(this.udPolling)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Windows Form Designer generated fields

        /// <summary>
        /// Defines the components.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Defines the label1.
        /// </summary>
        private Label label1;
        /// <summary>
        /// Defines the cmbDefaultService.
        /// </summary>
        private ComboBox cmbDefaultService;
        /// <summary>
        /// Defines the label2.
        /// </summary>
        private Label label2;
        /// <summary>
        /// Defines the udPolling.
        /// </summary>
        private NumericUpDown udPolling;
        /// <summary>
        /// Defines the btnOK.
        /// </summary>
        private Button btnOK;
        /// <summary>
        /// Defines the btnCancel.
        /// </summary>
        private Button btnCancel;
        /// <summary>
        /// Defines the label3.
        /// </summary>
        private Label label3;
        /// <summary>
        /// Defines the cmbDefaultInstance.
        /// </summary>
        private ComboBox cmbDefaultInstance;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">The disposing<see cref="bool"/>.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it exists and disposal is explicit. base.Dispose
            // then releases the form's own controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Defines the _sl.
        /// </summary>
        private SQLServiceList _sl;
    }
}
