/*
 * Edits a working copy of a section report's style sheet and writes that copy back to the report
 * only when Apply is called. The constructor copies the report's styles into _styleSheet through
 * FillStyleSheet. Selecting a style in the list loads its own or inherited values into the
 * editors, and each editor's change handler writes straight into the selected style of the copy.
 * Override check boxes show only for styles that have a parent, and unchecking one drops that
 * property back to the parent's value. The shared flag bSkipOverrideProcessing stops the
 * write-back handlers while code fills the editors, and import and export pass through a temporary
 * SectionReport.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using AR = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
    using Label = System.Windows.Forms.Label;
    using CheckBox = System.Windows.Forms.CheckBox;
	internal class StyleSettingsSheetControl : UserControl
	{
		private Button btnNewStyle;
		private Button btnDeleteStyle;
		private ListBox styleListBox;
		/// <summary>
		/// Offered as presets only; cbFontSize is not a drop-down list, so typed values are also
		/// accepted and parsed in cbFontSize_TextChanged.
		/// </summary>
		private readonly int[] _fontSizes = new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 30, 36, 48 };
		private readonly Container _components;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label7;
		private Label label8;
		private Label label9;
		private Label label10;
		private ComboBox cbFontName;
		private ComboBox cbFontSize;
		private ComboBox cbBold;
		private ComboBox cbHAlign;
		private ComboBox cbVAlign;
		private CheckBox ovFontName;
		private CheckBox ovFontSize;
		private CheckBox ovBackColor;
		private CheckBox ovForeColor;
		private CheckBox ovHAlign;
		private CheckBox ovVAlign;
		private ComboBox cbItalic;
		private ComboBox cbUnderline;
		private ComboBox cbStrikeThrough;
		/// <summary>
		/// The edited report; only Apply changes its style sheet.
		/// </summary>
		private readonly SectionReport _report;
		private CheckBox ovFontUnderline;
		private CheckBox ovFontStrikeThrough;
		private CheckBox ovFontBold;
		private CheckBox ovFontItalic;
		private ComboBox comboBoxScript;
		private Label labelScript;
		/// <summary>
		/// Working copy whose style order matches styleListBox items, so every handler finds the
		/// current style with styleListBox.SelectedIndex.
		/// </summary>
		private StyleSheet _styleSheet;
		/// <summary>
		/// Character-set keys in the same order as comboBoxScript items, so an item index maps
		/// straight to its key.
		/// </summary>
		private ArrayList listCharacterSets = null;
		private Button bExport;
		private Button bImport;
		/// <summary>
		/// Maps a character-set byte to its script name, as enumerated for the font currently in
		/// cbFontName.
		/// </summary>
		private Hashtable _characterSets = null;
		private TableLayoutPanel tableLayoutPanel1;
		private DDColorDropDown backColorDropDownButton;
		private DDColorDropDown foreColorDropDownButton;
		private TableLayoutPanel mainLayout;

		/// <summary>
		/// Starts true so the constructor's ShowOverrideBoxes(false) call really hides the boxes.
		/// </summary>
		private bool _overrideVisible = true;

		/// <summary>
		/// Order matters: controls must exist before localizing, and FillStyleSheet selects the
		/// first style, which already fills the editors and the script list through the selection
		/// handler.
		/// </summary>
		public StyleSettingsSheetControl(SectionReport report)
		{
			_report = report;
			InitializeComponent();
			LocalizeComponent();
			// Site is dereferenced directly, so the report must be sited in a designer before this
			// control is built.
			if (((IComponent) _report).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost idh)
			{
				if (idh.GetService(typeof(ColorEditorBase)) is ColorEditorBase rpt)
				{
					// Both color drop-downs share the one editor supplied by the designer host.
					backColorDropDownButton.Editor =
						foreColorDropDownButton.Editor = rpt.Editor;
				}
			}
			ShowOverrideBoxes(false);
			FillStyleSheet(report);
			// Color handlers are attached only after FillStyleSheet has loaded the first style
			// into the editors.
			foreColorDropDownButton.ColorChanged += OnItemForeColorChanged;
			backColorDropDownButton.ColorChanged += OnItemBackColorChanged;

			// UpdateComboScripts must run first because UpdateScriptSelection reads the
			// _characterSets it fills.
			UpdateComboScripts();
			UpdateScriptSelection();

		}

		private void LocalizeComponent()
		{
			btnNewStyle.Text = Resources.StyleSettingsSheet_btnNewStyleText;
			btnDeleteStyle.Text = Resources.StyleSettingsSheet_btnDeleteStyleText;
			label1.Text = Resources.StyleSettingsSheet_label1Text;
			label2.Text = Resources.StyleSettingsSheet_label2Text;
			label3.Text = Resources.StyleSettingsSheet_label3Text;
			label4.Text = Resources.StyleSettingsSheet_label4Text;
			label5.Text = Resources.StyleSettingsSheet_label5Text;
			label6.Text = Resources.StyleSettingsSheet_label6Text;
			label7.Text = Resources.StyleSettingsSheet_label7Text;
			label8.Text = Resources.StyleSettingsSheet_label8Text;
			label9.Text = Resources.StyleSettingsSheet_label9Text;
			label10.Text = Resources.StyleSettingsSheet_label10Text;
			labelScript.Text = Resources.StyleSettingsSheet_labelScriptText;
			bExport.Text = Resources.StyleSettingsSheet_bExportText;
			bImport.Text = Resources.StyleSettingsSheet_bImportText;
		}

		/// <summary>
		/// A new report's style sheet serves as a container not tied to _report; FillStyleSheet
		/// then trims its built-in styles.
		/// </summary>
		private static StyleSheet CreateDefaultStyleSheet()
		{
			SectionReport report = new SectionReport();
			return report.StyleSheet;
		}

		public StyleSheet GetStyleSheet()
		{
			return _styleSheet;
		}

		/// <summary>
		/// Rebuilds _styleSheet, the font lists and styleListBox from the given report, then
		/// selects the first style.
		/// </summary>
		private void FillStyleSheet(SectionReport report)
		{
			_styleSheet = CreateDefaultStyleSheet();

			bool empty = (report.StyleSheet.Count == 0);

			int c = _styleSheet.Count;
			// Removes from the end. When the source is empty, index 0 is kept so the copy never
			// ends with no styles; for example, with 3 defaults and an empty source, indices 2 and
			// 1 go and 0 stays. Otherwise all defaults go before the source styles are added.
			while (c-- > 0)
			{
				if (!empty || c != 0)
				{
					_styleSheet.Remove(c);
				}
			}

			for (int i = 0; i < report.StyleSheet.Count; i++)
			{
				Style s = report.StyleSheet[i];
				if (s.Parent == null)
				{
					_styleSheet.Add(s.Name);
				}
				else
				{
					_styleSheet.Add(s.Name, s.Parent.Name);
				}
				// When the source has styles, the copy was emptied first, so index i is the style
				// just added; its whole Value is copied, not single properties.
				_styleSheet[i].Value = s.Value;
			}

			// Appends to the font-name list without clearing it first.
			FontFamily[] families = FontFamily.Families;
			foreach (FontFamily ff in families)
			{
				cbFontName.Items.Add(ff.Name);
			}

			foreach (int i in _fontSizes)
			{
				cbFontSize.Items.Add(i);
			}

			// Rebuilt so list positions line up with _styleSheet indices.
			styleListBox.Items.Clear();
			for (int i = 0; i < _styleSheet.Count; i++)
			{
				styleListBox.Items.Add(_styleSheet[i].Name);
			}

			if (_styleSheet.Count != 0)
			{
				// Setting the index raises SelectedIndexChanged, which loads this style into the
				// editors.
				styleListBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Enumerates the character sets available for the font named in cbFontName. It adds each
		/// script name to comboBoxScript and its key to listCharacterSets in the same iteration
		/// order.
		/// </summary>
		private void UpdateComboScripts()
		{
			comboBoxScript.Items.Clear();
			FontEnum fontEnum = new FontEnum();
			fontEnum.Perform(cbFontName.Text, out _characterSets);
			listCharacterSets = new ArrayList();
			foreach (byte k in _characterSets.Keys)
			{
				comboBoxScript.Items.Add(_characterSets[k]);
				listCharacterSets.Add(k);
			}
		}

		/// <summary>
		/// Selects the script item whose key equals the current style's CharacterSet, using 1 when
		/// the style has none. If no key matches, item 0 is chosen. The position count relies on
		/// walking the same unchanged Hashtable as UpdateComboScripts, so the order agrees.
		/// </summary>
		private void UpdateScriptSelection()
		{
			byte characterSet = 1;
			if (styleListBox.SelectedIndex >= 0)
			{
				Style st = _styleSheet[styleListBox.SelectedIndex];
				if (st != null && st.CharacterSet != null)
				{
					characterSet = (byte)st.CharacterSet;
				}
			}
			int i = 0;
			int selIndx = 0;
			foreach (byte k in _characterSets.Keys)
			{
				if (characterSet == k)
				{
					selIndx = i;
				}
				i++;
			}
			// The skip flag is clear here, so this selection also goes through
			// comboBoxScript_SelectedIndexChanged and stores the chosen key into the style.
			comboBoxScript.SelectedIndex = selIndx;

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleSettingsSheetControl));
			this.styleListBox = new System.Windows.Forms.ListBox();
			this.btnNewStyle = new System.Windows.Forms.Button();
			this.btnDeleteStyle = new System.Windows.Forms.Button();
			this.cbFontName = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cbFontSize = new System.Windows.Forms.ComboBox();
			this.cbBold = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.cbHAlign = new System.Windows.Forms.ComboBox();
			this.cbVAlign = new System.Windows.Forms.ComboBox();
			this.ovFontName = new System.Windows.Forms.CheckBox();
			this.ovFontSize = new System.Windows.Forms.CheckBox();
			this.ovFontUnderline = new System.Windows.Forms.CheckBox();
			this.ovFontStrikeThrough = new System.Windows.Forms.CheckBox();
			this.ovBackColor = new System.Windows.Forms.CheckBox();
			this.ovForeColor = new System.Windows.Forms.CheckBox();
			this.ovHAlign = new System.Windows.Forms.CheckBox();
			this.ovVAlign = new System.Windows.Forms.CheckBox();
			this.cbItalic = new System.Windows.Forms.ComboBox();
			this.cbUnderline = new System.Windows.Forms.ComboBox();
			this.cbStrikeThrough = new System.Windows.Forms.ComboBox();
			this.ovFontBold = new System.Windows.Forms.CheckBox();
			this.ovFontItalic = new System.Windows.Forms.CheckBox();
			this.comboBoxScript = new System.Windows.Forms.ComboBox();
			this.labelScript = new System.Windows.Forms.Label();
			this.bExport = new System.Windows.Forms.Button();
			this.bImport = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
			this.backColorDropDownButton = new DDColorDropDown();
			this.foreColorDropDownButton = new DDColorDropDown();
			this.tableLayoutPanel1.SuspendLayout();
			this.mainLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// styleListBox
			// 
			resources.ApplyResources(this.styleListBox, "styleListBox");
			this.styleListBox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.styleListBox.Name = "styleListBox";
			this.mainLayout.SetColumnSpan(this.styleListBox, 2);
			this.styleListBox.SelectedIndexChanged += new System.EventHandler(this.styleListBox_SelectedIndexChanged);
			// 
			// btnNewStyle
			// 
			resources.ApplyResources(this.btnNewStyle, "btnNewStyle");
			this.btnNewStyle.Name = "btnNewStyle";
			this.btnNewStyle.Click += new System.EventHandler(this.btnNewStyle_Click);
			// 
			// btnDeleteStyle
			// 
			resources.ApplyResources(this.btnDeleteStyle, "btnDeleteStyle");
			this.btnDeleteStyle.Name = "btnDeleteStyle";
			this.btnDeleteStyle.Click += new System.EventHandler(this.btnDeleteStyle_Click);
			// 
			// cbFontName
			// 
			resources.ApplyResources(this.cbFontName, "cbFontName");
			this.cbFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFontName.Name = "cbFontName";
			this.cbFontName.SelectedIndexChanged += new System.EventHandler(this.cbFontName_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// cbFontSize
			// 
			resources.ApplyResources(this.cbFontSize, "cbFontSize");
			this.cbFontSize.Name = "cbFontSize";
			this.cbFontSize.TextChanged += new System.EventHandler(this.cbFontSize_TextChanged);
			// 
			// cbBold
			// 
			resources.ApplyResources(this.cbBold, "cbBold");
			this.cbBold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBold.Items.AddRange(new object[] {
            resources.GetString("cbBold.Items"),
            resources.GetString("cbBold.Items1")});
			this.cbBold.Name = "cbBold";
			this.cbBold.SelectedIndexChanged += new System.EventHandler(this.cbBold_SelectedIndexChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// cbHAlign
			// 
			resources.ApplyResources(this.cbHAlign, "cbHAlign");
			this.cbHAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbHAlign.Items.AddRange(new object[] {
            resources.GetString("cbHAlign.Items"),
            resources.GetString("cbHAlign.Items1"),
            resources.GetString("cbHAlign.Items2"),
            resources.GetString("cbHAlign.Items3")});
			this.cbHAlign.Name = "cbHAlign";
			this.cbHAlign.SelectedIndexChanged += new System.EventHandler(this.cbHAlign_SelectedIndexChanged);
			// 
			// cbVAlign
			// 
			resources.ApplyResources(this.cbVAlign, "cbVAlign");
			this.cbVAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVAlign.Items.AddRange(new object[] {
            resources.GetString("cbVAlign.Items"),
            resources.GetString("cbVAlign.Items1"),
            resources.GetString("cbVAlign.Items2")});
			this.cbVAlign.Name = "cbVAlign";
			this.cbVAlign.SelectedIndexChanged += new System.EventHandler(this.cbVAlign_SelectedIndexChanged);
			// 
			// ovFontName
			// 
			resources.ApplyResources(this.ovFontName, "ovFontName");
			this.ovFontName.Name = "ovFontName";
			this.ovFontName.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovFontSize
			// 
			resources.ApplyResources(this.ovFontSize, "ovFontSize");
			this.ovFontSize.Name = "ovFontSize";
			this.ovFontSize.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovFontUnderline
			// 
			resources.ApplyResources(this.ovFontUnderline, "ovFontUnderline");
			this.ovFontUnderline.Name = "ovFontUnderline";
			this.ovFontUnderline.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovFontStrikeThrough
			// 
			resources.ApplyResources(this.ovFontStrikeThrough, "ovFontStrikeThrough");
			this.ovFontStrikeThrough.Name = "ovFontStrikeThrough";
			this.ovFontStrikeThrough.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovBackColor
			// 
			resources.ApplyResources(this.ovBackColor, "ovBackColor");
			this.ovBackColor.Name = "ovBackColor";
			this.ovBackColor.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovForeColor
			// 
			resources.ApplyResources(this.ovForeColor, "ovForeColor");
			this.ovForeColor.Name = "ovForeColor";
			this.ovForeColor.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovHAlign
			// 
			resources.ApplyResources(this.ovHAlign, "ovHAlign");
			this.ovHAlign.Name = "ovHAlign";
			this.ovHAlign.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovVAlign
			// 
			resources.ApplyResources(this.ovVAlign, "ovVAlign");
			this.ovVAlign.Name = "ovVAlign";
			this.ovVAlign.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// cbItalic
			// 
			resources.ApplyResources(this.cbItalic, "cbItalic");
			this.cbItalic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbItalic.Items.AddRange(new object[] {
            resources.GetString("cbItalic.Items"),
            resources.GetString("cbItalic.Items1")});
			this.cbItalic.Name = "cbItalic";
			this.cbItalic.SelectedIndexChanged += new System.EventHandler(this.cbItalic_SelectedIndexChanged);
			// 
			// cbUnderline
			// 
			resources.ApplyResources(this.cbUnderline, "cbUnderline");
			this.cbUnderline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUnderline.Items.AddRange(new object[] {
            resources.GetString("cbUnderline.Items"),
            resources.GetString("cbUnderline.Items1")});
			this.cbUnderline.Name = "cbUnderline";
			this.cbUnderline.SelectedIndexChanged += new System.EventHandler(this.fontUnderline_SelectedIndexChanged);
			// 
			// cbStrikeThrough
			// 
			resources.ApplyResources(this.cbStrikeThrough, "cbStrikeThrough");
			this.cbStrikeThrough.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStrikeThrough.Items.AddRange(new object[] {
            resources.GetString("cbStrikeThrough.Items"),
            resources.GetString("cbStrikeThrough.Items1")});
			this.cbStrikeThrough.Name = "cbStrikeThrough";
			this.cbStrikeThrough.SelectedIndexChanged += new System.EventHandler(this.fontStrikeThrough_SelectedIndexChanged);
			// 
			// ovFontBold
			// 
			resources.ApplyResources(this.ovFontBold, "ovFontBold");
			this.ovFontBold.Name = "ovFontBold";
			this.ovFontBold.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// ovFontItalic
			// 
			resources.ApplyResources(this.ovFontItalic, "ovFontItalic");
			this.ovFontItalic.Name = "ovFontItalic";
			this.ovFontItalic.CheckedChanged += new System.EventHandler(this.OverrideCheckedChanged);
			// 
			// comboBoxScript
			// 
			resources.ApplyResources(this.comboBoxScript, "comboBoxScript");
			this.comboBoxScript.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxScript.Name = "comboBoxScript";
			this.comboBoxScript.SelectedIndexChanged += new System.EventHandler(this.comboBoxScript_SelectedIndexChanged);
			// 
			// labelScript
			// 
			resources.ApplyResources(this.labelScript, "labelScript");
			this.labelScript.Name = "labelScript";
			// 
			// bExport
			// 
			resources.ApplyResources(this.bExport, "bExport");
			this.bExport.Name = "bExport";
			this.mainLayout.SetColumnSpan(this.bExport, 2);
			this.bExport.UseVisualStyleBackColor = true;
			this.bExport.Click += new System.EventHandler(this.bExport_Click);
			// 
			// bImport
			// 
			resources.ApplyResources(this.bImport, "bImport");
			this.bImport.Name = "bImport";
			this.mainLayout.SetColumnSpan(this.bImport, 2);
			this.bImport.UseVisualStyleBackColor = true;
			this.bImport.Click += new System.EventHandler(this.bImport_Click);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ovFontName, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.cbFontName, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.comboBoxScript, 2, 11);
			this.tableLayoutPanel1.Controls.Add(this.labelScript, 0, 11);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.ovFontSize, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.cbStrikeThrough, 2, 6);
			this.tableLayoutPanel1.Controls.Add(this.ovHAlign, 1, 9);
			this.tableLayoutPanel1.Controls.Add(this.cbHAlign, 2, 9);
			this.tableLayoutPanel1.Controls.Add(this.cbFontSize, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.ovForeColor, 1, 8);
			this.tableLayoutPanel1.Controls.Add(this.cbUnderline, 2, 5);
			this.tableLayoutPanel1.Controls.Add(this.ovBackColor, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this.cbItalic, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.ovFontBold, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.label8, 0, 8);
			this.tableLayoutPanel1.Controls.Add(this.ovFontUnderline, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.ovFontStrikeThrough, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this.cbBold, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.label4, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.label7, 0, 7);
			this.tableLayoutPanel1.Controls.Add(this.ovFontItalic, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.label5, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.label6, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.label9, 0, 9);
			this.tableLayoutPanel1.Controls.Add(this.label10, 0, 10);
			this.tableLayoutPanel1.Controls.Add(this.ovVAlign, 1, 10);
			this.tableLayoutPanel1.Controls.Add(this.cbVAlign, 2, 10);
			this.tableLayoutPanel1.Controls.Add(this.backColorDropDownButton, 2, 7);
			this.tableLayoutPanel1.Controls.Add(this.foreColorDropDownButton, 2, 8);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.mainLayout.SetRowSpan(this.tableLayoutPanel1, 4);
			// 
			// mainLayout
			// 
			resources.ApplyResources(this.mainLayout, "mainLayout");
			this.mainLayout.Controls.Add(this.styleListBox, 0, 0);
			this.mainLayout.Controls.Add(this.bImport, 0, 3);
			this.mainLayout.Controls.Add(this.btnDeleteStyle, 1, 1);
			this.mainLayout.Controls.Add(this.btnNewStyle, 0, 1);
			this.mainLayout.Controls.Add(this.tableLayoutPanel1, 2, 0);
			this.mainLayout.Controls.Add(this.bExport, 0, 2);
			this.mainLayout.Name = "mainLayout";
			// 
			// backColorDropDownButton
			// 
			this.backColorDropDownButton.Color = System.Drawing.Color.Empty;
			resources.ApplyResources(this.backColorDropDownButton, "backColorDropDownButton");
			this.backColorDropDownButton.Name = "backColorDropDownButton";
			// 
			// foreColorDropDownButton
			// 
			this.foreColorDropDownButton.Color = System.Drawing.Color.Empty;
			resources.ApplyResources(this.foreColorDropDownButton, "foreColorDropDownButton");
			this.foreColorDropDownButton.Name = "foreColorDropDownButton";
			// 
			// StyleSettingsSheetControl
			// 
			this.Controls.Add(this.mainLayout);
			this.Name = "StyleSettingsSheet";
			resources.ApplyResources(this, "$this");
			this.TextChanged += new System.EventHandler(this.cbFontName_TextChanged);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.mainLayout.ResumeLayout(false);
			this.mainLayout.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Relays out only when visibility actually changes; all ten override boxes always switch
		/// together.
		/// </summary>
		private void ShowOverrideBoxes(bool show)
		{
			if (show != _overrideVisible)
			{
				SuspendLayout();
				ovFontName.Visible = ovFontSize.Visible = ovFontBold.Visible = ovFontUnderline.Visible = ovFontStrikeThrough.Visible = ovBackColor.Visible =
					ovFontItalic.Visible = ovForeColor.Visible = ovHAlign.Visible = ovVAlign.Visible = show;
				ResumeLayout(true);
				_overrideVisible = show;
			}
		}

		/// <summary>
		/// True while code sets editor values, so the change handlers neither write those values
		/// into the style nor tick override boxes.
		/// </summary>
		private bool bSkipOverrideProcessing = false;

		/// <summary>
		/// For each property it shows the style's own value, else the parent's, else a fixed
		/// default. An override box is checked when the style sets that property itself.
		/// </summary>
		private void styleListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (styleListBox.SelectedIndex == -1)
			{
				return;
			}
			bSkipOverrideProcessing = true;
			Style s = _styleSheet[styleListBox.SelectedIndex];
			// Root styles have nothing to inherit, so they get no override boxes.
			ShowOverrideBoxes(s.Parent != null);

			// Font names are stored wrapped in double quotes by cbFontName_TextChanged and are
			// stripped here for display; for example, "\"Arial\"" becomes Arial.
			var font = s.FontName as string;
			string parentFont = s.Parent?.FontName as string;
			if (font == null)
			{
				font = parentFont;
			}
			if (font != null)
			{
				if (font.StartsWith("\""))
				{
					font = font.Substring(1, font.Length - 1);
				}
				if (font.EndsWith("\""))
				{
					font = font.Substring(0, font.Length - 1);
				}
			}

			// On a drop-down list this may select the matching font and raise
			// cbFontName_TextChanged, which skips the write-back because the flag is set.
			cbFontName.Text = font;
			// Counts as overridden only when the own name differs from the parent's, because
			// unchecking the box copies the parent's name instead of clearing it. For a root style
			// parentFont is null, so any own name counts.
			ovFontName.Checked = (s.FontName as string != null && s.FontName as string != parentFont);

			ovFontSize.Checked = (s.FontSize != null);
			if (s.FontSize != null)
			{
				float fsize = (float)s.FontSize;

				cbFontSize.Text = fsize.ToString();
			}
			else
			{
				if (s.Parent != null && s.Parent.FontSize != null)
				{
					cbFontSize.Text = ((float)s.Parent.FontSize).ToString();
				}
				else
				{
					// Falls back to 10 when neither the style nor its parent defines a size.
					cbFontSize.Text = "10";
				}
			}

			ovFontBold.Checked = (s.FontBold != null);
			bool bold = false;
			if (s.FontBold != null)
			{
				bold = (bool)s.FontBold;
			}
			else if (s.Parent != null)
			{
				if (s.Parent.FontBold == null)
				{
					bold = false;
				}
				else
				{
					bold = (bool)s.Parent.FontBold;
				}
			}
			// Item 0 means true and item 1 false in the bold, italic, underline and strikethrough
			// combos, matching setters that store SelectedIndex == 0.
			cbBold.SelectedIndex = bold ? 0 : 1;

			ovFontUnderline.Checked = (s.FontUnderline != null);
			bool underline = false;
			if (s.FontUnderline != null)
			{
				underline = (bool)s.FontUnderline;
			}
			else if (s.Parent != null)
			{
				underline = (s.Parent.FontUnderline != null) && (bool)s.Parent.FontUnderline;
			}
			cbUnderline.SelectedIndex = underline ? 0 : 1;

			ovFontStrikeThrough.Checked = (s.FontStrikeThrough != null);
			bool strikeThrough = false;
			if (s.FontStrikeThrough != null)
			{
				strikeThrough = (bool)s.FontStrikeThrough;
			}
			else if (s.Parent != null)
			{
				strikeThrough = (s.Parent.FontStrikeThrough != null) && (bool)s.Parent.FontStrikeThrough;
			}
			cbStrikeThrough.SelectedIndex = strikeThrough ? 0 : 1;

			ovFontItalic.Checked = (s.FontItalic != null);
			bool italic = false;
			if (s.FontItalic != null)
			{
				italic = (bool)s.FontItalic;
			}
			else if (s.Parent != null)
			{
				italic = (s.Parent.FontItalic != null) && (bool)s.Parent.FontItalic;
			}
			cbItalic.SelectedIndex = italic ? 0 : 1;

			ovBackColor.Checked = (s.BackColor != null);
			if (s.BackColor != null)
			{
				backColorDropDownButton.Color = (Color)s.BackColor;
			}
			else
			{
				if (s.Parent != null)
				{
					if (s.Parent.BackColor != null)
					{
						backColorDropDownButton.Color = (Color)s.Parent.BackColor;
					}
					else
					{
						backColorDropDownButton.Color = Color.Empty;
					}
				}
				else
				{
					backColorDropDownButton.Color = Color.Empty;
				}
			}

			ovForeColor.Checked = (s.ForeColor != null);
			if (s.ForeColor != null)
			{
				foreColorDropDownButton.Color = (Color)s.ForeColor;
			}
			else
			{
				if (s.Parent != null)
				{
					if (s.Parent.ForeColor != null)
					{
						foreColorDropDownButton.Color = (Color)s.Parent.ForeColor;
					}
					else
					{
						foreColorDropDownButton.Color = Color.Empty;
					}
				}
				else
				{
					foreColorDropDownButton.Color = Color.Empty;
				}
			}

			ovHAlign.Checked = (s.Alignment != null);
			if (s.Alignment != null)
			{
				// Uses the enum's numeric value as the item index, which agrees with
				// cbHAlign_SelectedIndexChanged only while General, Left, Center and Right are 0
				// to 3.
				cbHAlign.SelectedIndex = (byte)s.Alignment;
			}
			else
			{
				if (s.Parent != null)
				{
					if (s.Parent.Alignment != null)
					{
						cbHAlign.SelectedIndex = (byte)s.Parent.Alignment;
					}
					else
					{
						cbHAlign.SelectedIndex = (byte)TextAlignment.General;
					}
				}
				else
				{
					cbHAlign.SelectedIndex = (byte)TextAlignment.General;
				}
			}

			ovVAlign.Checked = (s.VerticalAlignment != null);
			if (s.VerticalAlignment != null)
			{
				cbVAlign.SelectedIndex = (byte)s.VerticalAlignment;
			}
			else
			{
				if (s.Parent != null)
				{
					if (s.Parent.VerticalAlignment != null)
					{
						cbVAlign.SelectedIndex = (byte)s.Parent.VerticalAlignment;
					}
				}
				else
				{
					cbVAlign.SelectedIndex = (byte)VerticalTextAlignment.Top;
				}
			}

			// The first style can't be deleted, and FillStyleSheet never leaves the list empty, so
			// one style always remains.
			btnDeleteStyle.Enabled = styleListBox.SelectedIndex != 0;

			// Cleared before the script refresh, so the script selection made next is written back
			// into the style.
			bSkipOverrideProcessing = false;


			UpdateComboScripts();
			UpdateScriptSelection();
		}

		/// <summary>
		/// Shared by all ten override boxes. A box stays enabled only while checked, so the user
		/// can only uncheck it, and an editor change re-checks and re-enables it. Unchecking clears
		/// the property so it inherits, then shows the parent's value with the flag set so the
		/// editor handlers don't override it again.
		/// </summary>
		private void OverrideCheckedChanged(object sender, EventArgs e)
		{
			var ov = (CheckBox)sender;
			ov.Enabled = ov.Checked;
			if (!ov.Checked)
			{
				// Skipped while the selection handler sets Checked; otherwise just loading a style
				// would clear its properties.
				if (!bSkipOverrideProcessing && styleListBox.SelectedIndex != -1)
				{
					// Remove override
					Style s = _styleSheet[styleListBox.SelectedIndex];
					// These boxes are visible only for styles with a parent, so s.Parent is used
					// without a null check.
					if (ov.Equals(ovFontName))
					{
						s.FontName = s.Parent.FontName;
						bSkipOverrideProcessing = true;
						cbFontName.Text = (string) s.Parent.FontName;
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovFontSize))
					{
						s.FontSize = null;
						bSkipOverrideProcessing = true;
						cbFontSize.Text = ((float) s.Parent.FontSize).ToString();
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovFontBold))
					{
						s.FontBold = null;
						bSkipOverrideProcessing = true;
						cbBold.SelectedIndex = ((bool) s.Parent.FontBold) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovFontItalic))
					{
						s.FontItalic = null;
						bSkipOverrideProcessing = true;
						cbItalic.SelectedIndex = ((bool) s.Parent.FontItalic) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovFontUnderline))
					{
						s.FontUnderline = null;
						bSkipOverrideProcessing = true;
						cbUnderline.SelectedIndex = ((bool) s.Parent.FontUnderline) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovFontStrikeThrough))
					{
						s.FontStrikeThrough = null;
						bSkipOverrideProcessing = true;
						cbStrikeThrough.SelectedIndex = ((bool) s.Parent.FontStrikeThrough) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}

					if (ov.Equals(ovForeColor))
					{
						s.ForeColor = null;
						bSkipOverrideProcessing = true;
						if (s.Parent.ForeColor == null)
						{
							foreColorDropDownButton.Color = Color.Empty;
						}
						else
						{
							foreColorDropDownButton.Color = (Color) s.Parent.ForeColor;
						}
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovBackColor))
					{
						s.BackColor = null;
						bSkipOverrideProcessing = true;
						if (s.Parent.BackColor == null)
						{
							backColorDropDownButton.Color = Color.Empty;
						}
						else
						{
							backColorDropDownButton.Color = (Color) s.Parent.BackColor;
						}
						bSkipOverrideProcessing = false;
					}

					if (ov.Equals(ovHAlign))
					{
						s.Alignment = null;
						bSkipOverrideProcessing = true;
						// Maps the parent's alignment to an item by name, treating an unset value
						// as General.
						switch ((s.Parent.Alignment == null) ? TextAlignment.General : (TextAlignment) s.Parent.Alignment)
						{
							case TextAlignment.General:
								cbHAlign.SelectedIndex = 0;
								break;
							case TextAlignment.Left:
								cbHAlign.SelectedIndex = 1;
								break;
							case TextAlignment.Center:
								cbHAlign.SelectedIndex = 2;
								break;
							case TextAlignment.Right:
								cbHAlign.SelectedIndex = 3;
								break;
						}
						bSkipOverrideProcessing = false;
					}
					if (ov.Equals(ovVAlign))
					{
						s.VerticalAlignment = null;
						bSkipOverrideProcessing = true;
						// An unset parent value is shown as Top.
						switch ((s.Parent.VerticalAlignment == null) ? VerticalTextAlignment.Top : (VerticalTextAlignment) s.Parent.VerticalAlignment)
						{
							case VerticalTextAlignment.Top:
								cbVAlign.SelectedIndex = 0;
								break;
							case VerticalTextAlignment.Middle:
								cbVAlign.SelectedIndex = 1;
								break;
							case VerticalTextAlignment.Bottom:
								cbVAlign.SelectedIndex = 2;
								break;
						}
						bSkipOverrideProcessing = false;
					}

				}
			}
		}

		/// <summary>
		/// Wired to cbFontName's SelectedIndexChanged and to this control's TextChanged. It stores
		/// the font in quotes, so Arial becomes "\"Arial\"", and ticks the override. It always
		/// refreshes the scripts and picks item 0, so changing the font resets the character set to
		/// the first script found.
		/// </summary>
		private void cbFontName_TextChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				string fontName = cbFontName.Text;
				if (!fontName.StartsWith("\""))
				{
					fontName = "\"" + fontName;
				}
				if (!fontName.EndsWith("\""))
				{
					fontName = fontName + "\"";
				}
				s.FontName = fontName;
				if (_overrideVisible)
				{
					ovFontName.Checked = true;
				}
			}
			UpdateComboScripts();
			if (comboBoxScript.Items.Count > 0)
			{
				comboBoxScript.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// A text that float.Parse (current culture) rejects leaves the old size in place; for
		/// example, "12.5" stores 12.5, while "abc" keeps the previous value. The override is
		/// ticked either way.
		/// </summary>
		private void cbFontSize_TextChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				object oldSize = s.FontSize;
				try
				{
					s.FontSize = float.Parse(cbFontSize.Text);
				}
				catch (Exception)
				{
					s.FontSize = oldSize;
				}
				if (_overrideVisible)
				{
					ovFontSize.Checked = true;
				}
			}
		}

		private void cbBold_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				// Item 0 stores true and item 1 false; see the mapping used when a style is
				// loaded.
				_styleSheet[styleListBox.SelectedIndex].FontBold = (cbBold.SelectedIndex == 0);
				if (_overrideVisible)
				{
					ovFontBold.Checked = true;
				}
			}
		}

		private void cbItalic_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontItalic = (cbItalic.SelectedIndex == 0);
				if (_overrideVisible)
				{
					ovFontItalic.Checked = true;
				}
			}
		}

		private void fontUnderline_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontUnderline = cbUnderline.SelectedIndex == 0;
				if (_overrideVisible)
				{
					ovFontUnderline.Checked = true;
				}
			}
		}

		private void fontStrikeThrough_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontStrikeThrough = cbStrikeThrough.SelectedIndex == 0;
				if (_overrideVisible)
				{
					ovFontStrikeThrough.Checked = true;
				}
			}
		}

		private void OnItemForeColorChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				// The chosen color is stored even when it is Color.Empty, which still counts as an
				// own value.
				_styleSheet[styleListBox.SelectedIndex].ForeColor = foreColorDropDownButton.Color;
				if (_overrideVisible)
				{
					ovForeColor.Checked = true;
				}
			}
		}

		private void OnItemBackColorChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].BackColor = backColorDropDownButton.Color;
				if (_overrideVisible)
				{
					ovBackColor.Checked = true;
				}
			}
		}

		private void cbHAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				// An index outside 0 to 3 leaves Alignment unchanged but still ticks the override.
				switch (cbHAlign.SelectedIndex)
				{
					case 0:
						s.Alignment = TextAlignment.General;
						break;
					case 1:
						s.Alignment = TextAlignment.Left;
						break;
					case 2:
						s.Alignment = TextAlignment.Center;
						break;
					case 3:
						s.Alignment = TextAlignment.Right;
						break;
				}
				if (_overrideVisible)
				{
					ovHAlign.Checked = true;
				}
			}
		}

		private void cbVAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				switch (cbVAlign.SelectedIndex)
				{
					case 0:
						s.VerticalAlignment = VerticalTextAlignment.Top;
						break;
					case 1:
						s.VerticalAlignment = VerticalTextAlignment.Middle;
						break;
					case 2:
						s.VerticalAlignment = VerticalTextAlignment.Bottom;
						break;
				}
				if (_overrideVisible)
				{
					ovVAlign.Checked = true;
				}
			}
		}

		/// <summary>
		/// Removes the same index from the copy and the list to keep them aligned, then reselects
		/// that position or the new last one; for example, deleting index 3 of 4 selects index 2.
		/// </summary>
		private void btnDeleteStyle_Click(object sender, EventArgs e)
		{
			int index = styleListBox.SelectedIndex;
			_styleSheet.Remove(index);
			styleListBox.Items.RemoveAt(index);
			if (index >= styleListBox.Items.Count)
			{
				styleListBox.SelectedIndex = styleListBox.Items.Count - 1;
			}
			else
			{
				styleListBox.SelectedIndex = index;
			}
		}

		private void btnNewStyle_Click(object sender, EventArgs e)
		{
			// The dialog gets the working copy; a null StyleName means nothing should be added.
			NewStyleDialog sd = new NewStyleDialog(_styleSheet);
			sd.ShowDialog(this);
			if (sd.StyleName != null)
			{
				try
				{
					if (sd.ParentStyleName != null)
					{
						_styleSheet.Add(sd.StyleName, sd.ParentStyleName);
					}
					else
					{
						_styleSheet.Add(sd.StyleName);
					}
					// Added to the list only after the style sheet accepted the name, so a failed
					// Add leaves both collections unchanged and aligned.
					int index = styleListBox.Items.Add(sd.StyleName);
					styleListBox.SelectedIndex = index;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Wraps the write-back in component-change notifications so the designer records the
		/// StyleSheet change. The report's styles are removed from the end, then the copies are
		/// re-added in order. Errors are shown in a message box, and the method still invalidates
		/// styles and returns true.
		/// </summary>
		public bool Apply(System.ComponentModel.Design.IComponentChangeService componentChangeService)
		{
			PropertyDescriptor prop = System.ComponentModel.TypeDescriptor.GetProperties(_report)["StyleSheet"];
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_report, prop);
			}
			try
			{
				int i = _report.StyleSheet.Count;
				while ((--i) >= 0)
				{
					_report.StyleSheet.Remove(i);
				}
				int n = _styleSheet.Count;
				for (i = 0; i < n; i++)
				{
					if (_styleSheet[i].Parent == null)
					{
						_report.StyleSheet.Add(_styleSheet[i].Name);
					}
					else
					{
						_report.StyleSheet.Add(_styleSheet[i].Name, _styleSheet[i].Parent.Name);
					}
					// Index i is the style just added, since the report's sheet was emptied first.
					_report.StyleSheet[i].Value = _styleSheet[i].Value;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, AR.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Sent in finally so every Changing call is matched by a Changed call, even after
				// a failure.
				if (componentChangeService != null)
				{
					componentChangeService.OnComponentChanged(_report, prop, null, null);
				}
			}
			_report.InvalidateStyles();

			return true;
		}

		#region FontEnum class

		/// <summary>
		/// Calls the Win32 EnumFontFamiliesEx for one face name and collects each reported
		/// character set with its script name; repeated character sets overwrite the earlier entry.
		/// </summary>
		private class FontEnum
		{
			private Hashtable _characterSets = null;

			#region Native members

			/// <summary>
			/// Sequential layout mirrors the Win32 LOGFONT, with the face name marshaled as a fixed
			/// 32-character buffer; the ANSI import marshals strings as single-byte characters.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			private class LogFont
			{
				internal int lfHeight;
				internal int lfWidth;
				internal int lfEscapement;
				internal int lfOrientation;
				internal int lfWeight;
				internal byte lfItalic;
				internal byte lfUnderline;
				internal byte lfStrikeOut;
				internal byte lfCharSet;
				internal byte lfOutPrecision;
				internal byte lfClipPrecision;
				internal byte lfQuality;
				internal byte lfPitchAndFamily;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
				internal string lfFaceName = "";
				public LogFont()
				{
				}
			}

			/// <summary>
			/// Mirrors ENUMLOGFONTEX: the LOGFONT followed by fixed-size full name, style and
			/// script buffers.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			private class ENUMLOGFONTEX
			{
				internal LogFont elfLogFont;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
				internal string elfFullName = "";
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
				internal string elfStyle = "";
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
				internal string elfScript = "";
				public ENUMLOGFONTEX()
				{
				}
			}

			private delegate int FONTENUMPROC(ENUMLOGFONTEX f, int lpntme, int FontType, int lParam);

			[DllImport("gdi32", CharSet = CharSet.Ansi, SetLastError = true)]
			private static extern int EnumFontFamiliesEx(
				IntPtr hDC,
				[MarshalAs(UnmanagedType.LPStruct)] LogFont lf,
				FONTENUMPROC proc,
				int LParam,
				int DW);

			#endregion

			/// <summary>
			/// A 10×10 bitmap supplies a device context for the enumeration. The HDC is released
			/// before the Graphics object is disposed, and the filled table is handed out through
			/// the out parameter.
			/// </summary>
			public void Perform(string name, out Hashtable characterSets)
			{
				using (Bitmap bm = new Bitmap(10, 10))
				{
					using (Graphics g = Graphics.FromImage(bm))
					{
						IntPtr dc = g.GetHdc();
						_characterSets = new Hashtable();
						LogFont lf = new LogFont() {lfCharSet = 1, lfFaceName = name};
						EnumFontFamiliesEx(dc, lf, CallbackFunc, 0, 0);
						g.ReleaseHdc(dc);
					}
				}
				characterSets = _characterSets;
			}

			/// <summary>
			/// A nonzero return tells EnumFontFamiliesEx to keep enumerating.
			/// </summary>
			private int CallbackFunc(ENUMLOGFONTEX f, int a, int b, int LParam)
			{
				_characterSets[f.elfLogFont.lfCharSet] = f.elfScript;
				return 1;
			}
		}

		#endregion
		private void comboBoxScript_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				if (comboBoxScript.SelectedIndex >= 0)
				{
					if (styleListBox.SelectedIndex >= 0)
					{
						// Converts the combo index to its character-set byte through
						// listCharacterSets.
						_styleSheet[styleListBox.SelectedIndex].CharacterSet = listCharacterSets[comboBoxScript.SelectedIndex];
					}
				}
			}
		}

		private void bExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog {Filter = AR.InsertStyleDialogFilter, FilterIndex = 1, OverwritePrompt = true};

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				// A temporary report is emptied of its built-in styles, so the saved file holds
				// exactly the working copy, in order.
				SectionReport report = new SectionReport();
				while (report.StyleSheet.Count > 0)
				{
					report.StyleSheet.Remove(0);
				}
				try
				{
					for (int i = 0; i < _styleSheet.Count; i++)
					{
						if (_styleSheet[i].Parent == null)
						{
							report.StyleSheet.Add(_styleSheet[i].Name);
						}
						else
						{
							report.StyleSheet.Add(_styleSheet[i].Name, _styleSheet[i].Parent.Name);
						}
						report.StyleSheet[i].Value = _styleSheet[i].Value;
					}
					report.SaveStyles(dlg.FileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, AR.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		private void bImport_Click(object sender, EventArgs e)
		{
			// Asks for confirmation first, because an import replaces every style in the working
			// copy.
			if (MessageBox.Show(this, AR.InsertStyleText, AR.WarningCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				using (var dlg = new OpenFileDialog {Filter = AR.InsertStyleDialogFilter, FilterIndex = 1, CheckFileExists = true})
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						SectionReport report = new SectionReport();
						try
						{
							report.LoadStyles(dlg.FileName);
							// Only the working copy and the list are rebuilt; the edited report
							// changes only on Apply.
							FillStyleSheet(report);
						}
						catch (Exception ex)
						{
							MessageBox.Show(this, ex.Message, AR.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}
	}
}
