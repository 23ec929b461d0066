/*
 * Edits a private copy of a section report's style sheet on a designer dialog page and writes the
 * copy back only when Apply is called. The constructor copies the report's styles into a
 * StyleSheet taken from a fresh SectionReport, and the list box is kept parallel to that sheet by
 * index. Selecting a style loads its own or inherited values into the editors, and each editor's
 * change handler writes into the selected style and ticks the matching override box.
 * bSkipOverrideProcessing stops that write-back whenever the code fills the editors itself. A
 * nested helper asks GDI for the character sets of the chosen font to fill the script combo, and
 * Apply, export and import all copy styles by name, parent name and Value.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Text;
using Style = GrapeCity.ActiveReports.SectionReportModel.Style;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Callers read the edited copy through GetStyleSheet or push it into the report through Apply;
	/// until then the report itself is untouched.
	/// </summary>
	internal class StyleSettingsSheet : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Preset sizes for the size combo; the combo keeps its default editable style, so other
		/// sizes can be typed and are parsed in cbFontSize_TextChanged.
		/// </summary>
		readonly int [] _fontSizes = new int [] {8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 30, 36, 48};
		
		private System.Windows.Forms.Button btnNewStyle;
		private System.Windows.Forms.Button btnDeleteStyle;
		private System.Windows.Forms.ListBox styleListBox;
		private readonly System.ComponentModel.Container _components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.ComboBox cbFontName;
		private System.Windows.Forms.ComboBox cbFontSize;
		private System.Windows.Forms.ComboBox cbBold;
		private System.Windows.Forms.ComboBox cbHAlign;
		private System.Windows.Forms.ComboBox cbVAlign;
		private System.Windows.Forms.CheckBox ovFontName;
		private System.Windows.Forms.CheckBox ovFontSize;
		private System.Windows.Forms.CheckBox ovBackColor;
		private System.Windows.Forms.CheckBox ovForeColor;
		private System.Windows.Forms.CheckBox ovHAlign;
		private System.Windows.Forms.CheckBox ovVAlign;
		private System.Windows.Forms.ComboBox cbItalic;
		private System.Windows.Forms.ComboBox cbUnderline;
		private System.Windows.Forms.ComboBox cbStrikeThrough;
		/// <summary>
		/// Report whose StyleSheet seeds the working copy and receives it again in Apply.
		/// </summary>
		private readonly SectionReport _report = null;
		private System.Windows.Forms.CheckBox ovFontUnderline;
		private System.Windows.Forms.CheckBox ovFontStrikeThrough;
		private System.Windows.Forms.CheckBox ovFontBold;
		private System.Windows.Forms.CheckBox ovFontItalic;
		private System.Windows.Forms.ComboBox comboBoxScript;
		private System.Windows.Forms.Label labelScript;
		/// <summary>
		/// Working copy that every editor writes to; item i of styleListBox is the name of
		/// _styleSheet[i], so adds and removals must touch both at the same index.
		/// </summary>
		private StyleSheet _styleSheet = null;
		/// <summary>
		/// Character-set bytes in the same order as comboBoxScript's items, so a combo index maps
		/// straight to the byte stored in Style.CharacterSet.
		/// </summary>
		private System.Collections.ArrayList listCharacterSets = null;
		private System.Windows.Forms.Button bExport;
		private System.Windows.Forms.Button bImport;
		/// <summary>
		/// Result of the last FontEnum run for the current font, keyed by character-set byte with
		/// the script name as value.
		/// </summary>
		private Hashtable _characterSets;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private DDColorDropDown backColorDropDownButton;
		private DDColorDropDown foreColorDropDownButton;
		private System.Windows.Forms.TableLayoutPanel mainLayout;
		/// <summary>
		/// Mirrors the override boxes' visibility; it starts true to match the boxes' initial
		/// state, so the constructor's ShowOverrideBoxes(false) really hides them.
		/// </summary>
		private bool _overrideVisible = true;
		/// <summary>
		/// Re-entrancy guard: while true, editor change events only update the display and do not
		/// write into the selected style or tick override boxes.
		/// </summary>
		private bool bSkipOverrideProcessing = false;

		/// <summary>
		/// The report must be sited in a designer, because its Site is used without a null check to
		/// reach the designer host.
		/// </summary>
		public StyleSettingsSheet(SectionReport a)
		{
			_report = a;
			InitializeComponent();

			LocalizeComponent();

			// When the host offers a color editor provider, both color drop-downs share its
			// editor; otherwise they keep their own.
			IDesignerHost host = ((IComponent)_report).Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
			if (host != null)
			{
				IColorEditorProvider colorEditorProvider = host.GetService(typeof (IColorEditorProvider)) as IColorEditorProvider;
				if (colorEditorProvider != null)
				{
					backColorDropDownButton.Editor = foreColorDropDownButton.Editor = colorEditorProvider.Editor;
				}
			}
			
			// Boxes start hidden; the first selection made in FillStyleSheet shows them again if
			// that style has a parent.
			ShowOverrideBoxes(false);
			FillStyleSheet(a);
			// The color handlers are attached only after FillStyleSheet, so the colors set during
			// the first selection cannot reach them.
			foreColorDropDownButton.ColorChanged += new EventHandler(OnItemForeColorChanged);
			backColorDropDownButton.ColorChanged += new EventHandler(OnItemBackColorChanged);
			// Builds the script list for whatever font the first selection put into cbFontName,
			// then selects the style's stored character set in it.
			UpdateComboScripts();
			UpdateScriptSelection();
		}

		private void LocalizeComponent()
		{
     		this.btnNewStyle.Text = Resources.StyleSettingsSheet_btnNewStyleText;
			this.btnDeleteStyle.Text = Resources.StyleSettingsSheet_btnDeleteStyleText;
			this.label1.Text = Resources.StyleSettingsSheet_label1Text;
			this.label2.Text = Resources.StyleSettingsSheet_label2Text;
			this.label3.Text = Resources.StyleSettingsSheet_label3Text;
			this.label4.Text = Resources.StyleSettingsSheet_label4Text;
			this.label5.Text = Resources.StyleSettingsSheet_label5Text;
			this.label6.Text = Resources.StyleSettingsSheet_label6Text;
			this.label7.Text = Resources.StyleSettingsSheet_label7Text;
			this.label8.Text = Resources.StyleSettingsSheet_label8Text;
			this.label9.Text = Resources.StyleSettingsSheet_label9Text;
			this.label10.Text = Resources.StyleSettingsSheet_label10Text;
			this.labelScript.Text = Resources.StyleSettingsSheet_labelScriptText;
			this.bExport.Text = Resources.StyleSettingsSheet_bExportText;
			this.bImport.Text = Resources.StyleSettingsSheet_bImportText;
		}

		/// <summary>
		/// A new SectionReport supplies a StyleSheet instance that is not tied to the edited
		/// report, so edits stay private until Apply.
		/// </summary>
		private static StyleSheet CreateDefaultStyleSheet()
		{
			SectionReport r = new SectionReport();
			return r.StyleSheet;
		}

		public StyleSheet GetStyleSheet()
		{
			return _styleSheet;
		}

		/// <summary>
		/// Replaces the working copy with the styles of the given report and reloads the list box,
		/// which leaves the first style selected.
		/// </summary>
		private void FillStyleSheet(SectionReport a)
		{
			_styleSheet = CreateDefaultStyleSheet();
			// When the source has no styles, the first default style is kept so the sheet and list
			// are never left empty.
			bool preserve = a.StyleSheet.Count == 0;
			// Removes from the end so each removal leaves the lower, still unvisited indices in
			// place.
			for(int index = _styleSheet.Count; index-- > 0;)
				if(!preserve || index != 0)
					_styleSheet.Remove(index);
			
			// Styles are added in source order, so the new style lands at index i and the
			// following Value copy hits the right entry.
			for (int i = 0;i<a.StyleSheet.Count;i++)
			{
				Style s = a.StyleSheet[i];
				if (s.Parent==null)
				{
					_styleSheet.Add (s.Name);
				}
				else
				{
					_styleSheet.Add (s.Name, s.Parent.Name);
				}
				// Copying Value carries over every property the style sets, on top of the name and
				// parent relationship.
				_styleSheet[i].Value = s.Value;
			}
			
			// Font names come from the installed families; cbFontName is a drop-down list, so only
			// these names can be chosen.
			foreach(FontFamily ff in FontFamily.Families)
				cbFontName.Items.Add(ff.Name);
			
			foreach (int n in _fontSizes)
				cbFontSize.Items.Add(n);
			
			// Setting SelectedIndex to 0 raises styleListBox_SelectedIndexChanged, which loads the
			// first style into the editors.
			styleListBox.Items.Clear();
			for (int i=0;i<_styleSheet.Count;i++)
			{
				styleListBox.Items.Add(_styleSheet[i].Name);
			}
			if (_styleSheet.Count!=0)
			{
				styleListBox.SelectedIndex = 0;
			}

		}

        /// <summary>
        /// Rebuilds the script combo and listCharacterSets together from a fresh enumeration of the
        /// font shown in cbFontName, so the two stay aligned index for index.
        /// </summary>
        private void UpdateComboScripts()
        {
            comboBoxScript.Items.Clear();
            FontEnum fe = new FontEnum();
            fe.Perform(cbFontName.Text, out _characterSets);

            listCharacterSets = new ArrayList();
            // Keys are boxed bytes put in by FontEnum.CallbackFunc, which is why the loop variable
            // can be typed byte.
            foreach (byte key in _characterSets.Keys)
            {
                comboBoxScript.Items.Add(_characterSets[key]);
                listCharacterSets.Add(key);
            }
        }

        /// <summary>
        /// Selects the stored character set of the current style in the script combo, or the
        /// default byte 1 when none is stored.
        /// </summary>
        private void UpdateScriptSelection()
        {            
            byte charSet = 1;

            if (styleListBox.SelectedIndex >= 0)
            {
                Style s = _styleSheet[styleListBox.SelectedIndex];
                if (s != null && s.CharacterSet != null)
                    charSet = (byte)s.CharacterSet;
            }

            int jEnum = 0;
            int jCombo = 0;
            // Walks the same Hashtable, unchanged since UpdateComboScripts, so its key order
            // matches the combo's item order; for example keys enumerating as 0, 204, 238 with a
            // stored 204 give jCombo 1, and a byte not found leaves jCombo at 0.
            foreach (byte key in _characterSets.Keys)
            {
                if (charSet == key)
                {
                    jCombo = jEnum;
                }
                jEnum++;
            }
            // A font that reported no character sets (off Windows, where they cannot be
            // enumerated) leaves the combo empty and unselected.
            if (comboBoxScript.Items.Count > 0)
                comboBoxScript.SelectedIndex = jCombo;
        }

		protected override void Dispose( bool a )
		{
			if( a )
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose (a);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleSettingsSheet));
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
            this.mainLayout.SetColumnSpan(this.styleListBox, 2);
            resources.ApplyResources(this.styleListBox, "styleListBox");
            this.styleListBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.styleListBox.Name = "styleListBox";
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
            this.mainLayout.SetColumnSpan(this.bExport, 2);
            this.bExport.Name = "bExport";
            this.bExport.UseVisualStyleBackColor = true;
            this.bExport.Click += new System.EventHandler(this.bExport_Click);
            // 
            // bImport
            // 
            resources.ApplyResources(this.bImport, "bImport");
            this.mainLayout.SetColumnSpan(this.bImport, 2);
            this.bImport.Name = "bImport";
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
            // StyleSettingsSheet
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
		/// Shows or hides all ten override check boxes at once, suspending layout so the table is
		/// laid out only one time.
		/// </summary>
		private void ShowOverrideBoxes(bool a)
		{
			// Skipping unchanged states avoids a layout pass on each selection change.
			if (a == _overrideVisible)
				return;

			SuspendLayout();
			ovFontName.Visible = ovFontSize.Visible = ovFontBold.Visible = ovFontUnderline.Visible = ovFontStrikeThrough.Visible =
				ovBackColor.Visible = ovFontItalic.Visible = ovForeColor.Visible = ovHAlign.Visible = ovVAlign.Visible = a;			
			ResumeLayout(true);
			_overrideVisible = a;
		}

		/// <summary>
		/// Loads the selected style into every editor, showing the parent's value wherever the
		/// style sets none, and ticks an override box only where the style holds its own value.
		/// </summary>
		private void styleListBox_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (styleListBox.SelectedIndex == -1)
				return;
			// Every control assignment below raises a change event; the flag keeps those handlers
			// from writing back or ticking boxes.
			bSkipOverrideProcessing = true;
			Style s = _styleSheet[styleListBox.SelectedIndex];
			ShowOverrideBoxes(s.Parent != null);
			// Font names are stored wrapped in double quotes; the quotes are stripped for display
			// and added back in cbFontName_TextChanged.
			string fontName = s.FontName as string;
			string parentFontName = s.Parent?.FontName as string;
			if (fontName==null)
			{
				fontName = parentFontName;
			}
			string fontN = fontName;
			if (fontN != null)
			{
				if (fontN.StartsWith("\"")) fontN = fontN.Substring(1, fontN.Length - 1);
				if (fontN.EndsWith("\"")) fontN = fontN.Substring(0, fontN.Length - 1);
			}
			cbFontName.Text = fontN;
			// Ticked when the style holds a font name of its own that differs from the parent's.
			ovFontName.Checked = fontName != parentFontName;
			
			// Size falls back first to the parent's size and then to 10.
			ovFontSize.Checked = s.FontSize!=null;
			if (s.FontSize!=null)
			{
				float fsize = (float)s.FontSize;
				cbFontSize.Text = fsize.ToString();
			}
			else if (s.Parent!=null && s.Parent.FontSize!=null)
			{
				cbFontSize.Text = ((float)s.Parent.FontSize).ToString();
			}
			else
			{
				// Assigning Text raises cbFontSize_TextChanged, which the flag turns into a no-op
				// here.
				cbFontSize.Text = "10";
			}
			
			ovFontBold.Checked = s.FontBold!=null;
			bool fontB = false;
			if (s.FontBold!=null) fontB = (bool)s.FontBold;
			else if (s.Parent!=null) 
			{
				if (s.Parent.FontBold==null)
					fontB = false;
				else
					fontB = (bool)s.Parent.FontBold;
			}
			// In the true/false combos index 0 means true and index 1 means false, matching the
			// SelectedIndex == 0 tests in their change handlers.
			cbBold.SelectedIndex = fontB ? 0 : 1;

			
			ovFontUnderline.Checked = s.FontUnderline!=null;
			bool fUnder = false;
			if (s.FontUnderline!=null)
				fUnder = (bool)s.FontUnderline;
			else if (s.Parent!=null)
			{
				fUnder = s.Parent.FontUnderline!=null && (bool)s.Parent.FontUnderline;
			}
			cbUnderline.SelectedIndex = fUnder ? 0 : 1;

			
			ovFontStrikeThrough.Checked = s.FontStrikeThrough!=null;
			bool fStrike = false;
			if (s.FontStrikeThrough!=null)
				fStrike = (bool)s.FontStrikeThrough;
			else if (s.Parent!=null)
			{
				fStrike = s.Parent.FontStrikeThrough!=null && (bool)s.Parent.FontStrikeThrough;
			}
			cbStrikeThrough.SelectedIndex = fStrike ? 0 : 1;

			
			ovFontItalic.Checked = s.FontItalic!=null;
			bool fItem = false;
			if (s.FontItalic!=null)
				fItem = (bool)s.FontItalic;
			else if (s.Parent!=null)
			{
				fItem = s.Parent.FontItalic!=null && (bool)s.Parent.FontItalic;
			}
			cbItalic.SelectedIndex = fItem ? 0 : 1;
			
			ovBackColor.Checked = s.BackColor != null;
			if (s.BackColor!=null)
			{
				backColorDropDownButton.Color = (Color)s.BackColor;
			}
			else if (s.Parent!=null)
			{
				if (s.Parent.BackColor!=null)
					backColorDropDownButton.Color = (Color)s.Parent.BackColor;
				else backColorDropDownButton.Color = Color.Empty;
			}
			else backColorDropDownButton.Color = Color.Empty;

			ovForeColor.Checked = s.ForeColor != null;
			if (s.ForeColor!=null)
			{
				foreColorDropDownButton.Color = (Color)s.ForeColor;
			}
			else if (s.Parent!=null)
			{
				if (s.Parent.ForeColor!=null)
					foreColorDropDownButton.Color = (Color)s.Parent.ForeColor;
				else foreColorDropDownButton.Color = Color.Empty;
			}
			else foreColorDropDownButton.Color = Color.Empty;

			ovHAlign.Checked = s.Alignment!=null;
			if (s.Alignment!=null)
			{
				// The enum value is used directly as the item index, so the item order must follow
				// the enum's numeric order, as in cbHAlign_SelectedIndexChanged.
				cbHAlign.SelectedIndex = (byte) s.Alignment;
			}
			else if (s.Parent!=null)
			{
				// When neither the child nor the parent sets an alignment, the first item is shown.
				if (s.Parent.Alignment!=null)
					cbHAlign.SelectedIndex = (byte) s.Parent.Alignment;
				else cbHAlign.SelectedIndex = 0;
			}
			else
			{
				cbHAlign.SelectedIndex = 0;
			}
			
			ovVAlign.Checked = s.VerticalAlignment!=null;
			if (s.VerticalAlignment!=null)
			{
				cbVAlign.SelectedIndex = (byte) s.VerticalAlignment;
			}
			else if (s.Parent!=null)
			{
				if (s.Parent.VerticalAlignment!=null)
					cbVAlign.SelectedIndex = (byte) s.Parent.VerticalAlignment;
				else cbVAlign.SelectedIndex = 0;
			}
			else
			{
				cbVAlign.SelectedIndex = 0;
			}
			// The first style cannot be deleted, which keeps the sheet from becoming empty.
			btnDeleteStyle.Enabled = styleListBox.SelectedIndex!=0;

			// Runs last so the script list reflects the font name set above and the style's stored
			// character set is then selected in it.
			UpdateComboScripts();
			UpdateScriptSelection();
			bSkipOverrideProcessing = false;
		}


		/// <summary>
		/// Handles all ten override boxes. Unticking one drops the style's own value so it inherits
		/// from the parent again, and shows the parent's value in the editor.
		/// </summary>
		private void OverrideCheckedChanged(object a, System.EventArgs b)
		{
			System.Windows.Forms.CheckBox cb = (System.Windows.Forms.CheckBox) a;

			// An unticked box is disabled, so the user cannot tick it back directly; it is ticked
			// and re-enabled when the user edits the matching value.
			cb.Enabled = cb.Checked;
			if (!cb.Checked)
			{
				if (!bSkipOverrideProcessing)
				{
					if (styleListBox.SelectedIndex!=-1)
					{
						Style s = _styleSheet[styleListBox.SelectedIndex];
						if (cb.Equals(ovFontName))
						{
							// Parent is dereferenced without a check because the boxes are only
							// shown for styles that have a parent; the font name takes the
							// parent's name rather than null.
							s.FontName = s.Parent.FontName;
							bSkipOverrideProcessing = true;
							cbFontName.Text = (string) s.Parent.FontName;
							bSkipOverrideProcessing = false;

						}
						if (cb.Equals(ovFontSize))
						{
							s.FontSize = null;
							bSkipOverrideProcessing = true;
							// A parent without a size shows 10, as a root style without one does.
							cbFontSize.Text = s.Parent.FontSize != null ? ((float) s.Parent.FontSize).ToString() : "10";
							bSkipOverrideProcessing = false;

						}
						if (cb.Equals(ovFontBold))
						{
							s.FontBold = null;
							bSkipOverrideProcessing = true;
							cbBold.SelectedIndex = s.Parent.FontBold != null && (bool) s.Parent.FontBold ? 0 : 1;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovFontItalic))
						{
							s.FontItalic = null;
							bSkipOverrideProcessing = true;
							cbItalic.SelectedIndex = s.Parent.FontItalic != null && (bool) s.Parent.FontItalic ? 0 : 1;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovFontUnderline))
						{
							s.FontUnderline = null;
							bSkipOverrideProcessing = true;
							cbUnderline.SelectedIndex = s.Parent.FontUnderline != null && (bool) s.Parent.FontUnderline ? 0 : 1;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovFontStrikeThrough))
						{
							s.FontStrikeThrough = null;
							bSkipOverrideProcessing = true;
							cbStrikeThrough.SelectedIndex = s.Parent.FontStrikeThrough != null && (bool) s.Parent.FontStrikeThrough ? 0 : 1;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovForeColor))
						{
							s.ForeColor = null; 
							bSkipOverrideProcessing = true; 
							if (s.Parent.ForeColor == null)
								foreColorDropDownButton.Color = Color.Empty;
							else
								foreColorDropDownButton.Color = (Color) s.Parent.ForeColor;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovBackColor))
						{
							s.BackColor = null; 
							bSkipOverrideProcessing = true;
							if (s.Parent.BackColor == null)
								backColorDropDownButton.Color = Color.Empty;
							else
								backColorDropDownButton.Color = (Color) s.Parent.BackColor;
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovHAlign))
						{
							s.Alignment = null;
							bSkipOverrideProcessing = true;
							switch (s.Parent.Alignment==null ? GrapeCity.ActiveReports.Drawing.TextAlignment.Left : (GrapeCity.ActiveReports.Drawing.TextAlignment) s.Parent.Alignment)
							{
								case GrapeCity.ActiveReports.Drawing.TextAlignment.Left:
									cbHAlign.SelectedIndex = 0;
									break;
								case GrapeCity.ActiveReports.Drawing.TextAlignment.Center:
									cbHAlign.SelectedIndex = 1;
									break;
								case GrapeCity.ActiveReports.Drawing.TextAlignment.Right:
									cbHAlign.SelectedIndex = 2;
									break;
								case GrapeCity.ActiveReports.Drawing.TextAlignment.Justify:
									cbHAlign.SelectedIndex = 3;
									break;
							}
							bSkipOverrideProcessing = false;
						}
						if (cb.Equals(ovVAlign))
						{
							s.VerticalAlignment = null;
							bSkipOverrideProcessing = true;
							switch (s.Parent.VerticalAlignment==null ? GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Top : (GrapeCity.ActiveReports.Drawing.VerticalTextAlignment) s.Parent.VerticalAlignment)
							{
								case GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Top:
									cbVAlign.SelectedIndex = 0;
									break;
								case GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Middle:
									cbVAlign.SelectedIndex = 1;
									break;
								case GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Bottom:
									cbVAlign.SelectedIndex = 2;
									break;
							}
							bSkipOverrideProcessing = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the chosen font in quotes, for example My Font becomes "My Font", and ticks its
		/// override box. On any font change the script list is rebuilt; when the user made the
		/// change, selecting its first entry runs comboBoxScript_SelectedIndexChanged and stores
		/// that character set in the style.
		/// </summary>
		private void cbFontName_TextChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				string fontName = cbFontName.Text;
				if (!fontName.StartsWith("\"")) fontName = "\"" + fontName;
				if (!fontName.EndsWith("\"")) fontName = fontName + "\"";
				s.FontName = fontName;
				if (_overrideVisible) ovFontName.Checked = true;
			}
            UpdateComboScripts();
            if (comboBoxScript.Items.Count > 0)
                comboBoxScript.SelectedIndex = 0;
		}

		/// <summary>
		/// Parses the typed size with the current culture, for example 12.5 gives 12.5; text that
		/// fails to parse restores the previous size, but the override box is still ticked.
		/// </summary>
		private void cbFontSize_TextChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				object backupf = s.FontSize;
				try
				{
					s.FontSize = float.Parse(cbFontSize.Text);
				}
				catch (Exception)
				{
					s.FontSize = backupf;
				}
				if (_overrideVisible) ovFontSize.Checked = true;
			}
		}

		private void cbBold_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				// Index 0 stores true and index 1 false; a stored false value still counts as an
				// override of the parent.
				s.FontBold = cbBold.SelectedIndex==0;
				if (_overrideVisible) ovFontBold.Checked = true;
			}
		}

		private void cbItalic_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				s.FontItalic = cbItalic.SelectedIndex==0;
				if (_overrideVisible) ovFontItalic.Checked = true;
			}
		}

		private void fontUnderline_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				s.FontUnderline = cbUnderline.SelectedIndex==0;
				if (_overrideVisible) ovFontUnderline.Checked = true;
			}
		}

		private void fontStrikeThrough_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				s.FontStrikeThrough = cbStrikeThrough.SelectedIndex==0;
				if (_overrideVisible) ovFontStrikeThrough.Checked = true;
			}
		}

		private void OnItemForeColorChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				// The drop-down's color, including Color.Empty, is stored as the style's own
				// value.
				s.ForeColor = foreColorDropDownButton.Color;
				if (_overrideVisible) ovForeColor.Checked = true;
			}
		}

		private void OnItemBackColorChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				s.BackColor = backColorDropDownButton.Color;
				if (_overrideVisible) ovBackColor.Checked = true;
			}
		}

		private void cbHAlign_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				// Item indexes 0 to 3 map to Left, Center, Right and Justify; any other index
				// stores nothing but still ticks the box.
				switch (cbHAlign.SelectedIndex)
				{
					case 0:s.Alignment = GrapeCity.ActiveReports.Drawing.TextAlignment.Left;break;
					case 1:s.Alignment = GrapeCity.ActiveReports.Drawing.TextAlignment.Center;break;
					case 2:s.Alignment = GrapeCity.ActiveReports.Drawing.TextAlignment.Right;break;
					case 3:s.Alignment = GrapeCity.ActiveReports.Drawing.TextAlignment.Justify;break;
				}
				if (_overrideVisible) 
					ovHAlign.Checked = true;
			}
		}

		private void cbVAlign_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (!bSkipOverrideProcessing)
			{
				Style s = _styleSheet[styleListBox.SelectedIndex];
				switch (cbVAlign.SelectedIndex)
				{
					case 0: s.VerticalAlignment = GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Top; break;
					case 1: s.VerticalAlignment = GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Middle; break;
					case 2: s.VerticalAlignment = GrapeCity.ActiveReports.Drawing.VerticalTextAlignment.Bottom; break;
				}
				if (_overrideVisible) ovVAlign.Checked = true;
			}
		}

		/// <summary>
		/// Removes the selected style from the sheet and the list at the same index, then selects
		/// the item that moved into its place or the new last item; deleting index 2 of three
		/// selects index 1.
		/// </summary>
		private void btnDeleteStyle_Click(object a, System.EventArgs b)
		{
			int selIndex = styleListBox.SelectedIndex;
			_styleSheet.Remove(selIndex);
			styleListBox.Items.RemoveAt(selIndex);
			if (selIndex>=styleListBox.Items.Count)
			{
				styleListBox.SelectedIndex = styleListBox.Items.Count-1;
			}
			else
			{
				styleListBox.SelectedIndex = selIndex;
			}
			
		}

		/// <summary>
		/// Adds a style named in NewStyleDialog, with its parent when one was chosen, then selects
		/// it so its values load into the editors.
		/// </summary>
		private void btnNewStyle_Click(object a, System.EventArgs b)
		{
			NewStyleDialog dlg = new NewStyleDialog(_styleSheet);
			dlg.ShowDialog(this);
			if (dlg.StyleName != null)
			{
				try
				{
					// If Add throws, the exception is swallowed before the list item is added, so
					// the list and sheet stay parallel.
					if (dlg.ParentStyleName != null)
					{
						_styleSheet.Add(dlg.StyleName, dlg.ParentStyleName);
					}
					else
					{
						_styleSheet.Add(dlg.StyleName);
					}
					int index = styleListBox.Items.Add(dlg.StyleName);
					styleListBox.SelectedIndex = index;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Replaces the report's styles with the working copy inside change notifications for its
		/// StyleSheet property, so the designer sees one change.
		/// </summary>
		public bool Apply(IComponentChangeService a)
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(_report)["StyleSheet"];
			if (a != null)
			{
				// The change service is optional; without one the copy still happens but no
				// notifications are raised.
				a.OnComponentChanging(_report, descriptor);
			}
			try
			{
				// Clears from the end so each Remove leaves the lower indices in place.
				int index = _report.StyleSheet.Count;
				while( --index >= 0 )
					_report.StyleSheet.Remove( index );
				int count = _styleSheet.Count;
				for (int i = 0; i< count; i++)
				{
					if (_styleSheet[i].Parent == null)
					{
						_report.StyleSheet.Add(_styleSheet[i].Name);
					}
					else
					{
						_report.StyleSheet.Add(_styleSheet[i].Name, _styleSheet[i].Parent.Name);
					}
					// The new style sits at index i because the report's sheet was emptied first.
					_report.StyleSheet[i].Value = _styleSheet[i].Value;
				}
			}
			finally
			{
				// In finally so the changed notification pairs with the changing one even when
				// copying throws.
				if (a != null)
				{
					a.OnComponentChanged(_report, descriptor, null, null);
				}
			}
			// Returns true whenever it completes; exceptions from copying pass to the caller after
			// the changed notification.
			_report.InvalidateStyles();
			return true;
		}

		private void comboBoxScript_SelectedIndexChanged(object a, System.EventArgs b)
		{
            // Skip the handler when the selection was set by code
			if (!bSkipOverrideProcessing)
			{
				if (comboBoxScript.SelectedIndex >= 0) // SelectedIndex = -1 indicator of empty list
				{
					// Only a selection made by the user reaches here; the combo index picks the
					// byte at the same position in listCharacterSets.
					if (styleListBox.SelectedIndex >= 0)
						_styleSheet[styleListBox.SelectedIndex].CharacterSet = 	listCharacterSets[comboBoxScript.SelectedIndex];
				}
			}
		}	

		/// <summary>
		/// Builds a throwaway report whose default styles are removed, copies the working styles
		/// into it by name, parent name and Value, and saves them with SaveStyles.
		/// </summary>
		private void bExport_Click(object a, System.EventArgs b)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.Filter = CommonResources.InsertStyleDialogFilter;
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.OverwritePrompt = true;

			if (DialogResult.OK == saveFileDialog.ShowDialog())
			{
				SectionReport report = new SectionReport();
				while (report.StyleSheet.Count > 0)
					report.StyleSheet.Remove(0);

				for (int i = 0; i< _styleSheet.Count; i++)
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

				report.SaveStyles(saveFileDialog.FileName);
			}
		}

		/// <summary>
		/// After the user confirms, loads styles from a file into a throwaway report and replaces
		/// the working copy with them; the edited report changes only on Apply.
		/// </summary>
		private void bImport_Click(object a, System.EventArgs b)
		{
			if (DialogResult.Yes != 
				MessageBox.Show(this, 
				CommonResources.InsertStyleText, 
				CommonResources.WarningCaption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning))
				return;

			using(OpenFileDialog openFileDialog1 = new OpenFileDialog())
			{
				openFileDialog1.Filter = CommonResources.InsertStyleDialogFilter;
				openFileDialog1.FilterIndex = 1;
				openFileDialog1.CheckFileExists = true;

				if (DialogResult.OK == openFileDialog1.ShowDialog(this))
				{
					SectionReport report = new SectionReport();
					try
					{
						report.LoadStyles(openFileDialog1.FileName);
						// FillStyleSheet runs only after LoadStyles succeeds, so a file that fails
						// to load leaves the working copy as it was.
						FillStyleSheet(report);
					}
					catch (Exception ex)
					{
						// Load errors are shown as warnings with the exception's message and are
						// not rethrown.
						MessageBox.Show(this, ex.Message, 
							CommonResources.WarningCaption,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
				}
			}
		}

        /// <summary>
        /// Lists the character sets a named font face supports by running GDI's EnumFontFamiliesEx
        /// on a device context taken from a small bitmap.
        /// </summary>
        private class FontEnum
        {
            // bizarre but true - the only data-structures are passed by reference
            [StructLayout(LayoutKind.Sequential)]
            private class LogFont
            {
                /// <summary>
                /// Fields follow the Win32 LOGFONT layout in order; the sequential layout lets the
                /// class be marshaled as that structure.
                /// </summary>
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
            }

            /// <summary>
            /// Mirrors ENUMLOGFONTEX: the LOGFONT, then a 64-character full name, 32 bytes of style
            /// name and 32 bytes of script name.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private class ENUMLOGFONTEX
            {
                internal LogFont elfLogFont;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                internal string elfFullName = "";
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
                internal byte[] elfStyle;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
                internal byte[] elfScript;
            }

            /// <summary>
            /// Callback signature for the enumeration; a nonzero return asks GDI to go on.
            /// </summary>
            delegate int FONTENUMPROC(ENUMLOGFONTEX lpelf, int nType, int nFontType, int lparam);

            /// <summary>
            /// CharSet.Ansi binds the ANSI form of the function, so the string fields marshal as
            /// single-byte characters as in the ANSI structures.
            /// </summary>
            [DllImport("gdi32", EntryPoint = "EnumFontFamiliesEx", CharSet = CharSet.Ansi,
              SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            static extern int EnumFontFamiliesEx(IntPtr hdc, [MarshalAs(UnmanagedType.LPStruct)] LogFont lpLogfont, FONTENUMPROC lpIncFunt, int lParam,
            int dwReserved);

            Hashtable _characterSets;
            /// <summary>
            /// Returns a new table for each call; an unknown face or a failed enumeration yields an
            /// empty table rather than null.
            /// </summary>
            public void Perform(string fontName, out Hashtable chSets)
            {
                using (Bitmap bmp = new Bitmap(10, 10))
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    // The device context comes from an in-memory bitmap and is released before the
                    // Graphics object is disposed, also when the enumeration fails.
                    IntPtr hdc = gr.GetHdc();
                    _characterSets = new Hashtable();
                    LogFont lf = new LogFont();
                    lf.lfCharSet = 1;
                    lf.lfFaceName = fontName;

                    // EnumFontFamiliesEx calls CallbackFunc once per face/charset pair; with
                    // lfCharSet 1 it enumerates every character set the named face supports, so
                    // the hashtable ends up keyed by charset byte with the script name as value.
                    // Returning 1 from the callback keeps enumeration going. Off Windows gdi32 (Mono's
                    // libgdiplus) has no font enumeration: the table stays empty, as for an unknown face.
                    try
                    {
                        EnumFontFamiliesEx(hdc, lf, new FONTENUMPROC(CallbackFunc), 0, 0);
                    }
                    catch (EntryPointNotFoundException)
                    {
                    }
                    finally
                    {
                        gr.ReleaseHdc(hdc);
                    }
                }

                // Handed out after the device context is released and the bitmap is disposed,
                // since the callbacks have finished by then.
                chSets = _characterSets;
            }

            /// <summary>
            /// Called synchronously by EnumFontFamiliesEx for each match; a character set reported
            /// more than once keeps only the last script name.
            /// </summary>
            private int CallbackFunc(ENUMLOGFONTEX lpelf, int nType, int nFontType, int lparam)
            {
                // The 32 script bytes are decoded with the system's default ANSI code page,
                // matching the ANSI form of the call.
                string scriptName = new string(Encoding.Default.GetChars(lpelf.elfScript));
                _characterSets[lpelf.elfLogFont.lfCharSet] = scriptName;
                return 1;
            }
        }
	}

	
}
