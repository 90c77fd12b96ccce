/*
 * Loads daily price rows (symbol, date, open, high, low, close, volume) from a delimited text file
 * into the Hist_Daily table through three panels. Step 1 picks the file and keeps its first line,
 * or its second when the header is skipped, in _selectedLine. Step 2 sets _separator and orders
 * the field list until that line splits into as many fields as the list holds. Step 3 tests a date
 * pattern on one value and previews the file in a grid. The Next handler runs each step's setup
 * before showing the next panel, and a background thread then deletes and reinserts one row per
 * line in a single transaction, committing only if every line succeeds.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using BelbeNix.Controls;
using BelbeNix.Data;

namespace BelbeNix.DataManager {

	/// <summary>
	/// Import EOD data from data source.
	/// </summary>
	public class EODDataImporter : Form {
		/// <summary>
		/// Key of the first panel shown on Load; _indexToPanel uses keys 1 to 3.
		/// </summary>
		private const int STARTUP_PANEL_INDEX = 1;
		/// <summary>
		/// List entry for a file column that the import ignores; unlike real fields it can be
		/// selected any number of times and is never taken out of the available list.
		/// </summary>
		private const string SKIPDATAFIELD_STRING = "<Skip>";
		private const string COMMA_SEPARATOR = ",";
		private const string TAB_SEPARATOR = "\t";
		private const string SEMICOLON_SEPARATOR = ";";
		private const string SPACE_SEPARATOR = " ";
		/// <summary>
		/// Messages carried by the exceptions thrown when the file has no line at all, or has only
		/// one line while the header is to be skipped.
		/// </summary>
		private const string FILEISEMPTY_ERROR = "!!!--File is empty.--!!!";
		private const string CANNOTSKIPHEADER_ERROR = "!!!--Cannot skip the header of this file--!!!";

		#region Fields

		private Panel _dataImporterStep1;
		private Panel _dataImporterStep2;
		private Button _dataImporterCancelButton;
		private Button _dataImporterBackButton;
		private Button _dataImporterNextButton;
		private TextBox _dataImporterFilePathTextBox;
		private Label _dataImporterFilePathLabel;
		private Button _dataImporterFilePathBrowseButton;
		private Label _dateImporterDataLineDisplayLebel;
		private TextBox _dataImporterDataLineDisplayTextBox;
		private CheckBox _dataImporterSkip1stLineSelect;
		private Label _dataImporterStep1Description;
		private GroupBox _hzLine1;
		/// <summary>
		/// Fields not yet chosen; the list is sorted and always holds &lt;Skip&gt;.
		/// </summary>
		private ListBox _dataImporterAvailableList;
		/// <summary>
		/// The order of this list is the order of fields in each file line; its item count must
		/// equal the sample line's field count for Next to be enabled on step 2.
		/// </summary>
		private ListBox _dataImporterSelectedList;
		private Button _dataImporterSelectButton;
		private Button _dataImporterRemoveButton;
		private Label _dataImporterStep2Description;
		private Panel _dataImporterStep3;
		private GroupBox _groupBox;
		private Label _dataImporterStep3Description;
		private TextBox _dataImporterDateTextBox;
		private Button _dataImporterMoveDownButton;
		private Button _dataImporterMoveUpButton;
		private GroupBox _dataImporterStep2groupBox;
		private RadioButton _tabButton;
		private RadioButton _semiColonButton;
		private RadioButton _commaButton;
		private RadioButton _spaceButton;
		private RadioButton _otherButton;
		private TextBox _otherSeparatorTextBox;
		private ProgressBar _dataImporterProgressBar;
		private Button _startImportButton;
		private ComboBox _dataImporterDateFormatComboBox;
		/// <summary>
		/// Shows the sample line split and joined by eight spaces, or a warning when the field
		/// count does not match.
		/// </summary>
		private TextBox _splitedSelecedLineTextBox;
		private DataGrid _sampleDataGrid;
		private Label _dataImporterStep3Description2;

		//Step1
		private int _selectedPanel = STARTUP_PANEL_INDEX;
		/// <summary>
		/// Line used as the sample for steps 2 and 3. It is read when a file is picked or the Skip
		/// box changes, not at import time.
		/// </summary>
		private string _selectedLine = String.Empty;
		/// <summary>
		/// Single-character string passed to Split through ToCharArray; it can be empty when Other
		/// has no character, and String.Split with an empty array then splits on white space.
		/// </summary>
		private string _separator = COMMA_SEPARATOR;
		//Step2
		private IList _standardDateFormats = new ArrayList();

		/// <summary>
		/// Fields the Remove button may take out of the selected list; the six non-optional fields
		/// always stay, so the selected list never holds fewer than six items.
		/// </summary>
		private IList _optionalDataFields = new ArrayList();
		private IList _nonoptionalDataFields = new ArrayList();
		/// <summary>
		/// Order matters: _UpdateSeparatorSelect takes the first of these found in the line, so
		/// comma wins over space, space over tab and tab over semicolon.
		/// </summary>
		private IList _detectableSeparators = new ArrayList();
		/// <summary>
		/// Maps step number to panel; its Count of 3 marks the last step.
		/// </summary>
		private IDictionary _indexToPanel = new Hashtable();
		/// <summary>
		/// Created once with the form and reused: each import opens it and closes it again in a
		/// finally.
		/// </summary>
		private IDbConnection conn = BullStore.CreateConnection(false);
		
		/// <summary>
		/// Required field for Designer support
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Public Method(s)...

		/// <summary>
		/// Initialize EOD data importer.
		/// </summary>
		public EODDataImporter() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this.Icon = Preferences.AppIcon;

			// All four need the controls built by InitializeComponent, since they fill lists, set
			// selections and map panels.
			InitializePanelIndex();
			InitializeDataFields();
			InitializeDateFormat();
			InitializeDetectableSeparator();

			// Applied last, once every control exists.
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private Event Handler(s)...

		/// <summary>
		/// Initialize panel index.
		/// </summary>
		private void InitializePanelIndex() {
			// Keys start at 1 to match _selectedPanel; Next and Back look up neighbours by plus or
			// minus one and get null past either end.
			this._indexToPanel[1] = _dataImporterStep1;
			this._indexToPanel[2] = _dataImporterStep2;
			this._indexToPanel[3] = _dataImporterStep3;
		}

		/// <summary>
		/// Initialize data field.
		/// </summary>
		private void InitializeDataFields() {
			this._optionalDataFields.Add("Volume");
			this._optionalDataFields.Add("Open Interest");
			this._nonoptionalDataFields.Add("Symbol");
			this._nonoptionalDataFields.Add("Date");
			this._nonoptionalDataFields.Add("Open");
			this._nonoptionalDataFields.Add("High");
			this._nonoptionalDataFields.Add("Low");
			this._nonoptionalDataFields.Add("Close");

			// Volume is left out here because it starts in the selected list instead, so the
			// available list starts with Open Interest and <Skip>.
			foreach ( string optionalDataField in this._optionalDataFields ) {
				if ( !optionalDataField.Equals("Volume") )
					this._dataImporterAvailableList.Items.Add(optionalDataField);
			}
			this._dataImporterAvailableList.Items.Add(SKIPDATAFIELD_STRING);
			foreach ( string nonoptionalDataField in this._nonoptionalDataFields )
				this._dataImporterSelectedList.Items.Add(nonoptionalDataField);
			// Default order is Symbol, Date, Open, High, Low, Close, Volume: a line such as
			// ABC,d,1,2,0.5,1.5,1000 splits into seven fields and matches it unchanged.
			this._dataImporterSelectedList.Items.Add("Volume");

			// Setting both selections raises their SelectedIndexChanged, which refreshes the step
			// 2 button states.
			this._dataImporterAvailableList.SelectedIndex = 0;
			this._dataImporterSelectedList.SelectedIndex = 0;
		}

		/// <summary>
		/// Initialize available date format.
		/// </summary>
		private void InitializeDateFormat() {
			// Exact patterns for DateTime.ParseExact: an eight-digit value parses with yyyyMMdd
			// but fails with yyMMdd. The combo box keeps its default editable style, so other
			// patterns can be typed too.
			this._standardDateFormats.Add("yyyyMMdd");
			this._standardDateFormats.Add("yyMMdd");
			this._standardDateFormats.Add("yyyy/MM/dd");
			this._standardDateFormats.Add("yy/MM/dd");

			foreach ( string standardDateFormat in this._standardDateFormats ) {
				this._dataImporterDateFormatComboBox.Items.Add(standardDateFormat);
			}
			this._dataImporterDateFormatComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Initialize detectable separator.
		/// </summary>
		private void InitializeDetectableSeparator() {
			_detectableSeparators.Add(COMMA_SEPARATOR);
			_detectableSeparators.Add(SPACE_SEPARATOR);
			_detectableSeparators.Add(TAB_SEPARATOR);
			_detectableSeparators.Add(SEMICOLON_SEPARATOR);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this._dataImporterStep1 = new System.Windows.Forms.Panel();
			this._dataImporterStep1Description = new System.Windows.Forms.Label();
			this._dataImporterSkip1stLineSelect = new System.Windows.Forms.CheckBox();
			this._dataImporterDataLineDisplayTextBox = new System.Windows.Forms.TextBox();
			this._dateImporterDataLineDisplayLebel = new System.Windows.Forms.Label();
			this._dataImporterFilePathBrowseButton = new System.Windows.Forms.Button();
			this._dataImporterFilePathLabel = new System.Windows.Forms.Label();
			this._dataImporterFilePathTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep2 = new System.Windows.Forms.Panel();
			this._splitedSelecedLineTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep2groupBox = new System.Windows.Forms.GroupBox();
			this._otherSeparatorTextBox = new System.Windows.Forms.TextBox();
			this._otherButton = new System.Windows.Forms.RadioButton();
			this._spaceButton = new System.Windows.Forms.RadioButton();
			this._commaButton = new System.Windows.Forms.RadioButton();
			this._semiColonButton = new System.Windows.Forms.RadioButton();
			this._tabButton = new System.Windows.Forms.RadioButton();
			this._dataImporterMoveDownButton = new System.Windows.Forms.Button();
			this._dataImporterMoveUpButton = new System.Windows.Forms.Button();
			this._dataImporterStep2Description = new System.Windows.Forms.Label();
			this._dataImporterRemoveButton = new System.Windows.Forms.Button();
			this._dataImporterSelectButton = new System.Windows.Forms.Button();
			this._dataImporterSelectedList = new System.Windows.Forms.ListBox();
			this._dataImporterAvailableList = new System.Windows.Forms.ListBox();
			this._dataImporterCancelButton = new System.Windows.Forms.Button();
			this._dataImporterBackButton = new System.Windows.Forms.Button();
			this._dataImporterNextButton = new System.Windows.Forms.Button();
			this._hzLine1 = new System.Windows.Forms.GroupBox();
			this._dataImporterStep3 = new System.Windows.Forms.Panel();
			this._dataImporterStep3Description2 = new System.Windows.Forms.Label();
			this._sampleDataGrid = new System.Windows.Forms.DataGrid();
			this._dataImporterProgressBar = new System.Windows.Forms.ProgressBar();
			this._startImportButton = new System.Windows.Forms.Button();
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._dataImporterDateFormatComboBox = new System.Windows.Forms.ComboBox();
			this._dataImporterDateTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep3Description = new System.Windows.Forms.Label();
			this._dataImporterStep1.SuspendLayout();
			this._dataImporterStep2.SuspendLayout();
			this._dataImporterStep2groupBox.SuspendLayout();
			this._dataImporterStep3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._sampleDataGrid)).BeginInit();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _dataImporterStep1
			// 
			this._dataImporterStep1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                              this._dataImporterStep1Description,
                                                                                              this._dataImporterSkip1stLineSelect,
                                                                                              this._dataImporterDataLineDisplayTextBox,
                                                                                              this._dateImporterDataLineDisplayLebel,
                                                                                              this._dataImporterFilePathBrowseButton,
                                                                                              this._dataImporterFilePathLabel,
                                                                                              this._dataImporterFilePathTextBox});
			this._dataImporterStep1.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep1.Name = "_dataImporterStep1";
			this._dataImporterStep1.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep1.TabIndex = 0;
			this._dataImporterStep1.Visible = false;
			// 
			// _dataImporterStep1Description
			// 
			this._dataImporterStep1Description.Location = new System.Drawing.Point(16, 128);
			this._dataImporterStep1Description.Name = "_dataImporterStep1Description";
			this._dataImporterStep1Description.Size = new System.Drawing.Size(504, 80);
			this._dataImporterStep1Description.TabIndex = 6;
			this._dataImporterStep1Description.Text = "The Data Line display should show the first line of the data to be imported. Some " +
				"Data Providers place File Headers on the first line in the Data File. This \'Heade" +
				"r\' line of data MUST be removed for the Data Importation to be successful. Selec" +
				"t the \'Skip 1st Line\' box to remove this \'Header\' line.";
			// 
			// _dataImporterSkip1stLineSelect
			// 
			this._dataImporterSkip1stLineSelect.Enabled = false;
			this._dataImporterSkip1stLineSelect.Location = new System.Drawing.Point(424, 80);
			this._dataImporterSkip1stLineSelect.Name = "_dataImporterSkip1stLineSelect";
			this._dataImporterSkip1stLineSelect.Size = new System.Drawing.Size(88, 24);
			this._dataImporterSkip1stLineSelect.TabIndex = 5;
			this._dataImporterSkip1stLineSelect.Text = "Skip 1st Line";
			this._dataImporterSkip1stLineSelect.CheckedChanged += new System.EventHandler(this._dataImporterSkip1stLineSelect_CheckedChanged);
			// 
			// _dataImporterDataLineDisplayTextBox
			// 
			this._dataImporterDataLineDisplayTextBox.Enabled = false;
			this._dataImporterDataLineDisplayTextBox.Location = new System.Drawing.Point(16, 80);
			this._dataImporterDataLineDisplayTextBox.Name = "_dataImporterDataLineDisplayTextBox";
			this._dataImporterDataLineDisplayTextBox.ReadOnly = true;
			this._dataImporterDataLineDisplayTextBox.Size = new System.Drawing.Size(400, 20);
			this._dataImporterDataLineDisplayTextBox.TabIndex = 4;
			this._dataImporterDataLineDisplayTextBox.Text = "";
			// 
			// _dateImporterDataLineDisplayLebel
			// 
			this._dateImporterDataLineDisplayLebel.Location = new System.Drawing.Point(16, 64);
			this._dateImporterDataLineDisplayLebel.Name = "_dateImporterDataLineDisplayLebel";
			this._dateImporterDataLineDisplayLebel.Size = new System.Drawing.Size(240, 16);
			this._dateImporterDataLineDisplayLebel.TabIndex = 3;
			this._dateImporterDataLineDisplayLebel.Text = "Data Line Display";
			// 
			// _dataImporterFilePathBrowseButton
			// 
			this._dataImporterFilePathBrowseButton.Location = new System.Drawing.Point(488, 32);
			this._dataImporterFilePathBrowseButton.Name = "_dataImporterFilePathBrowseButton";
			this._dataImporterFilePathBrowseButton.Size = new System.Drawing.Size(24, 24);
			this._dataImporterFilePathBrowseButton.TabIndex = 2;
			this._dataImporterFilePathBrowseButton.Text = "...";
			this._dataImporterFilePathBrowseButton.Click += new System.EventHandler(this._dataImporterFilePathBrowseButton_Click);
			// 
			// _dataImporterFilePathLabel
			// 
			this._dataImporterFilePathLabel.Location = new System.Drawing.Point(16, 16);
			this._dataImporterFilePathLabel.Name = "_dataImporterFilePathLabel";
			this._dataImporterFilePathLabel.Size = new System.Drawing.Size(240, 16);
			this._dataImporterFilePathLabel.TabIndex = 1;
			this._dataImporterFilePathLabel.Text = "Select the file that you wish to import...";
			// 
			// _dataImporterFilePathTextBox
			// 
			this._dataImporterFilePathTextBox.Enabled = false;
			this._dataImporterFilePathTextBox.Location = new System.Drawing.Point(16, 32);
			this._dataImporterFilePathTextBox.Name = "_dataImporterFilePathTextBox";
			this._dataImporterFilePathTextBox.ReadOnly = true;
			this._dataImporterFilePathTextBox.Size = new System.Drawing.Size(464, 20);
			this._dataImporterFilePathTextBox.TabIndex = 0;
			this._dataImporterFilePathTextBox.Text = "";
			this._dataImporterFilePathTextBox.TextChanged += new System.EventHandler(this._dataImporterFilePathTextBox_TextChanged);
			// 
			// _dataImporterStep2
			// 
			this._dataImporterStep2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                              this._splitedSelecedLineTextBox,
                                                                                              this._dataImporterStep2groupBox,
                                                                                              this._dataImporterMoveDownButton,
                                                                                              this._dataImporterMoveUpButton,
                                                                                              this._dataImporterStep2Description,
                                                                                              this._dataImporterRemoveButton,
                                                                                              this._dataImporterSelectButton,
                                                                                              this._dataImporterSelectedList,
                                                                                              this._dataImporterAvailableList});
			this._dataImporterStep2.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep2.Name = "_dataImporterStep2";
			this._dataImporterStep2.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep2.TabIndex = 1;
			this._dataImporterStep2.Visible = false;
			// 
            // _splitedSelecedLineTextBox
            // 
            this._splitedSelecedLineTextBox.Location = new System.Drawing.Point(16, 72);
            this._splitedSelecedLineTextBox.Name = "_splitedSelecedLineTextBox";
            this._splitedSelecedLineTextBox.ReadOnly = true;
            this._splitedSelecedLineTextBox.Size = new System.Drawing.Size(496, 20);
            this._splitedSelecedLineTextBox.TabIndex = 8;
            this._splitedSelecedLineTextBox.Text = "";
            this._splitedSelecedLineTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
			// _dataImporterStep2groupBox
			// 
            this._dataImporterStep2groupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                              this._otherSeparatorTextBox,
                                                                                              this._otherButton,
                                                                                              this._spaceButton,
                                                                                              this._commaButton,
                                                                                              this._semiColonButton,
                                                                                              this._tabButton});
			this._dataImporterStep2groupBox.Location = new System.Drawing.Point(16, 8);
			this._dataImporterStep2groupBox.Name = "_dataImporterStep2groupBox";
			this._dataImporterStep2groupBox.Size = new System.Drawing.Size(496, 56);
			this._dataImporterStep2groupBox.TabIndex = 7;
			this._dataImporterStep2groupBox.TabStop = false;
			this._dataImporterStep2groupBox.Text = "Choose the delimiter that separates your fields :";
			// 
			// _otherSeparatorTextBox
			// 
            this._otherSeparatorTextBox.Enabled = false;
            this._otherSeparatorTextBox.Location = new System.Drawing.Point(416, 24);
			this._otherSeparatorTextBox.MaxLength = 1;
			this._otherSeparatorTextBox.Name = "_otherSeparatorTextBox";
			this._otherSeparatorTextBox.Size = new System.Drawing.Size(24, 20);
			this._otherSeparatorTextBox.TabIndex = 5;
			this._otherSeparatorTextBox.Text = "";
			this._otherSeparatorTextBox.TextChanged += new System.EventHandler(this._otherSeparatorTextBox_TextChanged);
			// 
			// _otherButton
			// 
			this._otherButton.Location = new System.Drawing.Point(360, 24);
			this._otherButton.Name = "_otherButton";
			this._otherButton.Size = new System.Drawing.Size(64, 24);
			this._otherButton.TabIndex = 4;
			this._otherButton.Text = "Other :";
			this._otherButton.CheckedChanged += new System.EventHandler(this._otherButton_CheckedChanged);
			// 
			// _spaceButton
			// 
			this._spaceButton.Location = new System.Drawing.Point(280, 24);
			this._spaceButton.Name = "_spaceButton";
			this._spaceButton.Size = new System.Drawing.Size(56, 24);
			this._spaceButton.TabIndex = 3;
			this._spaceButton.Text = "Space";
			this._spaceButton.CheckedChanged += new System.EventHandler(this._spaceButton_CheckedChanged);
			// 
			// _commaButton
			// 
			this._commaButton.Location = new System.Drawing.Point(200, 24);
			this._commaButton.Name = "_commaButton";
			this._commaButton.Size = new System.Drawing.Size(64, 24);
			this._commaButton.TabIndex = 1;
			this._commaButton.Text = "Comma";
			this._commaButton.CheckedChanged += new System.EventHandler(this._commaButton_CheckedChanged);
			// 
			// _semiColonButton
			// 
			this._semiColonButton.Location = new System.Drawing.Point(104, 24);
			this._semiColonButton.Name = "_semiColonButton";
			this._semiColonButton.Size = new System.Drawing.Size(80, 24);
			this._semiColonButton.TabIndex = 1;
			this._semiColonButton.Text = "Semicolon";
			this._semiColonButton.CheckedChanged += new System.EventHandler(this._semiColonButton_CheckedChanged);
			// 
			// _tabButton
			// 
			this._tabButton.Location = new System.Drawing.Point(32, 24);
			this._tabButton.Name = "_tabButton";
			this._tabButton.Size = new System.Drawing.Size(48, 24);
			this._tabButton.TabIndex = 0;
			this._tabButton.Text = "Tab";
			this._tabButton.CheckedChanged += new System.EventHandler(this._tabButton_CheckedChanged);
			// 
			// _dataImporterMoveDownButton
			// 
			this._dataImporterMoveDownButton.Location = new System.Drawing.Point(392, 232);
			this._dataImporterMoveDownButton.Name = "_dataImporterMoveDownButton";
			this._dataImporterMoveDownButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterMoveDownButton.TabIndex = 6;
			this._dataImporterMoveDownButton.Text = "Move Down";
			this._dataImporterMoveDownButton.Click += new System.EventHandler(this._dataImporterMoveDownButton_Click);
			// 
			// _dataImporterMoveUpButton
			// 
			this._dataImporterMoveUpButton.Location = new System.Drawing.Point(392, 200);
			this._dataImporterMoveUpButton.Name = "_dataImporterMoveUpButton";
			this._dataImporterMoveUpButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterMoveUpButton.TabIndex = 5;
			this._dataImporterMoveUpButton.Text = "Move Up";
			this._dataImporterMoveUpButton.Click += new System.EventHandler(this._dataImporterMoveUpButton_Click);
			// 
			// _dataImporterStep2Description
			// 
			this._dataImporterStep2Description.Location = new System.Drawing.Point(16, 128);
			this._dataImporterStep2Description.Name = "_dataImporterStep2Description";
			this._dataImporterStep2Description.Size = new System.Drawing.Size(520, 40);
			this._dataImporterStep2Description.TabIndex = 4;
			this._dataImporterStep2Description.Text = "Use the Following Data Picker to outline the Line of Data to import. Minimum Data" +
				" Requirements are :  Date, Open, High, Low and Close. Optional Data Fields are V" +
				"olume and Open interest.";
			// 
			// _dataImporterRemoveButton
			// 
			this._dataImporterRemoveButton.Location = new System.Drawing.Point(152, 232);
			this._dataImporterRemoveButton.Name = "_dataImporterRemoveButton";
			this._dataImporterRemoveButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterRemoveButton.TabIndex = 3;
			this._dataImporterRemoveButton.Text = "<< Remove";
			this._dataImporterRemoveButton.Click += new System.EventHandler(this._dataImporterRemoveButton_Click);
			// 
			// _dataImporterSelectButton
			// 
			this._dataImporterSelectButton.Location = new System.Drawing.Point(152, 200);
			this._dataImporterSelectButton.Name = "_dataImporterSelectButton";
			this._dataImporterSelectButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterSelectButton.TabIndex = 2;
			this._dataImporterSelectButton.Text = "Select >>";
			this._dataImporterSelectButton.Click += new System.EventHandler(this._dataImporterSelectButton_Click);
			// 
			// _dataImporterSelectedList
			// 
			this._dataImporterSelectedList.Location = new System.Drawing.Point(256, 168);
			this._dataImporterSelectedList.Name = "_dataImporterSelectedList";
			this._dataImporterSelectedList.Size = new System.Drawing.Size(128, 121);
			this._dataImporterSelectedList.TabIndex = 1;
			this._dataImporterSelectedList.SelectedIndexChanged += new System.EventHandler(this._dataImporterSelectedList_SelectedIndexChanged);
			// 
			// _dataImporterAvailableList
			// 
			this._dataImporterAvailableList.Location = new System.Drawing.Point(24, 168);
			this._dataImporterAvailableList.MultiColumn = true;
			this._dataImporterAvailableList.Name = "_dataImporterAvailableList";
			this._dataImporterAvailableList.Size = new System.Drawing.Size(120, 121);
			this._dataImporterAvailableList.Sorted = true;
			this._dataImporterAvailableList.TabIndex = 0;
			this._dataImporterAvailableList.SelectedIndexChanged += new System.EventHandler(this._dataImporterAvailableList_SelectedIndexChanged);
			// 
			// _dataImporterCancelButton
			// 
			this._dataImporterCancelButton.Location = new System.Drawing.Point(232, 336);
			this._dataImporterCancelButton.Name = "_dataImporterCancelButton";
			this._dataImporterCancelButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterCancelButton.TabIndex = 3;
			this._dataImporterCancelButton.Text = "Cancel";
			this._dataImporterCancelButton.Click += new System.EventHandler(this._dataImporterCancelButton_Click);
			// 
			// _dataImporterBackButton
			// 
			this._dataImporterBackButton.Location = new System.Drawing.Point(336, 336);
			this._dataImporterBackButton.Name = "_dataImporterBackButton";
			this._dataImporterBackButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterBackButton.TabIndex = 4;
			this._dataImporterBackButton.Text = "<< Back";
			this._dataImporterBackButton.Click += new System.EventHandler(this._dataImporterBackButton_Click);
			// 
			// _dataImporterNextButton
			// 
			this._dataImporterNextButton.Location = new System.Drawing.Point(440, 336);
			this._dataImporterNextButton.Name = "_dataImporterNextButton";
			this._dataImporterNextButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterNextButton.TabIndex = 5;
			this._dataImporterNextButton.Text = "Next >>";
			this._dataImporterNextButton.Click += new System.EventHandler(this._dataImporterNextButton_Click);
			// 
			// _hzLine1
			// 
            this._hzLine1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._hzLine1.Location = new System.Drawing.Point(-8, 320);
			this._hzLine1.Name = "_hzLine1";
			this._hzLine1.Size = new System.Drawing.Size(552, 2);
			this._hzLine1.TabIndex = 6;
			this._hzLine1.TabStop = false;
			// 
			// _dataImporterStep3
			// 
			this._dataImporterStep3.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                              this._dataImporterStep3Description2,
                                                                                              this._sampleDataGrid,
                                                                                              this._dataImporterProgressBar,
                                                                                              this._startImportButton,
                                                                                              this._groupBox});
			this._dataImporterStep3.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep3.Name = "_dataImporterStep3";
			this._dataImporterStep3.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep3.TabIndex = 7;
			this._dataImporterStep3.Visible = false;
			// 
			// _dataImporterStep3Description2
			// 
			this._dataImporterStep3Description2.Location = new System.Drawing.Point(8, 232);
			this._dataImporterStep3Description2.Name = "_dataImporterStep3Description2";
			this._dataImporterStep3Description2.Size = new System.Drawing.Size(512, 32);
			this._dataImporterStep3Description2.TabIndex = 5;
			this._dataImporterStep3Description2.Text = "If the Data appearing in the above grid appears to be correct then start import t" +
				"he data. \"Start Import\" button will not be enabled if the date format that you  " +
				"have selected is incorrect.";
			// 
			// _sampleDataGrid
			// 
			this._sampleDataGrid.DataMember = "";
			this._sampleDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._sampleDataGrid.Location = new System.Drawing.Point(8, 88);
			this._sampleDataGrid.Name = "_sampleDataGrid";
			this._sampleDataGrid.Size = new System.Drawing.Size(512, 136);
			this._sampleDataGrid.TabIndex = 4;
			// 
			// _dataImporterProgressBar
			// 
			this._dataImporterProgressBar.Location = new System.Drawing.Point(112, 272);
			this._dataImporterProgressBar.Name = "_dataImporterProgressBar";
			this._dataImporterProgressBar.Size = new System.Drawing.Size(400, 24);
			this._dataImporterProgressBar.TabIndex = 3;
			// 
			// _startImportButton
			// 
			this._startImportButton.Location = new System.Drawing.Point(8, 272);
			this._startImportButton.Name = "_startImportButton";
			this._startImportButton.Size = new System.Drawing.Size(96, 24);
			this._startImportButton.TabIndex = 2;
			this._startImportButton.Text = "Start Import";
			this._startImportButton.Click += new System.EventHandler(this._startImportButton_Click);
			// 
			// _groupBox
			// 
			this._groupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this._dataImporterDateFormatComboBox,
                                                                                     this._dataImporterDateTextBox,
                                                                                     this._dataImporterStep3Description});
			this._groupBox.Location = new System.Drawing.Point(8, 8);
			this._groupBox.Name = "_groupBox";
			this._groupBox.Size = new System.Drawing.Size(512, 72);
			this._groupBox.TabIndex = 0;
			this._groupBox.TabStop = false;
			// 
			// _dataImporterDateFormatComboBox
			// 
			this._dataImporterDateFormatComboBox.Location = new System.Drawing.Point(392, 40);
			this._dataImporterDateFormatComboBox.Name = "_dataImporterDateFormatComboBox";
			this._dataImporterDateFormatComboBox.Size = new System.Drawing.Size(112, 21);
			this._dataImporterDateFormatComboBox.TabIndex = 2;
			this._dataImporterDateFormatComboBox.TextChanged += new System.EventHandler(this._dataImporterDateFormatComboBox_TextChanged);
			// 
			// _dataImporterDateTextBox
			// 
			this._dataImporterDateTextBox.Location = new System.Drawing.Point(392, 16);
			this._dataImporterDateTextBox.Name = "_dataImporterDateTextBox";
			this._dataImporterDateTextBox.ReadOnly = true;
			this._dataImporterDateTextBox.Size = new System.Drawing.Size(112, 20);
			this._dataImporterDateTextBox.TabIndex = 1;
			this._dataImporterDateTextBox.Text = "";
			// 
			// _dataImporterStep3Description
			// 
			this._dataImporterStep3Description.Location = new System.Drawing.Point(8, 16);
			this._dataImporterStep3Description.Name = "_dataImporterStep3Description";
			this._dataImporterStep3Description.Size = new System.Drawing.Size(376, 40);
			this._dataImporterStep3Description.TabIndex = 0;
			this._dataImporterStep3Description.Text = "Please select the Date format that corresponds to the Data which you are importin" +
				"g. The application will convert this Date Format to match the default format for" +
				" your system.";
			// 
			// EODDataImporter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(546, 367);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this._hzLine1,
                                                                          this._dataImporterNextButton,
                                                                          this._dataImporterBackButton,
                                                                          this._dataImporterCancelButton,
                                                                          this._dataImporterStep3,
                                                                          this._dataImporterStep2,
                                                                          this._dataImporterStep1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "EODDataImporter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BelbeNix EOD Importer";
			this.Load += new System.EventHandler(this.EODDataImporter_Load);
			this._dataImporterStep1.ResumeLayout(false);
			this._dataImporterStep2.ResumeLayout(false);
			this._dataImporterStep2groupBox.ResumeLayout(false);
			this._dataImporterStep3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._sampleDataGrid)).EndInit();
			this._groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Step 1...
		/// <summary>
		/// Display the panel according to the selected panel's index.
		/// </summary>
		private void EODDataImporter_Load(object sender, EventArgs e) {
			// Only the panel for _selectedPanel is shown; the designer code hides all three, so
			// the others stay hidden.
			Panel displayPanel = (Panel)this._indexToPanel[this._selectedPanel];
			if ( displayPanel != null )
				displayPanel.Visible = true;
			this._DisplayButtonState();
		}

		/// <summary>
		/// Set button's availability according to the different panel which is selected.
		/// </summary>
		private void _DisplayButtonState() {
			// Next starts enabled only when a path is set; the checks below can turn it off again.
			this._dataImporterNextButton.Enabled = !this._dataImporterFilePathTextBox.Text.Trim().Equals(String.Empty);
			this._dataImporterBackButton.Enabled = true;
			// Count is 3, so this is the last step and there is nothing after it.
			if ( this._selectedPanel.Equals(this._indexToPanel.Count) ) {
				this._dataImporterNextButton.Enabled = false;
			}
			if ( this._selectedPanel.Equals(1) ) {
				this._dataImporterBackButton.Enabled = false;
			}
			// On step 2, Next also needs the line's fields to match the selected fields.
			if ( this._selectedPanel.Equals(2) ) {
				this._UpdateSelectedDataLineTextBox();
			}
		}
		#endregion

		#region Step2...
		/// <summary>
		/// To get separator.
		/// </summary>
		private void _UpdateSeparatorSelect() {
			// Cleared first so that, when no known separator occurs in the line, the default
			// branch picks Other.
			this._separator = String.Empty;
			string selectedLine = this._selectedLine.Trim();
			// Step through all supported detectable separators...
			int position;

			// Example: for ABC;d;1 the comma, space and tab are absent, so the semicolon is found
			// and its radio button is checked.
			foreach ( string sep in this._detectableSeparators ) {
				position = selectedLine.IndexOf(sep);
				// Test to see if separator was detected...
				if ( position >= 0 ) {
					this._separator = sep;
					// Break out of this loop
					break;
				}
			}
			// Checking a radio button raises its CheckedChanged handler, which stores the
			// separator again and refreshes the split preview; if that button was already checked
			// no event is raised and the value set above stands.
			switch ( this._separator ) {
				case SEMICOLON_SEPARATOR:
					this._semiColonButton.Checked = true;
					break;
				case COMMA_SEPARATOR:
					this._commaButton.Checked = true;
					break;
				case TAB_SEPARATOR:
					this._tabButton.Checked = true;
					break;
				case SPACE_SEPARATOR:
					this._spaceButton.Checked = true;
					break;
				// Not (Tab | Semicolon | Comma | Space) = other separator
				default:
					// Other takes its separator from the one-character text box, which may still
					// be empty.
					this._otherButton.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Update the text box for displaying date.
		/// </summary>
		private void _UpdateDateTextBox() {
			// The position of Date in the selected list picks the field from the sample line; when
			// it is -1 or past the field count the indexer throws and the text box keeps its old
			// value.
			int position = this._dataImporterSelectedList.Items.IndexOf("Date");
			try {
				string[] str = this._selectedLine.Trim().Split(this._separator.ToCharArray());
				this._dataImporterDateTextBox.Text = str[position];
			} catch {}
		}

		/// <summary>
		/// Update step2 button state.
		/// </summary>
		private void _UpdateStep2ButtonState() {
			try {
				// Runs before any line that can throw, so Select is updated even when the selected
				// list has no selection and the indexer below throws.
				this._dataImporterSelectButton.Enabled = this._dataImporterAvailableList.SelectedIndex >= 0;
				// Only optional fields and skip items can be removed...
				string selectedItem = (string)this._dataImporterSelectedList.Items[this._dataImporterSelectedList.SelectedIndex];
				// Remove is allowed only for Volume, Open Interest and <Skip>; the six required
				// fields cannot be taken out.
				this._dataImporterRemoveButton.Enabled = (this._dataImporterSelectedList.SelectedIndex >= 0) && ((this._optionalDataFields.IndexOf(selectedItem) >= 0) || selectedItem.Equals(SKIPDATAFIELD_STRING));
				// Move Up needs an item above, so index 0 disables it; Move Down likewise needs an
				// item below.
				this._dataImporterMoveUpButton.Enabled = this._dataImporterSelectedList.SelectedIndex > 0;
				// Disable move down if item is the last item...
				this._dataImporterMoveDownButton.Enabled = (this._dataImporterSelectedList.SelectedIndex >= 0) && !(this._dataImporterSelectedList.SelectedIndex == (this._dataImporterSelectedList.Items.Count - 1));
			} catch {}
		}

		/// <summary>
		/// Retrieve and update the text box for display spilited selected data line.
		/// </summary>
		private void _UpdateSelectedDataLineTextBox() {
			// Example: a seven-field line against the default seven items enables Next, while an
			// extra trailing column gives eight fields and disables it. Every caller runs this
			// last, so its result overrides whatever the caller set on Next.
			string[] data = this._selectedLine.Trim().Split(this._separator.ToCharArray());
			// Test to see if line of data has a different number of fields than selected fields...
			if ( data.Length != this._dataImporterSelectedList.Items.Count ) {
				this._splitedSelecedLineTextBox.Text = "Please check separator or selected data fields whether it is correct.";
				this._dataImporterNextButton.Enabled = false;
			// Show selected date line, each fields will display separated by 8 spaces.
			} else {
				this._splitedSelecedLineTextBox.Text = String.Join("        ", data);
				this._dataImporterNextButton.Enabled = true;
			}
		}
		#endregion

		#region Step 3...
		/// <summary>
		/// Validate date format.
		/// </summary>
		private void _ValidateDateFormat(bool forcePrompt) {
			try {
				// Only the one date value taken from the sample line is tested; the other lines
				// are checked during import.
				string dateString = this._dataImporterDateTextBox.Text.Trim();
				string dateFormat = this._dataImporterDateFormatComboBox.Text.Trim();
				// A null provider means the current culture is used; the parsed value is discarded
				// and only success matters.
				DateTime.ParseExact(dateString, dateFormat, null);
				this._startImportButton.Enabled = true;
			} catch {
				this._startImportButton.Enabled = false;
				// The prompt appears only on entering step 3; edits in the format combo validate
				// silently.
				if ( forcePrompt ) {
					MessageBox.Show("Date format is invalid. Please select a correct format.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this._dataImporterDateFormatComboBox.DroppedDown = true;
				}
			}
		}

		/// <summary>
		/// Populate Step 3 data grid with imported data sample.
		/// </summary>
		private void _PopulateSampleData() {
			// Paired with EndInit at the end, which is still reached after a read error because
			// that error is caught below.
			this._sampleDataGrid.BeginInit();
			// Prepare dataset to contain sample data...
			DataSet ds = new DataSet();
			// A new DataSet is built on each entry into step 3, so changes made after going Back
			// show the next time.
			ds.Tables.Add("Sample");
			// <Skip> may be selected more than once: a name already taken gives a default one.
			foreach ( string selectedItem in this._dataImporterSelectedList.Items )
				ds.Tables["Sample"].Columns.Add(ds.Tables["Sample"].Columns.Contains(selectedItem) ? null : selectedItem);

			string filePath = this._dataImporterFilePathTextBox.Text.Trim();
			bool skip1stLine = this._dataImporterSkip1stLineSelect.Checked;
			// Access file...
			StreamReader sr = null;
			try {
				FileInfo fileInfo = new FileInfo(filePath);
				sr = fileInfo.OpenText();
				string line = sr.ReadLine();
				// Retrieve sample data...
				if ( line == null ) {
					// This exception and the one below end reading early, and so does a line with
					// more fields than columns. The grid then shows only the rows already added,
					// and the error is shown.
					throw new Exception(FILEISEMPTY_ERROR);
				} else {
					// Skipping reads a second line, dropping the first just as the import does.
					if ( skip1stLine ) {
						line = sr.ReadLine();
						if ( line == null ) {
							throw new Exception(CANNOTSKIPHEADER_ERROR);
						}
					}
					// Every line of the file is loaded, so the grid shows the whole file, not a
					// few rows.
					while ( line != null ) {
						// Rows.Add takes the fields in selected-list order; a line with fewer
						// fields than columns leaves the rest empty.
						string[] fields = line.Trim().Split(this._separator.ToCharArray());
						// Insert a row with content string array...
						ds.Tables["Sample"].Rows.Add(fields);
						line = sr.ReadLine();
					}
				}
			} catch ( Exception ex ) {
				// Rows added before the error stay in the table, and the grid is still bound
				// below.
				MessageBox.Show("Error:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} finally {
				// Test if StreamReader exists, if so close it...
				if ( sr != null ) sr.Close();
			}
			// Add sample data grid...
			this._sampleDataGrid.DataSource = ds;
			this._sampleDataGrid.DataMember = "Sample";
			this._sampleDataGrid.CaptionVisible = false;
			this._sampleDataGrid.RowHeadersVisible = false;
			this._sampleDataGrid.ReadOnly = true;
			this._sampleDataGrid.AllowSorting = false;
			this._sampleDataGrid.EndInit();
		}
			
		/// <summary>
		/// Import process.
		/// </summary>
		private void _startImportButton_Click(object sender, System.EventArgs e) {
			// A background thread keeps the window responsive and does not keep the process alive
			// on exit.
			Thread importerThread = new Thread(new ThreadStart(this._ImporterThread));
			importerThread.IsBackground = true;
			// Disabled before the thread starts so a second click or a format change cannot happen
			// mid-import; the worker's finally turns both back on.
			this._startImportButton.Enabled = false;
			this._dataImporterDateFormatComboBox.Enabled = false;
			importerThread.Start();
		}

		/// <summary>
		/// Read the selected file and insert its lines into the daily history table.
		/// </summary>
		private void _ImporterThread() {
			// Set only after Commit; it drives the success message and the closing of the form.
			bool completed = false;
			string filePath = null;
			bool skip1stLine = false;
			string dateFormat = null;
			IList selectedFields = null;
			// This runs on a worker thread: the controls are read and updated on the UI thread,
			// through Invoke.
			this.Invoke(new MethodInvoker(delegate {
				// Values are copied from the controls once, so the import uses a fixed snapshot;
				// _separator is a plain field and is read directly below.
				filePath = this._dataImporterFilePathTextBox.Text.Trim();
				skip1stLine = this._dataImporterSkip1stLineSelect.Checked;
				dateFormat = this._dataImporterDateFormatComboBox.Text.Trim();
				// A copy of the items, so IndexOf can be called from this thread.
				selectedFields = new ArrayList(this._dataImporterSelectedList.Items);
			}));
			// Access file...
			StreamReader sr = null;
			try {
				// All lines are read first so their count can set the progress bar maximum; the
				// file stays open until the outer finally.
				IList dataLine = new ArrayList();
				FileInfo fileInfo = new FileInfo(filePath);
				sr = fileInfo.OpenText();
				string line = sr.ReadLine();
				// Read all lines into memory...
				if ( line == null ) {
					throw new Exception(FILEISEMPTY_ERROR);
				} else {
					if ( skip1stLine ) {
						line = sr.ReadLine();
						if ( line == null ) {
							throw new Exception(CANNOTSKIPHEADER_ERROR);
						}
					}
					while ( line != null ) {
						dataLine.Add(line);
						line = sr.ReadLine();
					}
				}

				// ProgressBar...
				this.Invoke(new MethodInvoker(delegate {
					// Maximum equals the line count and each processed line steps by one.
					this._dataImporterProgressBar.Maximum = dataLine.Count;
					this._dataImporterProgressBar.Minimum = 0;
					this._dataImporterProgressBar.Step = 1;
				}));

				IDbTransaction trans = null;
				SqlCommandBuffer buffer = null;
				try {
					// Opening inside this try sends a failed open to the message below; trans and
					// buffer are still null then and are skipped.
					this.conn.Open();

					trans = this.conn.BeginTransaction();
					buffer = new SqlCommandBuffer(this.conn);

					// Configure SQL statement...
					IDbCommand cmd = this.conn.CreateCommand();

					// Deleting the row with the same symbol and date before inserting makes a
					// re-imported line replace the stored row instead of adding a second one.
					string statement =
						"DELETE FROM Hist_Daily WHERE [Date]=@date AND [Symbol]=@symbol; " +
						"INSERT INTO Hist_Daily ([Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) " +
						"VALUES (@symbol,@date,@open,@high,@low,@close,@volume,@value,@trades); ";
					
					// One command is built and reused; only its parameter values change per line.
					cmd.CommandText = statement;
					cmd.Transaction = trans;

					// Parameters are created once with a name and type and no value; each line
					// fills them in the loop.
					AddParam(cmd, "@symbol",	DbType.String);
					AddParam(cmd, "@date",		DbType.DateTime);
					AddParam(cmd, "@open",		DbType.Decimal);
					AddParam(cmd, "@high",		DbType.Decimal);
					AddParam(cmd, "@low",		DbType.Decimal);
					AddParam(cmd, "@close",		DbType.Decimal);
					AddParam(cmd, "@volume",	DbType.Decimal);
					AddParam(cmd, "@value",		DbType.Decimal);
					AddParam(cmd, "@trades",	DbType.Decimal);

					// Insert record into database...
					foreach ( string data in dataLine ) {
						// Each field is found by the position of its name in the selected list;
						// Open Interest and <Skip> columns feed no parameter and so are ignored.
						string[] lineOfData = data.Trim().Split(this._separator.ToCharArray());
						// A missing field gives index -1 and the array indexer throws; each catch
						// turns any failure into a message naming the field, and the rethrow ends
						// the loop.
						try {
							( cmd.Parameters["@symbol"] as IDbDataParameter ).Value = lineOfData[selectedFields.IndexOf("Symbol")];
						} catch {
							throw new Exception("Invalid Symbol!");
						}

						// The pattern tested in step 3 applies to every line, so one line in
						// another pattern stops the whole import.
						try {
							( cmd.Parameters["@date"] as IDbDataParameter ).Value = DateTime.ParseExact(lineOfData[selectedFields.IndexOf("Date")], dateFormat, null);
						} catch {
							throw new Exception("Invalid Date!");
						}

						// Decimal.Parse uses the current culture, so the decimal mark in the file
						// must match the system's.
						try {
							( cmd.Parameters["@open"] as IDbDataParameter ).Value = Decimal.Parse(lineOfData[selectedFields.IndexOf("Open")]);
						} catch {
							throw new Exception("Invalid Open Price!");
						}

						try {
							( cmd.Parameters["@high"] as IDbDataParameter ).Value = Decimal.Parse(lineOfData[selectedFields.IndexOf("High")]);
						} catch {
							throw new Exception("Invalid High Price!");
						}

						try {
							( cmd.Parameters["@low"] as IDbDataParameter ).Value = Decimal.Parse(lineOfData[selectedFields.IndexOf("Low")]);
						} catch {
							throw new Exception("Invalid Low Price!");
						}

						try {
							( cmd.Parameters["@close"] as IDbDataParameter ).Value = Decimal.Parse(lineOfData[selectedFields.IndexOf("Close")]);
						} catch {
							throw new Exception("Invalid Close Price!");
						}

						// Volume is optional: when it was removed from the selected list, 0 is stored,
						// as for Value and Trades below.
						try {
							( cmd.Parameters["@volume"] as IDbDataParameter ).Value = ( selectedFields.IndexOf("Volume") < 0 ) ? 0 : Decimal.Parse(lineOfData[selectedFields.IndexOf("Volume")]);
						} catch {
							throw new Exception("Invalid Volume!");
						}
						
						// Value and Trade is not set in .csv file
						(cmd.Parameters["@value"] as IDbDataParameter).Value = 0;
						(cmd.Parameters["@trades"] as IDbDataParameter).Value = 0;

						// Given the same command object each time, with this line's values set
						// just above.
						buffer.Execute(cmd);

						// BeginInvoke does not wait for the UI thread, so stepping the bar does
						// not hold up the loop.
						this.BeginInvoke(new MethodInvoker(this._dataImporterProgressBar.PerformStep));
					}
					// Execute to insert data...
					buffer.Flush();
					// Flush runs before Commit and inside the try, so a failure while flushing
					// leads to Clear and Rollback instead of a commit.
					trans.Commit();
					completed = true;
                } catch ( Exception ex ) {
					// Any failing line lands here: the rollback undoes the deletes and inserts run
					// in this transaction, so one bad line leaves the table as it was before the
					// import.
					if ( buffer != null ) buffer.Clear();
					if ( trans != null ) trans.Rollback();
					this.Invoke(new MethodInvoker(delegate {
						MessageBox.Show("A problem occured while importing data:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}));
				}
				finally {
					// Closed whether or not the import worked, so the shared connection can be
					// opened again on the next click.
					conn.Close();
				}
					
				if ( completed )
					this.Invoke(new MethodInvoker(delegate {
						MessageBox.Show("Import completed.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}));
			} catch ( Exception ex ) {
				// The file could not be read, or is empty, or holds only the skipped header line.
				this.Invoke(new MethodInvoker(delegate {
					// Reached when the file cannot be read or fails the two line checks above; no
					// database work has started then.
					MessageBox.Show("Error:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}));
			} finally {
				// Test if StreamReader exists, if so close it...
				if ( sr != null ) sr.Close();
				// Runs after a success as well; the form then closes right after.
				this.Invoke(new MethodInvoker(delegate {
					this._startImportButton.Enabled = true;
					this._dataImporterDateFormatComboBox.Enabled = true;
				}));
			}
			// Test if importing has completed or not if completed close the form...
			if ( completed ) { this.Invoke(new MethodInvoker(this.Close)); }
		}
		
		/// <summary>
		/// Adds a named, typed parameter with no value; _ImporterThread assigns the values for each
		/// line.
		/// </summary>
		private void AddParam(IDbCommand cmd, string paramName, DbType type)
		{
			IDbDataParameter p = cmd.CreateParameter();
			p.DbType        = type;
			p.ParameterName = paramName;
			cmd.Parameters.Add(p);
		}
		
		#endregion

		/// <summary>
		/// Check what current panel is and display the next panel accordingly.
		/// </summary>
		private void _dataImporterNextButton_Click(object sender, System.EventArgs e) {
			// Step 1...
			if ( this._selectedPanel.Equals(1) ) {
				// Leaving step 1: the separator is picked from the sample line and the step 2
				// buttons are set before that panel shows.
				_UpdateSeparatorSelect();
				_UpdateStep2ButtonState();
			}
			// Step 2...
			if ( this._selectedPanel.Equals(2) ) {
				// Leaving step 2: the date value must be in place before step 3 validates it
				// below.
				_UpdateDateTextBox();
				_PopulateSampleData();
			}
			// Display next panel...
			int nextPanel = this._selectedPanel + 1;
			Panel current = (Panel)this._indexToPanel[this._selectedPanel];
			if ( current != null )
				current.Visible = false;
			Panel next = (Panel)this._indexToPanel[nextPanel];
			if ( next != null )
				next.Visible = true;
			// The index never goes past 3; Next is disabled there anyway.
			if ( nextPanel <= this._indexToPanel.Count )
				this._selectedPanel = nextPanel;
			// In step 3, date format validation.
			if ( this._selectedPanel.Equals(3) ) {
				// Runs before _DisplayButtonState, which touches only Next and Back, so the Start
				// Import state set here stays.
				_ValidateDateFormat(true);
			}
			// Set button availability.
			this._DisplayButtonState();
		}

		/// <summary>
		/// Check what current panel is and display the previous panel according to it.
		/// </summary>
		private void _dataImporterBackButton_Click(object sender, System.EventArgs e) {
			// Display previous panel...
			int nextPanel = this._selectedPanel - 1;
			// Going back recomputes no step data; returning to step 2 redoes only the field-count
			// check through _DisplayButtonState.
			Panel current = (Panel)this._indexToPanel[this._selectedPanel];
			if ( current != null )
				current.Visible = false;
			Panel next = (Panel)this._indexToPanel[nextPanel];
			if ( next != null )
				next.Visible = true;
			// Never goes below step 1.
			if ( nextPanel >= 1 )
				this._selectedPanel = nextPanel;
			this._DisplayButtonState();
		}

		/// <summary>
		/// Quit from data importer
		/// </summary>
		private void _dataImporterCancelButton_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Choose file to be imported from this event handler.
		/// </summary>
		private void _dataImporterFilePathBrowseButton_Click(object sender, System.EventArgs e) {
			FileStream fileStr = null;
			StreamReader stReader = null;

			try {
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.ShowReadOnly = true;
				fileDialog.Filter = "All files(*.*)|*.*";
				fileDialog.RestoreDirectory = true;
				// Cancelling the dialog leaves the current file and sample line unchanged.
				if ( fileDialog.ShowDialog() == DialogResult.OK ) {
					// The path is set before the file is read, which raises TextChanged and
					// enables Next; on an error the catch clears it again.
					this._dataImporterFilePathTextBox.Text = fileDialog.FileName;

					fileStr = (FileStream)fileDialog.OpenFile();
					stReader = new StreamReader(fileStr);
					// Only the first line is read here; toggling the Skip box rereads the file to
					// get the second.
					this._selectedLine = stReader.ReadLine();
					if ( this._selectedLine == null ) {
						throw new Exception(FILEISEMPTY_ERROR);
					} else {
						this._dataImporterDataLineDisplayTextBox.Text = this._selectedLine;
						// Enable TextBox for Next button availability by TextBox_TextChanged event setting.
						this._dataImporterFilePathTextBox.Enabled = true;
						this._dataImporterDataLineDisplayTextBox.Enabled = true;
						this._dataImporterSkip1stLineSelect.Enabled = true;
					}
				}
			} catch ( Exception ex ) {
				// Clearing the path raises TextChanged, which disables Next, so the file has to be
				// chosen again.
				this._dataImporterFilePathTextBox.Text = String.Empty;
				this._dataImporterDataLineDisplayTextBox.Text = String.Empty;
				this._dataImporterFilePathTextBox.Enabled = false;
				this._dataImporterDataLineDisplayTextBox.Enabled = false;
				this._dataImporterSkip1stLineSelect.Enabled = false;
				MessageBox.Show("Error:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} finally {
				// Test if StreamReader exists, if so close it...
				if ( stReader != null ) stReader.Close();
				if ( fileStr != null ) fileStr.Close();
			}
		}

		/// <summary>
		/// Set or Unset "Skip" checked state. Retrieve and display chose file's first or second line
		/// accordingly.
		/// </summary>
		private void _dataImporterSkip1stLineSelect_CheckedChanged(object sender, System.EventArgs e) {
			StreamReader stReader = null;

			try {
				// The file is opened again by its path, so its current content is used rather than
				// what was read when it was picked.
				FileInfo fileInfo = new FileInfo(this._dataImporterFilePathTextBox.Text.Trim());
				stReader = fileInfo.OpenText();
				string line = stReader.ReadLine();
				
				if ( line == null ) {
					throw new Exception(FILEISEMPTY_ERROR);
				} else {
					// Checked gives the second line, unchecked the first.
					if ( this._dataImporterSkip1stLineSelect.Checked ) {
						line = stReader.ReadLine();
						if ( line == null )
							throw new Exception(CANNOTSKIPHEADER_ERROR);
					}
				}

				this._selectedLine = line;
				this._dataImporterDataLineDisplayTextBox.Text = this._selectedLine;
				// Enable TextBox for Next button availability by TextBox_TextChanged event setting.
				this._dataImporterFilePathTextBox.Enabled = true;
				this._dataImporterDataLineDisplayTextBox.Enabled = true;
				this._dataImporterSkip1stLineSelect.Enabled = true;
			} catch ( Exception ex ) {
				// A failure resets step 1 the same way the browse handler does.
				this._dataImporterFilePathTextBox.Text = String.Empty;
				this._dataImporterDataLineDisplayTextBox.Text = String.Empty;
				this._dataImporterFilePathTextBox.Enabled = false;
				this._dataImporterDataLineDisplayTextBox.Enabled = false;
				this._dataImporterSkip1stLineSelect.Enabled = false;
				MessageBox.Show("Error:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} finally {
				// Test if StreamReader exists, if so close it...
				if ( stReader != null ) stReader.Close();
			}

		}

		/// <summary>
		/// Check the emptyness of file path text box. If it is true, Next button is disable.
		/// </summary>
		private void _dataImporterFilePathTextBox_TextChanged(object sender, System.EventArgs e) {
			// Only emptiness is tested, not whether the path exists.
			this._dataImporterNextButton.Enabled = !this._dataImporterFilePathTextBox.Text.Trim().Equals(String.Empty);
		}

		/// <summary>
		/// Move the data fields into selected data field list.
		/// </summary>
		private void _dataImporterSelectButton_Click(object sender, System.EventArgs e) {
			int index = this._dataImporterAvailableList.SelectedIndex;
			// index-- reads the item at the old position and leaves index one lower for the new
			// selection; the item is then inserted just above the selected list's current item.
			string selectedItem = (string)this._dataImporterAvailableList.Items[index--];
			// It always inserts the item above the current selected item in the list...
			this._dataImporterSelectedList.Items.Insert(this._dataImporterSelectedList.SelectedIndex, selectedItem);
			// if item is not skip item, remove item from available list...
			if ( !selectedItem.Equals(SKIPDATAFIELD_STRING) ) {
				// <Skip> stays available so it can be added again. Because it is never removed,
				// the available list never empties and index 0 always exists.
				this._dataImporterAvailableList.Items.Remove(selectedItem);
			}
			// Ensure new available index is not below zero...
			this._dataImporterAvailableList.SelectedIndex = ( index < 0 ) ? 0 : index;
			// Example: with two available items and index 1 selected, that item moves over and the
			// selection goes to 0; from index 0 it stays at 0.
			this._UpdateStep2ButtonState();
			// Adding a field changes the count, so the split check runs again.
			this._UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// Remove the data fields from selected data field list.
		/// </summary>
		private void _dataImporterRemoveButton_Click(object sender, System.EventArgs e) {
			int index = this._dataImporterSelectedList.SelectedIndex;
			// Same index-- pattern as Select: the old position is read, and one lower is used for
			// the new selection.
			string selectedItem = (string)this._dataImporterSelectedList.Items[index--];
			// If selected item is not the <Skip> removal item, then add item into available list...
			if ( !selectedItem.Equals(SKIPDATAFIELD_STRING) ) {
				// Only named fields go back to the available list; a removed <Skip> entry is
				// simply dropped.
				this._dataImporterAvailableList.Items.Add(selectedItem);
			}
			// Remove selected item from selected item list, at its index since <Skip> may be there
			// more than once...
			this._dataImporterSelectedList.Items.RemoveAt(this._dataImporterSelectedList.SelectedIndex);
			// Ensure new selected index is not below the the zero minimum value...
			this._dataImporterSelectedList.SelectedIndex = ( index < 0 ) ? 0 : index;
			// Example: removing the item at 6 selects 5, and removing at 0 selects the new item 0.
			// The list cannot empty, since the six required fields stay.
			this._UpdateStep2ButtonState();
			// Removing a field changes the count, so the split check runs again.
			this._UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// Move up of selected data fields list.
		/// </summary>
		private void _dataImporterMoveUpButton_Click(object sender, System.EventArgs e) {
			// Move Up is enabled only for index above 0, so the insert position index-1 is at
			// least 0.
			int index = this._dataImporterSelectedList.SelectedIndex;
			string selectedItem = (string)this._dataImporterSelectedList.Items[index];
			this._dataImporterSelectedList.Items.RemoveAt(index--);
			// Example: the item at 3 is removed and reinserted at 2, and 2 becomes selected.
			this._dataImporterSelectedList.Items.Insert(index, selectedItem);
			// Ensure new selected index is not less then the zero...
			this._dataImporterSelectedList.SelectedIndex = ( index < 0 ) ? 0 : index;
			// Only the order changed, not the count, so the split preview is not rebuilt.
			this._UpdateStep2ButtonState();
		}

		/// <summary>
		/// Move down of selected data fields list.
		/// </summary>
		private void _dataImporterMoveDownButton_Click(object sender, System.EventArgs e) {
			// Move Down is enabled only above the last item, so after the removal index+1 is at
			// most the new count and Insert stays in range.
			int index = this._dataImporterSelectedList.SelectedIndex;
			string selectedItem = (string)this._dataImporterSelectedList.Items[index];
			this._dataImporterSelectedList.Items.RemoveAt(index++);
			// Example with 7 items: the item at 5 is removed, leaving 6, then inserted at 6, and 6
			// becomes selected.
			this._dataImporterSelectedList.Items.Insert(index, selectedItem);
			int maxIndex = this._dataImporterSelectedList.Items.Count;
			// Ensure the new selected index is not out of the bounds of the list and set it accordingly...
			this._dataImporterSelectedList.SelectedIndex = ( index >= maxIndex ) ? maxIndex : index;
			this._UpdateStep2ButtonState();
		}

		/// <summary>
		/// Set whether the field separator "Other" have been checked or not.
		/// </summary>
		private void _otherButton_CheckedChanged(object sender, System.EventArgs e) {
			// The text box can be edited only while Other is checked.
			this._otherSeparatorTextBox.Enabled = this._otherButton.Checked;

			// Unchecking also raises this event; only the newly checked case sets the separator.
			if ( this._otherButton.Checked ) {
				this._separator = this._otherSeparatorTextBox.Text.Trim();
				this._dataImporterNextButton.Enabled = !this._otherSeparatorTextBox.Text.Trim().Equals(String.Empty);
				// Show selected date line...
				this._UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// If other field separator have been checked, set Next button ability
		/// accordingly.
		/// </summary>
		private void _otherSeparatorTextBox_TextChanged(object sender, System.EventArgs e) {
			// MaxLength is 1, so this is at most one character, and Trim turns a typed space into
			// an empty string.
			this._separator = this._otherSeparatorTextBox.Text.Trim();
			this._dataImporterNextButton.Enabled = this._otherButton.Checked && !this._otherSeparatorTextBox.Text.Trim().Equals(String.Empty);
			// Runs last, so the field-count match decides whether Next ends enabled.
			this._UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// Set Field separator and button availability.
		/// </summary>
		private void _tabButton_CheckedChanged(object sender, System.EventArgs e) {
			// CheckedChanged fires both for the button being unchecked and for the one being
			// checked, so each handler acts only when its own button is now checked.
			if ( this._tabButton.Checked ) {
				this._separator = TAB_SEPARATOR;
				// The field-count check that follows decides Next's final state.
				this._dataImporterNextButton.Enabled = true;
				// Show selected date line...
				this._UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Set Field separator and button availability.
		/// </summary>
		private void _semiColonButton_CheckedChanged(object sender, System.EventArgs e) {
			if ( this._semiColonButton.Checked ) {
				// Same pattern as the Tab handler, with the semicolon.
				this._separator = SEMICOLON_SEPARATOR;
				this._dataImporterNextButton.Enabled = true;
				// Show selected date line...
				this._UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Set Field separator and button availability.
		/// </summary>
		private void _commaButton_CheckedChanged(object sender, System.EventArgs e) {
			if ( this._commaButton.Checked ) {
				// Same pattern as the Tab handler, with the comma.
				this._separator = COMMA_SEPARATOR;
				this._dataImporterNextButton.Enabled = true;
				// Show selected date line...
				this._UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Set Field separator and button availability.
		/// </summary>
		private void _spaceButton_CheckedChanged(object sender, System.EventArgs e) {
			if ( this._spaceButton.Checked ) {
				// Same pattern as the Tab handler, with the space.
				this._separator = SPACE_SEPARATOR;
				this._dataImporterNextButton.Enabled = true;
				// Show selected date line...
				this._UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Check what data fields is currently selected and chose to delete it or not.
		/// </summary>
		private void _dataImporterAvailableList_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Any selection change in either list can change which step 2 buttons apply.
			this._UpdateStep2ButtonState();
		}

		/// <summary>
		/// Check what data fields is currently selected and chose to delete it or not.
		/// </summary>
		private void _dataImporterSelectedList_SelectedIndexChanged(object sender, System.EventArgs e) {
			this._UpdateStep2ButtonState();
		}
		
		/// <summary>
		/// Validate date format.
		/// </summary>
		private void _dataImporterDateFormatComboBox_TextChanged(object sender, System.EventArgs e) {
			// No prompt here, so typing or picking a format only updates Start Import.
			this._ValidateDateFormat(false);
		}
		#endregion
	}
}
