/*
 * Hosts a tabbed dialog for backing up and restoring the database, downloading a date range of
 * data, clearing the intraday cache and opening the data agent's login and message history boxes.
 * The constructor builds the controls, reads the current date range from a DataUpdater, and then
 * removes tabs according to single mode, the no-download switch and whether the database could be
 * reached. Backup and restore each start a manager run and then show a modal GenericFormProgress,
 * which the manager's progress callback closes. The _backingup and _restoring flags keep backup,
 * restore and downloads from overlapping. Folder choices are read from the current user's registry
 * key and written back after a successful run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Reflection;

using Microsoft.Win32;

using BelbeNix.BullSignal;
using BelbeNix.Utils.Database;
using BelbeNix.Agent;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// A non-modal-safe form: backup and restore block the UI thread with ShowDialog and
	/// Thread.Sleep while the managers report progress through events.
	/// </summary>
	public class FormDataManager : Form
    {
        /// <summary>
        /// Server name passed to both BackupManager.Backup and RestoreManager.Restore.
        /// </summary>
        private readonly string _dbserver = "(local)";
        private DataUpdater _dataUpdater;
		/// <summary>
		/// Each of these two flags stays set for the whole of its run and is read by the other
		/// handlers. Downloads refuse while either is set, backup refuses during a restore, restore
		/// refuses during a backup, and Close waits for a running backup.
		/// </summary>
		private bool _restoring = false;
		private bool _backingup = false;
		/// <summary>
		/// In single mode only one tab remains, a download that returns OK closes the form, and the
		/// data agent is not started before collecting.
		/// </summary>
		private bool _singleMode = false;
		private bool _nodownload = false;
		private Page _startupPage = Page.BACKUPPAGE;
        private TabPage BackupPage;
        private Button backupButton;
        private Label label4;
        private Button backupBrowseButton;
        private TextBox backupDestinationFolderTextBox;
        private TabPage RestorePage;
        private Label restoreMessage;
        private Button restoreButton;
        private Label label3;
        private Button restoreFolderBrowseButton;
        private TextBox restoreFolderTextBox;
        private Button restoreLogFileBrowserButton;
        private Button restoreDataFileBrowserButton;
        private TextBox restoreLogFileTextBox;
        private Label label2;
        private TextBox restoreDataFileTextBox;
        private Label restoreDataFile;
        private TabPage DownloadPage;
        private Button cmdCollect;
        private Label label5;
        private Label label6;
        private DateTimePicker dtMaxDate;
        private DateTimePicker dtMinDate;
        private TabPage CachePage;
        private Button clearIntradayCacheButton;
        private TabControl tabControl;
        private Label label1;
        private string _dpath = String.Empty;
        private string _lpath = String.Empty;
        /// <summary>
        /// Each read opens or creates the key under the current user hive and returns a new
        /// RegistryKey, so every caller wraps it in using.
        /// </summary>
        private Microsoft.Win32.RegistryKey RegRoot { get { return Registry.CurrentUser.CreateSubKey(Preferences.RegistryPath); } }
        private Button _aboutButton;
        private Label backupMessage;
        private Button cmdExit;
        private TabPage AgentPage;
        private Button messageHistoryBT;
        private Button loginBT;
        private CheckBox chkAdditionalTables;
        private CheckBox chkRebuildTables;
        /// <summary>
        /// Created on the first backup and kept for later clicks, together with _bcb, the one
        /// delegate instance that each run unsubscribes and then resubscribes.
        /// </summary>
        private BackupManager _bmgr;
        private BackupManager.BackupProgress _bcb;
        /// <summary>
        /// Progress dialog of the current backup or restore. BackupProgress and RestoreProgress
        /// step and close whichever instance was assigned last.
        /// </summary>
        private GenericFormProgress _formProgress;
        private RestoreManager _rmgr;
        private RestoreManager.RestoreProgress _rcb;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// startupPage picks the tab kept in single mode, and nodownload hides the Download tab.
        /// Tabs are removed after the database check, so the two sets of removals can combine.
        /// </summary>
        public FormDataManager(Page startupPage, bool singleMode, bool nodownload)
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            BelbeNix.Controls.Themes.ApplyThemes(this);
            this.Icon = Preferences.AppIcon;

            try
            {
                // If building the updater or reading its latest dates throws, the database is
                // treated as unreachable.
                _dataUpdater = new DataUpdater();
                _dataUpdater.UseLatestDates();
                this.dtMaxDate.Value = _dataUpdater.MaxDate;
                // Keeps the From picker no later than the To picker. For example, a MinDate two
                // days after MaxDate is shown as MaxDate.
                this.dtMinDate.Value = _dataUpdater.MinDate > _dataUpdater.MaxDate ? _dataUpdater.MaxDate : _dataUpdater.MinDate;
            }
            catch
            {
                if (singleMode)
                {
                    MessageBox.Show(String.Format("Cannot access {0} database.\r\nEnsure that the MSDE BullStore database is running, and restart BullCharts.",
                            BullStore.DatabaseName), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(String.Format("Cannot access {0} database. Only 'Restore' page will be visible.",
                            BullStore.DatabaseName), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Only Restore is left so the database can still be restored.
                    // restoreButton_Click adds the other tabs back after a successful restore.
                    this.tabControl.TabPages.Remove(this.DownloadPage);
                    this.tabControl.TabPages.Remove(this.BackupPage);
                    this.tabControl.TabPages.Remove(this.CachePage);
                    this.tabControl.TabPages.Remove(this.AgentPage);
                }
            }
            _singleMode = singleMode;
			_nodownload = nodownload;
			_startupPage = startupPage;

			// Single mode keeps just the tab named by startupPage, even when the database check
			// above failed.
			if (singleMode)
			{
				switch(startupPage)
				{
					case Page.BACKUPPAGE:
						this.tabControl.TabPages.Remove(this.RestorePage);
						this.tabControl.TabPages.Remove(this.DownloadPage);
                        this.tabControl.TabPages.Remove(this.CachePage);
                        this.tabControl.TabPages.Remove(this.AgentPage);
                        break;
					case Page.RESTOREPAGE:
						this.tabControl.TabPages.Remove(this.BackupPage);
						this.tabControl.TabPages.Remove(this.DownloadPage);
                        this.tabControl.TabPages.Remove(this.CachePage);
                        this.tabControl.TabPages.Remove(this.AgentPage);
                        break;
					case Page.DOWNLOADPAGE:
						this.tabControl.TabPages.Remove(this.BackupPage);
						this.tabControl.TabPages.Remove(this.RestorePage);
                        this.tabControl.TabPages.Remove(this.CachePage);
                        this.tabControl.TabPages.Remove(this.AgentPage);
                        break;
                    case Page.CACHEPAGE:
                        this.tabControl.TabPages.Remove(this.BackupPage);
                        this.tabControl.TabPages.Remove(this.RestorePage);
                        this.tabControl.TabPages.Remove(this.DownloadPage);
                        this.tabControl.TabPages.Remove(this.AgentPage);
                        break;
                    // AGENTPAGE, and any value outside the enum, reaches this default and makes
                    // the constructor throw.
                    default:
						throw new NotSupportedException("AGENTPAGE cannot be shown in sigle mode.");
				}
			}

			if (nodownload)
			{
				this.tabControl.TabPages.Remove(this.DownloadPage);
			}

            // Fills the two folder text boxes before the form is shown.
            LoadSettings();
            // The designer makes Close the accept button. Enter starts a collection instead when
            // Download is the tab selected at start.
            if (tabControl.SelectedTab == DownloadPage)
            {
                AcceptButton = this.cmdCollect;
            }
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets Form release its
        /// own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.cmdExit = new System.Windows.Forms.Button();
            this.BackupPage = new System.Windows.Forms.TabPage();
            this.backupMessage = new System.Windows.Forms.Label();
            this.backupButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.backupBrowseButton = new System.Windows.Forms.Button();
            this.backupDestinationFolderTextBox = new System.Windows.Forms.TextBox();
            this.RestorePage = new System.Windows.Forms.TabPage();
            this.restoreMessage = new System.Windows.Forms.Label();
            this.restoreButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.restoreFolderBrowseButton = new System.Windows.Forms.Button();
            this.restoreFolderTextBox = new System.Windows.Forms.TextBox();
            this.restoreLogFileBrowserButton = new System.Windows.Forms.Button();
            this.restoreDataFileBrowserButton = new System.Windows.Forms.Button();
            this.restoreLogFileTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.restoreDataFileTextBox = new System.Windows.Forms.TextBox();
            this.restoreDataFile = new System.Windows.Forms.Label();
            this.DownloadPage = new System.Windows.Forms.TabPage();
            this.chkRebuildTables = new System.Windows.Forms.CheckBox();
            this.chkAdditionalTables = new System.Windows.Forms.CheckBox();
            this.cmdCollect = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.dtMaxDate = new System.Windows.Forms.DateTimePicker();
            this.dtMinDate = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.CachePage = new System.Windows.Forms.TabPage();
            this.clearIntradayCacheButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.AgentPage = new System.Windows.Forms.TabPage();
            this.loginBT = new System.Windows.Forms.Button();
            this.messageHistoryBT = new System.Windows.Forms.Button();
            this._aboutButton = new System.Windows.Forms.Button();
            this.BackupPage.SuspendLayout();
            this.RestorePage.SuspendLayout();
            this.DownloadPage.SuspendLayout();
            this.CachePage.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.AgentPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdExit
            // 
            this.cmdExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdExit.Location = new System.Drawing.Point(376, 280);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(96, 24);
            this.cmdExit.TabIndex = 15;
            this.cmdExit.Text = "&Close";
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            // 
            // BackupPage
            // 
            this.BackupPage.Controls.Add(this.backupMessage);
            this.BackupPage.Controls.Add(this.backupButton);
            this.BackupPage.Controls.Add(this.label4);
            this.BackupPage.Controls.Add(this.backupBrowseButton);
            this.BackupPage.Controls.Add(this.backupDestinationFolderTextBox);
            this.BackupPage.Location = new System.Drawing.Point(4, 22);
            this.BackupPage.Name = "BackupPage";
            this.BackupPage.Size = new System.Drawing.Size(456, 238);
            this.BackupPage.TabIndex = 0;
            this.BackupPage.Text = "Backup";
            // 
            // backupMessage
            // 
            this.backupMessage.Location = new System.Drawing.Point(112, 64);
            this.backupMessage.Name = "backupMessage";
            this.backupMessage.Size = new System.Drawing.Size(184, 16);
            this.backupMessage.TabIndex = 11;
            // 
            // backupButton
            // 
            this.backupButton.Location = new System.Drawing.Point(304, 64);
            this.backupButton.Name = "backupButton";
            this.backupButton.Size = new System.Drawing.Size(96, 24);
            this.backupButton.TabIndex = 3;
            this.backupButton.Text = "Backup";
            this.backupButton.Click += new System.EventHandler(this.backupButton_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 16);
            this.label4.TabIndex = 2;
            this.label4.Text = "Destination Folder:";
            // 
            // backupBrowseButton
            // 
            this.backupBrowseButton.Location = new System.Drawing.Point(376, 16);
            this.backupBrowseButton.Name = "backupBrowseButton";
            this.backupBrowseButton.Size = new System.Drawing.Size(24, 24);
            this.backupBrowseButton.TabIndex = 1;
            this.backupBrowseButton.Text = "...";
            this.backupBrowseButton.Click += new System.EventHandler(this.backupBrowseButton_Click);
            // 
            // backupDestinationFolderTextBox
            // 
            this.backupDestinationFolderTextBox.Location = new System.Drawing.Point(112, 16);
            this.backupDestinationFolderTextBox.Name = "backupDestinationFolderTextBox";
            this.backupDestinationFolderTextBox.Size = new System.Drawing.Size(264, 20);
            this.backupDestinationFolderTextBox.TabIndex = 0;
            this.backupDestinationFolderTextBox.Text = "";
            // 
            // RestorePage
            // 
            this.RestorePage.Controls.Add(this.restoreMessage);
            this.RestorePage.Controls.Add(this.restoreButton);
            this.RestorePage.Controls.Add(this.label3);
            this.RestorePage.Controls.Add(this.restoreFolderBrowseButton);
            this.RestorePage.Controls.Add(this.restoreFolderTextBox);
            this.RestorePage.Controls.Add(this.restoreLogFileBrowserButton);
            this.RestorePage.Controls.Add(this.restoreDataFileBrowserButton);
            this.RestorePage.Controls.Add(this.restoreLogFileTextBox);
            this.RestorePage.Controls.Add(this.label2);
            this.RestorePage.Controls.Add(this.restoreDataFileTextBox);
            this.RestorePage.Controls.Add(this.restoreDataFile);
            this.RestorePage.Location = new System.Drawing.Point(4, 22);
            this.RestorePage.Name = "RestorePage";
            this.RestorePage.Size = new System.Drawing.Size(456, 238);
            this.RestorePage.TabIndex = 1;
            this.RestorePage.Text = "Restore";
            // 
            // restoreMessage
            // 
            this.restoreMessage.Location = new System.Drawing.Point(112, 128);
            this.restoreMessage.Name = "restoreMessage";
            this.restoreMessage.Size = new System.Drawing.Size(184, 16);
            this.restoreMessage.TabIndex = 10;
            // 
            // restoreButton
            // 
            this.restoreButton.Location = new System.Drawing.Point(304, 128);
            this.restoreButton.Name = "restoreButton";
            this.restoreButton.Size = new System.Drawing.Size(96, 24);
            this.restoreButton.TabIndex = 9;
            this.restoreButton.Text = "Restore";
            this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 16);
            this.label3.TabIndex = 8;
            this.label3.Text = "Restore Folder:";
            // 
            // restoreFolderBrowseButton
            // 
            this.restoreFolderBrowseButton.Location = new System.Drawing.Point(376, 80);
            this.restoreFolderBrowseButton.Name = "restoreFolderBrowseButton";
            this.restoreFolderBrowseButton.Size = new System.Drawing.Size(24, 24);
            this.restoreFolderBrowseButton.TabIndex = 7;
            this.restoreFolderBrowseButton.Text = "...";
            this.restoreFolderBrowseButton.Click += new System.EventHandler(this.restoreFolderBrowseButton_Click);
            // 
            // restoreFolderTextBox
            // 
            this.restoreFolderTextBox.Location = new System.Drawing.Point(112, 80);
            this.restoreFolderTextBox.Name = "restoreFolderTextBox";
            this.restoreFolderTextBox.Size = new System.Drawing.Size(264, 20);
            this.restoreFolderTextBox.TabIndex = 6;
            this.restoreFolderTextBox.Text = "";
            // 
            // restoreLogFileBrowserButton
            // 
            this.restoreLogFileBrowserButton.Location = new System.Drawing.Point(376, 48);
            this.restoreLogFileBrowserButton.Name = "restoreLogFileBrowserButton";
            this.restoreLogFileBrowserButton.Size = new System.Drawing.Size(24, 24);
            this.restoreLogFileBrowserButton.TabIndex = 5;
            this.restoreLogFileBrowserButton.Text = "...";
            this.restoreLogFileBrowserButton.Click += new System.EventHandler(this.restoreLogFileBrowserButton_Click);
            // 
            // restoreDataFileBrowserButton
            // 
            this.restoreDataFileBrowserButton.Location = new System.Drawing.Point(376, 16);
            this.restoreDataFileBrowserButton.Name = "restoreDataFileBrowserButton";
            this.restoreDataFileBrowserButton.Size = new System.Drawing.Size(24, 24);
            this.restoreDataFileBrowserButton.TabIndex = 4;
            this.restoreDataFileBrowserButton.Text = "...";
            this.restoreDataFileBrowserButton.Click += new System.EventHandler(this.restoreDataFileBrowserButton_Click);
            // 
            // restoreLogFileTextBox
            // 
            this.restoreLogFileTextBox.Location = new System.Drawing.Point(112, 48);
            this.restoreLogFileTextBox.Name = "restoreLogFileTextBox";
            this.restoreLogFileTextBox.Size = new System.Drawing.Size(264, 20);
            this.restoreLogFileTextBox.TabIndex = 3;
            this.restoreLogFileTextBox.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 24);
            this.label2.TabIndex = 2;
            this.label2.Text = "Log File:";
            // 
            // restoreDataFileTextBox
            // 
            this.restoreDataFileTextBox.Location = new System.Drawing.Point(112, 16);
            this.restoreDataFileTextBox.Name = "restoreDataFileTextBox";
            this.restoreDataFileTextBox.Size = new System.Drawing.Size(264, 20);
            this.restoreDataFileTextBox.TabIndex = 1;
            this.restoreDataFileTextBox.Text = "";
            // 
            // restoreDataFile
            // 
            this.restoreDataFile.Location = new System.Drawing.Point(32, 16);
            this.restoreDataFile.Name = "restoreDataFile";
            this.restoreDataFile.Size = new System.Drawing.Size(72, 24);
            this.restoreDataFile.TabIndex = 0;
            this.restoreDataFile.Text = "Data File:";
            // 
            // DownloadPage
            // 
            this.DownloadPage.Controls.Add(this.chkRebuildTables);
            this.DownloadPage.Controls.Add(this.chkAdditionalTables);
            this.DownloadPage.Controls.Add(this.label1);
            this.DownloadPage.Controls.Add(this.cmdCollect);
            this.DownloadPage.Controls.Add(this.label5);
            this.DownloadPage.Controls.Add(this.label6);
            this.DownloadPage.Controls.Add(this.dtMaxDate);
            this.DownloadPage.Controls.Add(this.dtMinDate);
            this.DownloadPage.Location = new System.Drawing.Point(4, 22);
            this.DownloadPage.Name = "DownloadPage";
            this.DownloadPage.Size = new System.Drawing.Size(456, 238);
            this.DownloadPage.TabIndex = 2;
            this.DownloadPage.Text = "Download";
            this.DownloadPage.Click += new System.EventHandler(this.DownloadPage_Click);
            // 
            // chkRebuildTables
            // 
            this.chkRebuildTables.Location = new System.Drawing.Point(176, 56);
            this.chkRebuildTables.Name = "chkRebuildTables";
            this.chkRebuildTables.Size = new System.Drawing.Size(144, 16);
            this.chkRebuildTables.TabIndex = 15;
            this.chkRebuildTables.Text = "Clear and rebuild tables";
            // 
            // chkAdditionalTables
            // 
            this.chkAdditionalTables.Checked = true;
            this.chkAdditionalTables.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAdditionalTables.Location = new System.Drawing.Point(160, 32);
            this.chkAdditionalTables.Name = "chkAdditionalTables";
            this.chkAdditionalTables.Size = new System.Drawing.Size(184, 16);
            this.chkAdditionalTables.TabIndex = 14;
            this.chkAdditionalTables.Text = "Update additional data tables";
            this.chkAdditionalTables.CheckedChanged += new System.EventHandler(this.chkAdditionalTables_CheckedChanged);
            // 
            // cmdCollect
            // 
            this.cmdCollect.Location = new System.Drawing.Point(16, 120);
            this.cmdCollect.Name = "cmdCollect";
            this.cmdCollect.Size = new System.Drawing.Size(104, 24);
            this.cmdCollect.TabIndex = 11;
            this.cmdCollect.Text = "Collect";
            this.cmdCollect.Click += new System.EventHandler(this.cmdCollect_Click);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(112, 16);
            this.label5.TabIndex = 10;
            this.label5.Text = "Collect To (Newest):";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(120, 16);
            this.label6.TabIndex = 9;
            this.label6.Text = "Collect From (Oldest):";
            // 
            // dtMaxDate
            // 
            this.dtMaxDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtMaxDate.Location = new System.Drawing.Point(16, 80);
            this.dtMaxDate.Name = "dtMaxDate";
            this.dtMaxDate.Size = new System.Drawing.Size(104, 20);
            this.dtMaxDate.TabIndex = 8;
            this.dtMaxDate.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            // 
            // dtMinDate
            // 
            this.dtMinDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtMinDate.Location = new System.Drawing.Point(16, 32);
            this.dtMinDate.Name = "dtMinDate";
            this.dtMinDate.Size = new System.Drawing.Size(104, 20);
            this.dtMinDate.TabIndex = 7;
            this.dtMinDate.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 192);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(432, 32);
            this.label1.TabIndex = 13;
            this.label1.Text = "Note: Daily updates are available approximately 7.30pm AEST once the ASX release" +
                " the final volume figures.";
            // 
            // CachePage
            // 
            this.CachePage.Controls.Add(this.clearIntradayCacheButton);
            this.CachePage.Location = new System.Drawing.Point(4, 22);
            this.CachePage.Name = "CachePage";
            this.CachePage.Size = new System.Drawing.Size(456, 238);
            this.CachePage.TabIndex = 3;
            this.CachePage.Text = "Cache";
            // 
            // clearIntradayCacheButton
            // 
            this.clearIntradayCacheButton.Location = new System.Drawing.Point(16, 16);
            this.clearIntradayCacheButton.Name = "clearIntradayCacheButton";
            this.clearIntradayCacheButton.Size = new System.Drawing.Size(160, 24);
            this.clearIntradayCacheButton.TabIndex = 0;
            this.clearIntradayCacheButton.Text = "Clear Intraday Cache...";
            this.clearIntradayCacheButton.Click += new System.EventHandler(this.clearIntradayCacheButton_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.BackupPage);
            this.tabControl.Controls.Add(this.RestorePage);
            this.tabControl.Controls.Add(this.DownloadPage);
            this.tabControl.Controls.Add(this.CachePage);
            this.tabControl.Controls.Add(this.AgentPage);
            this.tabControl.ItemSize = new System.Drawing.Size(49, 18);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(464, 264);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // AgentPage
            // 
            this.AgentPage.Controls.Add(this.loginBT);
            this.AgentPage.Controls.Add(this.messageHistoryBT);
            this.AgentPage.Location = new System.Drawing.Point(4, 22);
            this.AgentPage.Name = "AgentPage";
            this.AgentPage.Size = new System.Drawing.Size(456, 238);
            this.AgentPage.TabIndex = 4;
            this.AgentPage.Text = "DataAgent.NET";
            // 
            // loginBT
            // 
            this.loginBT.Location = new System.Drawing.Point(16, 16);
            this.loginBT.Name = "loginBT";
            this.loginBT.Size = new System.Drawing.Size(160, 24);
            this.loginBT.TabIndex = 2;
            this.loginBT.Text = "Login...";
            this.loginBT.Click += new System.EventHandler(this.loginBT_Click);
            // 
            // messageHistoryBT
            // 
            this.messageHistoryBT.Location = new System.Drawing.Point(16, 48);
            this.messageHistoryBT.Name = "messageHistoryBT";
            this.messageHistoryBT.Size = new System.Drawing.Size(160, 24);
            this.messageHistoryBT.TabIndex = 1;
            this.messageHistoryBT.Text = "Message History...";
            this.messageHistoryBT.Click += new System.EventHandler(this.messageHistoryBT_Click);
            // 
            // _aboutButton
            // 
            this._aboutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._aboutButton.Location = new System.Drawing.Point(8, 280);
            this._aboutButton.Name = "_aboutButton";
            this._aboutButton.Size = new System.Drawing.Size(96, 24);
            this._aboutButton.TabIndex = 16;
            this._aboutButton.Text = "&About";
            this._aboutButton.Click += new System.EventHandler(this._aboutButton_Click);
            // 
            // FormDataManager
            // 
            this.AcceptButton = this.cmdExit;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdExit;
            this.ClientSize = new System.Drawing.Size(480, 311);
            this.Controls.Add(this._aboutButton);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.cmdExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormDataManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data Manager";
            this.BackupPage.ResumeLayout(false);
            this.RestorePage.ResumeLayout(false);
            this.DownloadPage.ResumeLayout(false);
            this.CachePage.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.AgentPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void LoadSettings()
		{
			#region Load Settings
			string backupDestinationFolder;
			string restoreFolder;

			try
			{
				using (RegistryKey regRoot = RegRoot)
				{
					// A missing value, or any registry failure in the catch below, leaves that
					// folder empty so the default computed next is used.
					backupDestinationFolder = (string)regRoot.GetValue("BackupDestination");
					if(backupDestinationFolder == null)
						backupDestinationFolder = String.Empty;
	
					restoreFolder = (string)regRoot.GetValue("RestoreDestination");
					if(restoreFolder == null)
						restoreFolder = String.Empty;
				}
			}
			catch
			{
				backupDestinationFolder = String.Empty;
				restoreFolder = String.Empty;
			}

			try
			{
				// Defaults come from the executable's folder. For a location "<dir>\app.exe", i
				// points at the last separator: backup defaults to "<dir>\Backup" and restore to
				// "<dir>".
				string dir = Assembly.GetExecutingAssembly().Location;
				int i = dir.LastIndexOf(Path.DirectorySeparatorChar);

				string backupDir = dir.Substring(0, i+1) + "Backup";

				string restoreDir = dir.Substring(0, i);

				// A stored folder wins over the default only when it is non-empty.
				this.backupDestinationFolderTextBox.Text = 
					backupDestinationFolder == String.Empty ? backupDir : backupDestinationFolder;
				this.restoreFolderTextBox.Text = 
					restoreFolder == String.Empty ? restoreDir : restoreFolder;
			}
			catch
			{
			}
			#endregion
		}

		/// <summary>
		/// Writes the trimmed box contents, even when empty. An empty stored value makes
		/// LoadSettings fall back to the defaults next time. Registry errors are ignored.
		/// </summary>
		private void SaveSettings()
		{
			#region Save Settings
			string backupDestinationFolder = this.backupDestinationFolderTextBox.Text.Trim();
			string restoreFolder = this.restoreFolderTextBox.Text.Trim();

			try
			{
				using (RegistryKey regRoot = this.RegRoot)
				{
					regRoot.SetValue("BackupDestination", backupDestinationFolder);
					regRoot.SetValue("RestoreDestination", restoreFolder);
				}
			}
			catch
			{}
			#endregion
		}

        private void cmdCollect_Click(object sender, EventArgs e)
        {
            // A download would touch the database while a backup or restore is still using it.
            if (_restoring || _backingup)
            {
                MessageBox.Show("Cannot download data because backup/restore process is running. Please try again later.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Outside single mode, the agent is started here, given half a second, and the login
            // box is shown if it has not logged in. In single mode these steps are skipped.
            if (!_singleMode)
            {
                if (!BullStore.DatabaseAvailable())
                    return;

                DataAgent agent = RemotingAgent.DataAgent;
                agent.Start();
                Thread.Sleep(500);

                if (!agent.LoggedIn)
                {
                    RemotingAgent.DataAgent.PropertyBox();
                }
            }
            // Checked in every mode, after any agent start or login prompt above.
            if (RemotingAgent.DataAgent.IsServerDown)
			{
				MessageBox.Show("BullCharts is not currently connected to the server. Please try again later.",
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// Only the date part is used, so times picked on the controls don't change the span.
			DateTime dtMin = this.dtMinDate.Value.Date;
			DateTime dtMax = this.dtMaxDate.Value.Date;

			if (dtMin > dtMax)
			{
                MessageBox.Show("The oldest date entered is more recent\r\nthan the newest date entered.", 
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            TimeSpan ts = dtMax - dtMin;

            // Spans longer than 14 days are cut. Example: a 20-day span gives ts.Days = 20, and on
            // OK the To date becomes From plus 14. A span of exactly 14 days passes unchanged.
            if (ts.Days > 14)
            {
                if (DialogResult.Cancel == MessageBox.Show("You may only download two weeks of data at a time.\r\nWould you like to proceed with the first two weeks only?", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                {
                    return;
                }

                dtMax = dtMin.AddDays(14);
                this.dtMaxDate.Value = dtMax;
            }

            // The updater carries the chosen range into MultiTaskUpdater, which also receives both
            // checkbox states.
            _dataUpdater.MaxDate = dtMax;
            _dataUpdater.MinDate = dtMin;

            #region Show progress dialog
            FormProgress dlg = new FormProgress();
            try
            {
                dlg.UpdateTask = new MultiTaskUpdater(_dataUpdater, chkAdditionalTables.Checked, chkRebuildTables.Checked);
                // The progress dialog's result becomes this form's DialogResult and decides the
                // single-mode close below.
                this.DialogResult = dlg.ShowDialog();

                if (dlg.ClosingMessage != null)
                {
                    MessageBox.Show(dlg.ClosingMessage,
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                if (dlg != null)
                {
                    dlg.Dispose();
                }
            }
            #endregion

            if ((this._singleMode) && (this.DialogResult == DialogResult.OK))
            {
                this.Close();
                return;
            }

            // Update the from/to dates in case the cancel button was pushed
            try
			{
				// UseLatestDates resets the range from the database. A failure there keeps the
				// pickers as they are.
				_dataUpdater.UseLatestDates();
				this.dtMinDate.Value = _dataUpdater.MinDate;
				this.dtMaxDate.Value = _dataUpdater.MaxDate;
            }
            catch
            { }
        }

        /// <summary>
        /// Returns true when the zero-timeout wait cannot take the named mutex, meaning another
        /// holder owns it. Backup and restore both call it before starting.
        /// </summary>
        public static bool IsBullChartsRunning()
        {
            mutex = new System.Threading.Mutex(true, "BelbeNix.BullCharts.Instance");

            // This process's handle is closed either way, so the check can be repeated on later
            // clicks.
            if (!mutex.WaitOne(0, false))
            {
                mutex.Close();
                return true;
            }

            mutex.Close();
            return false;
        }

        /// <summary>
        /// Shared by all instances and reassigned on each call to IsBullChartsRunning.
        /// </summary>
        static System.Threading.Mutex mutex;

		/// <summary>
		/// The steps run in order: guards, warning, busy flag, validation, folder creation, manager
		/// start, and then the modal progress dialog that the callback closes.
		/// </summary>
		private void backupButton_Click(object sender, EventArgs e)
		{
			if (_restoring)
			{
				MessageBox.Show("BullStore database is being restored. Please try again later.",
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

            if (IsBullChartsRunning())
            {
                MessageBox.Show("You must close " + Preferences.AppName + " before running backup.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MessageBox.Show("Please do not start " + Preferences.AppName + " during backup.",
                Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // Set before validation. The outer catch clears it again when validation, folder
            // creation or the manager start throws.
            _backingup = true;

			this.backupButton.Enabled = false;
			this.backupMessage.Text = "Backing up...";
			this.backupMessage.Refresh();
			
			string destinationFolder = this.backupDestinationFolderTextBox.Text.Trim();
			try
			{
				// An empty folder is reported through the outer catch as "could not be backed up".
				if (destinationFolder.Equals(String.Empty))
				{
					throw(new Exception("Destination folder cannot be empty."));
				}

				// Creates the folder and any missing parents. An existing folder is left as it is.
				Directory.CreateDirectory(destinationFolder);

                // Manager and delegate are made once, so the unsubscribe below can match the same
                // delegate instance later.
                if (_bmgr == null)
                {
				    _bmgr = new BackupManager();
				    _bcb = new BackupManager.BackupProgress(BackupProgress);
                }

                // Removed first: a cancelled or failed backup leaves the handler subscribed.
                if (_bcb != null)
                {
                    _bmgr.BackupProgressEvent -= _bcb;
                    _bmgr.BackupProgressEvent += _bcb;
                }

				// SQL Server
				_bmgr.Backup(_dbserver, BullStore.DatabaseName, destinationFolder);

                try
                {
                    // The run has already started, so the callback can close this dialog at 10000
                    // or -1. ShowDialog returns then, or earlier if the user cancels.
                    _formProgress = new GenericFormProgress("Backup Progress", "Backing up...");
                    if (_formProgress.ShowDialog(this) == DialogResult.Cancel)
                    {
                        this.backupMessage.Text = "Cancelling...";
                        this.backupMessage.Refresh();
                        // The user cancelled, or the callback reported -1. CancelBackup is asked
                        // to stop the run in either case.
                        _bmgr.CancelBackup();
                    }
                    else
                    {
                        MessageBox.Show("Backup is completed.",
                            Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning); // Still Warning
                        this.backupMessage.Text = "Completing...";
                        this.backupMessage.Refresh();

                        // Folders are saved only after a run that finished with OK.
                        SaveSettings();
                    }
                }
                catch
                {
                }
                finally
                {
                    // Holds the "Completing..."/"Cancelling..." text for two seconds before
                    // clearing it and re-enabling the button.
                    Thread.Sleep(2000);
                    this.backupMessage.Text = String.Empty;
                    this.backupMessage.Refresh();
                    this.backupButton.Enabled = true;
                    _backingup = false;
                }
            }
            catch(Exception ex)
            {
                // Reached for failures before the progress dialog: empty folder, directory
                // creation, or the Backup call itself.
                MessageBox.Show("The database could not be backed up.\r\n\r\nReason:" + ex.Message, 
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _backingup = false;
                backupButton.Enabled = true;
                this.backupMessage.Text = String.Empty;
                this.backupMessage.Refresh();
            }
		}

        /// <summary>
        /// Values from 0 to 10000 step the dialog, 10000 also ends the run with OK, and -1 ends it
        /// with Cancel. Example: 5000 only steps; 10000 steps, unsubscribes and closes; -1 skips
        /// the step and closes. Other values are ignored.
        /// </summary>
        private void BackupProgress(long percentCompleted)
        {
            int maxPercent = 10000;
            if (percentCompleted >= 0 && percentCompleted <= maxPercent)
            {
                try
                {
                    // The catch also absorbs an update that arrives while _formProgress is still
                    // null or already disposed.
                    if (_formProgress.Visible)
                        _formProgress.Step(Convert.ToInt32(percentCompleted));
                }
                catch
                {
                }
            }

            // Unsubscribing on completion stops a later run from receiving this run's events.
            // After a cancel the handler stays subscribed, which is why backupButton_Click removes
            // it before adding it.
            if (percentCompleted == maxPercent && _bcb != null)
                _bmgr.BackupProgressEvent -= _bcb;

            if (percentCompleted == -1 || percentCompleted == maxPercent) // -1: canceled
            {
                // Setting DialogResult closes the modal progress dialog. That returns control to
                // backupButton_Click with OK on completion and Cancel on cancellation.
                try
                {
                    if (_formProgress.Visible)
                    {
                        _formProgress.DialogResult = (percentCompleted == -1) ? DialogResult.Cancel : DialogResult.OK;
                        _formProgress.Message = (percentCompleted == -1) ? "Canceled" : "Completed";
                    }
                }
                catch
                {
                }
            }
        }

		private void backupBrowseButton_Click(object sender, EventArgs e)
		{
			// A result that is empty after trimming leaves the current folder text in place.
			string selectedPath = FolderBrowser.ShowDialog().Trim();
			if (selectedPath != String.Empty)
			{
				this.backupDestinationFolderTextBox.Text = selectedPath;
			}
		}

		private void restoreFolderBrowseButton_Click(object sender, EventArgs e)
		{
			string selectedPath = FolderBrowser.ShowDialog().Trim();
			if (selectedPath != String.Empty)
			{
				this.restoreFolderTextBox.Text = selectedPath;
			}
		}

		private void restoreDataFileBrowserButton_Click(object sender, EventArgs e)
		{
			// The restore needs an .mdf data file and an .ldf log file, chosen separately.
			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Filter = @"MDF files (*.mdf)|*.mdf";

			if (DialogResult.OK == openDialog.ShowDialog())
			{
				this.restoreDataFileTextBox.Text = openDialog.FileName.Trim();
			}
		}

		private void restoreLogFileBrowserButton_Click(object sender, EventArgs e)
		{		
			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Filter = @"LDF files (*.ldf)|*.ldf";

			if (DialogResult.OK == openDialog.ShowDialog())
			{
				this.restoreLogFileTextBox.Text = openDialog.FileName.Trim();
			}
		}

		/// <summary>
		/// Mirrors backupButton_Click with three required inputs, then restores the full tab set
		/// and refreshes the date range after success.
		/// </summary>
		private void restoreButton_Click(object sender, EventArgs e)
		{
			if (_backingup)
			{
				MessageBox.Show("BullStore database is being backed up. Please try again later.",
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

            if (IsBullChartsRunning())
            {
                MessageBox.Show("You must close " + Preferences.AppName + " before running restore.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
			MessageBox.Show("Please do not start " + Preferences.AppName + " during restoration.",
				Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

			_restoring = true;

			this.restoreButton.Enabled = false;
			this.restoreMessage.Text = "Restoring...";
			this.restoreMessage.Refresh();
			
			try
			{
				string dataFileName = this.restoreDataFileTextBox.Text.Trim();
				string logFileName = this.restoreLogFileTextBox.Text.Trim();
				string destinationFolder = this.restoreFolderTextBox.Text.Trim();
				// The inputs are checked in order: data file, log file, then folder. The first
				// empty one is reported through the outer catch.
				if (dataFileName == String.Empty)
				{
					throw(new Exception("Data File cannot be empty."));
				}
				if (logFileName == String.Empty)
				{
					throw(new Exception("Log File cannot be empty."));
				}
				if (destinationFolder == String.Empty)
				{
					throw(new Exception("Restore Folder cannot be empty."));
                }

                // Created once, like the backup manager, so _rcb stays the same instance for the
                // unsubscribe below.
                if (_rmgr == null)
                {
				    _rmgr = new RestoreManager();
				    _rcb = new RestoreManager.RestoreProgress(RestoreProgress);
                }

                // Removed first: a cancelled or failed restore leaves the handler subscribed.
                if (_rcb != null)
                {
                    _rmgr.RestoreProgressEvent -= _rcb;
                    _rmgr.RestoreProgressEvent += _rcb;
                }

				// The run starts before the dialog is shown, so RestoreProgress can close it.
				_rmgr.Restore(_dbserver, BullStore.DatabaseName, dataFileName, logFileName, destinationFolder);

                try
                {
                    _formProgress = new GenericFormProgress("Restore Progress", "Restoring...");
                    // Cancel comes from the user or from a -1 progress value. Either way
                    // CancelRestore is called.
                    if (_formProgress.ShowDialog(this) == DialogResult.Cancel)
                    {
                        this.restoreMessage.Text = "Cancelling...";
                        this.restoreMessage.Refresh();
                        _rmgr.CancelRestore();
                    }
                    else
                    {
                        MessageBox.Show("Restoration is completed.",
                            Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning); // Still Warning
                        this.restoreMessage.Text = "Completing...";
                        this.restoreMessage.Refresh();

                        // Folders are saved only after a restore that finished with OK.
                        SaveSettings();

						// Outside single mode, only the Restore tab remains when the constructor could
						// not reach the database. A successful restore brings the other tabs back,
						// Download only without nodownload. Restore is removed and re-added so the
						// order becomes Backup, Restore, Download, Cache, Agent. Index 1 keeps
						// Restore selected.
						if (!_singleMode && tabControl.TabPages.Count <= 1)
						{
                            tabControl.TabPages.Add(BackupPage);
                            tabControl.TabPages.Remove(RestorePage);
                            tabControl.TabPages.Add(RestorePage);
                            if (!_nodownload)
                                tabControl.TabPages.Add(DownloadPage);
                            tabControl.TabPages.Add(CachePage);
                            tabControl.TabPages.Add(AgentPage);
                            tabControl.SelectedIndex = 1;
						}

                        // Waits three seconds before reading the restored database's dates. A
                        // failed read leaves the pickers unchanged.
                        Thread.Sleep(3000);

                        try
                        {
                            _dataUpdater.UseLatestDates();
                            this.dtMinDate.Value = _dataUpdater.MinDate;
                            this.dtMaxDate.Value = _dataUpdater.MaxDate;
                        }
                        catch
                        { }
                    }
                }
                catch
                {
                }
                finally
                {
                    _restoring = false;
                    this.restoreMessage.Text = String.Empty;
                    this.restoreMessage.Refresh();
                    this.restoreButton.Enabled = true;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("The database could not be restored.\r\n\r\nReason:\r\n" + ex.Message, 
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Also resets the button caption along with the message and flag after an early
                // failure.
                restoreButton.Text = "Restore";
                this.restoreMessage.Text = String.Empty;
                this.restoreButton.Enabled = true;
                this._restoring = false;
            }
		}

        /// <summary>
        /// Same rules as BackupProgress: 0 to 10000 steps the dialog, 10000 unsubscribes and closes
        /// with OK, and -1 closes with Cancel.
        /// </summary>
        private void RestoreProgress(long percentCompleted)
        {
            int maxPercent = 10000;
            if (percentCompleted >= 0 && percentCompleted <= maxPercent)
            {
                try
                {
                    if (_formProgress.Visible)
                        _formProgress.Step(Convert.ToInt32(percentCompleted));
                }
                catch
                {
                }
            }

            // After a cancel the handler stays subscribed, and restoreButton_Click removes it
            // before the next run.
            if (percentCompleted == maxPercent && _rcb != null)
                _rmgr.RestoreProgressEvent -= _rcb;

            if (percentCompleted == -1 || percentCompleted == maxPercent) // -1: canceled
            {
                try
                {
                    // Closes the progress dialog with OK on completion and Cancel when -1 arrives,
                    // so restoreButton_Click takes its cancel path then.
                    if (_formProgress.Visible)
                    {
                        _formProgress.DialogResult = (percentCompleted == -1) ? DialogResult.Cancel : DialogResult.OK;
                        _formProgress.Message = (percentCompleted == -1) ? "Canceled" : "Completed";
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CacheManager.PromptClearCache asks the user before clearing.
        /// </summary>
        private void clearIntradayCacheButton_Click(object sender, EventArgs e)
        {
            CacheManager.PromptClearCache();
        }

        /// <summary>
        /// Delegate type whose signature matches MessageBoxMethod, which shows a warning box titled
        /// with the application name.
        /// </summary>
        private delegate void MessageBoxMethodHandler(string arg);
        private void MessageBoxMethod(string message)
        {
            MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// During a backup this polls every 100 ms, holding the UI thread until the backup manager
        /// reports it is no longer running.
        /// </summary>
        private void cmdExit_Click(object sender, EventArgs e)
        {
            if (this._backingup == true)
            {
                while (_bmgr.IsRunning)
                {
                    Thread.Sleep(100);
                }
            }
            this.Close();
        }

        /// <summary>
        /// Shows the About box modally and waits for it to close.
        /// </summary>
        private void _aboutButton_Click(object sender, System.EventArgs e)
        {
            BelbeNix.Controls.FormAbout about = new BelbeNix.Controls.FormAbout();
            about.Copyright = "Copyright (c) 2002-2003 BelbeNix Pty Ltd";
            about.ShowDialog();
        }

        /// <summary>
        /// Opens the data agent's login box, which cmdCollect_Click also shows when the agent has
        /// not logged in.
        /// </summary>
        private void loginBT_Click(object sender, System.EventArgs e)
        {
            RemotingAgent.DataAgent.PropertyBox();
        }

        /// <summary>
        /// The form is passed as the owner of the message history box.
        /// </summary>
        private void messageHistoryBT_Click(object sender, System.EventArgs e)
        {
            RemotingAgent.DataAgent.MessageHistoryBox(this);
        }

        /// <summary>
        /// Values accepted by the constructor's startupPage. Only the first four are valid in
        /// single mode.
        /// </summary>
        public enum Page
        {
            BACKUPPAGE,
            RESTOREPAGE,
            DOWNLOADPAGE,
            CACHEPAGE,
            AGENTPAGE,
        }

        /// <summary>
        /// Makes Enter start a collection whenever the Download tab is selected.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (tabControl.SelectedTab == DownloadPage)
            {
                AcceptButton = this.cmdCollect;
            }
        }

        /// <summary>
        /// Clear-and-rebuild can be ticked only while additional tables are being updated.
        /// </summary>
        private void chkAdditionalTables_CheckedChanged(object sender, System.EventArgs e)
        {
            chkRebuildTables.Enabled = chkAdditionalTables.Checked;
        }

        private void DownloadPage_Click(object sender, System.EventArgs e)
        {
        }

    }
}
