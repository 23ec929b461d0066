/*
 * A settings page that loads designer preferences from DesignSettings into its controls and writes
 * them back on request. The preferences cover grid display and style, snapping, dimension helper
 * lines, grid spacing, measurement units, preview page count and the delete prompt. On Load the
 * controls are filled and the dirty flag is cleared. Every edit handler sets the flag, and Apply
 * writes the values back only while it is set, returning whether it did.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal class GridSettingsSheet : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox chkShowGrid;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbUnits;
		/// <summary>
		/// Set by every change handler, cleared at the end of Load, and checked first by Apply.
		/// </summary>
		private bool _isDirty;
		private readonly System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckBox _cbDeletePrompt;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown spinPreviewPages;
		private System.Windows.Forms.GroupBox gbxLayoutMode;
		private System.Windows.Forms.NumericUpDown spinGridRow;
		private System.Windows.Forms.NumericUpDown spinGridCol;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.Label snapLinesLabel1;
		private System.Windows.Forms.CheckBox cbSnapLines;
		private System.Windows.Forms.CheckBox cbSnapGrid;
		private System.Windows.Forms.CheckBox checkBoxDimLines;
		private System.Windows.Forms.GroupBox _gridModeGroupBox;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton1;

		public GridSettingsSheet()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the controls exist, and so its texts and unit
			// items replace the ones the resource manager applied.
			LocalizeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		private void LocalizeComponent()
		{
			label1.Text = Resources.GridSettingsSheet_label1Text;
			label2.Text = Resources.GridSettingsSheet_label2Text;
			label3.Text = Resources.GridSettingsSheet_label3Text;
			label4.Text = Resources.GridSettingsSheet_label4Text;

			chkShowGrid.Text = Resources.GridSettingsSheet_chkShowGridText;
			_cbDeletePrompt.Text = Resources.GridSettingsSheet_cbDeletePromptText;
			radioButton1.Text = Resources.GridSettingsSheet_radioButton1Text;
			radioButton2.Text = Resources.GridSettingsSheet_radioButton2Text;
			_gridModeGroupBox.Text = Resources.GridSettingsSheet_gridModeGroupBoxText;

			cbSnapLines.Text = Resources.GridSettingsSheet_cbSnapLinesText;
			checkBoxDimLines.Text = Resources.GridSettingsSheet_checkBoxDimLinesText;
			cbSnapGrid.Text = Resources.GridSettingsSheet_cbSnapGridText;
			gbxLayoutMode.Text = Resources.GridSettingsSheet_gbxLayoutModeText;

			checkBox2.Text = Resources.GridSettingsSheet_checkBox2Text;
			snapLinesLabel1.Text = Resources.GridSettingsSheet_snapLinesLabel1Text;

			// Cleared first so the two unit items are not added twice. Index 0 means inches and
			// index 1 means metric in both Load and Apply.
			cbUnits.Items.Clear();
			cbUnits.Items.AddRange(new object[] {
				Resources.cbUnits_Items,
				Resources.cbUnits_Items1});
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridSettingsSheet));
			this.chkShowGrid = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbUnits = new System.Windows.Forms.ComboBox();
			this._cbDeletePrompt = new System.Windows.Forms.CheckBox();
			this.spinPreviewPages = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.gbxLayoutMode = new System.Windows.Forms.GroupBox();
			this._gridModeGroupBox = new System.Windows.Forms.GroupBox();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.cbSnapLines = new System.Windows.Forms.CheckBox();
			this.checkBoxDimLines = new System.Windows.Forms.CheckBox();
			this.cbSnapGrid = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.spinGridRow = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.spinGridCol = new System.Windows.Forms.NumericUpDown();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.snapLinesLabel1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.spinPreviewPages)).BeginInit();
			this.gbxLayoutMode.SuspendLayout();
			this._gridModeGroupBox.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinGridRow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinGridCol)).BeginInit();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkShowGrid
			// 
			resources.ApplyResources(this.chkShowGrid, "chkShowGrid");
			this.chkShowGrid.Name = "chkShowGrid";
			this.chkShowGrid.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cbUnits
			// 
			this.cbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbUnits, "cbUnits");
			this.cbUnits.Items.AddRange(new object[] {
            resources.GetString("cbUnits.Items"),
            resources.GetString("cbUnits.Items1")});
			this.cbUnits.Name = "cbUnits";
			this.cbUnits.SelectedIndexChanged += new System.EventHandler(this.UnitsChanged);
			// 
			// _cbDeletePrompt
			// 
			resources.ApplyResources(this._cbDeletePrompt, "_cbDeletePrompt");
			this.tableLayoutPanel2.SetColumnSpan(this._cbDeletePrompt, 2);
			this._cbDeletePrompt.Name = "_cbDeletePrompt";
			this._cbDeletePrompt.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// spinPreviewPages
			// 
			resources.ApplyResources(this.spinPreviewPages, "spinPreviewPages");
			this.spinPreviewPages.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.spinPreviewPages.Name = "spinPreviewPages";
			this.spinPreviewPages.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.spinPreviewPages.ValueChanged += new System.EventHandler(this.spinPreviewPages_ValueChanged);
			this.spinPreviewPages.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.spinPreviewPages_KeyPress);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// gbxLayoutMode
			// 
			resources.ApplyResources(this.gbxLayoutMode, "gbxLayoutMode");
			this.gbxLayoutMode.Controls.Add(this.tableLayoutPanel1);
			this.gbxLayoutMode.Name = "gbxLayoutMode";
			this.gbxLayoutMode.TabStop = false;
			// 
			// _gridModeGroupBox
			// 
			this._gridModeGroupBox.Controls.Add(this.radioButton2);
			this._gridModeGroupBox.Controls.Add(this.radioButton1);
			resources.ApplyResources(this._gridModeGroupBox, "_gridModeGroupBox");
			this._gridModeGroupBox.Name = "_gridModeGroupBox";
			this.tableLayoutPanel1.SetRowSpan(this._gridModeGroupBox, 5);
			this._gridModeGroupBox.TabStop = false;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// cbSnapLines
			// 
			resources.ApplyResources(this.cbSnapLines, "cbSnapLines");
			this.cbSnapLines.Name = "cbSnapLines";
			this.cbSnapLines.UseVisualStyleBackColor = true;
			this.cbSnapLines.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// checkBoxDimLines
			// 
			resources.ApplyResources(this.checkBoxDimLines, "checkBoxDimLines");
			this.checkBoxDimLines.Name = "checkBoxDimLines";
			this.checkBoxDimLines.UseVisualStyleBackColor = true;
			this.checkBoxDimLines.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// cbSnapGrid
			// 
			resources.ApplyResources(this.cbSnapGrid, "cbSnapGrid");
			this.cbSnapGrid.Name = "cbSnapGrid";
			this.cbSnapGrid.UseVisualStyleBackColor = true;
			this.cbSnapGrid.CheckedChanged += new System.EventHandler(this.SetDirty);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._gridModeGroupBox, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.cbSnapLines, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.spinGridRow, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.cbSnapGrid, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.checkBoxDimLines, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.spinGridCol, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.chkShowGrid, 0, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// spinGridRow
			// 
			resources.ApplyResources(this.spinGridRow, "spinGridRow");
			this.spinGridRow.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinGridRow.Name = "spinGridRow";
			this.spinGridRow.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinGridRow.ValueChanged += new System.EventHandler(this.SetDirty);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// spinGridCol
			// 
			resources.ApplyResources(this.spinGridCol, "spinGridCol");
			this.spinGridCol.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinGridCol.Name = "spinGridCol";
			this.spinGridCol.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinGridCol.ValueChanged += new System.EventHandler(this.SetDirty);
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._cbDeletePrompt, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.label3, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.spinPreviewPages, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.cbUnits, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.label4, 0, 2);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// checkBox2
			// 
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			// 
			// snapLinesLabel1
			// 
			resources.ApplyResources(this.snapLinesLabel1, "snapLinesLabel1");
			this.snapLinesLabel1.Name = "snapLinesLabel1";
			// 
			// GridSettingsSheet
			// 
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.gbxLayoutMode);
			this.Name = "GridSettingsSheet";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.GridSettingsSheet_Load);
			((System.ComponentModel.ISupportInitialize)(this.spinPreviewPages)).EndInit();
			this.gbxLayoutMode.ResumeLayout(false);
			this.gbxLayoutMode.PerformLayout();
			this._gridModeGroupBox.ResumeLayout(false);
			this._gridModeGroupBox.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinGridRow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinGridCol)).EndInit();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void GridSettingsSheet_Load(object sender, System.EventArgs e)
		{
			chkShowGrid.Checked = DesignSettings.DrawGrid;
			// If GridMode is neither Dots nor Lines, neither radio button is checked, and a later
			// Apply stores Lines.
			radioButton1.Checked = DesignSettings.GridMode == GridMode.Dots;
			radioButton2.Checked = DesignSettings.GridMode == GridMode.Lines;
			cbSnapGrid.Checked = (DesignSettings.LayoutMode & LayoutMode.SnapGrid) != 0;
			cbSnapLines.Checked = (DesignSettings.LayoutMode & LayoutMode.SnapLines) != 0;
			checkBoxDimLines.Checked = (DesignSettings.LayoutMode & LayoutMode.DimHelperLines) != 0;

			// Any unit other than Inches selects index 1, so a later Apply stores Metric.
			cbUnits.SelectedIndex = DesignSettings.DesignUnits == MeasurementUnits.Inches ? 0 : 1;
			_cbDeletePrompt.Checked = DesignSettings.PromptUser;
			UpdateSpinButtons();
			// Reset last because the assignments above fire CheckedChanged, ValueChanged and
			// SelectedIndexChanged, which all set the flag.
			_isDirty = false;
		}

		void UpdateSpinButtons()
		{
			int x = DesignSettings.GridX;
			int y = DesignSettings.GridY;

			// NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside the
			// control's Minimum and Maximum. The grid spinners have a minimum of 1, and the
			// preview spinner has a maximum of 10000.
			spinGridCol.Value = x;
			spinGridRow.Value = y;
			spinPreviewPages.Value = DesignSettings.PreviewPages;
		}

		public bool Apply()
		{
			// Returns false without writing anything when no control has changed since Load.
			if (!_isDirty)
			{
				return false;
			}

			var mode = LayoutMode.None;
			if (cbSnapGrid.Checked)
			{
				mode |= LayoutMode.SnapGrid;
			}
			if (cbSnapLines.Checked)
			{
				mode |= LayoutMode.SnapLines;
			}
			if (checkBoxDimLines.Checked)
			{
				mode |= LayoutMode.DimHelperLines;
			}
			// Replaces only the three flags this page edits and keeps any others. For example, if
			// the stored mode is SnapGrid plus another flag and only SnapLines is checked, the
			// result is SnapLines plus that other flag.
			DesignSettings.LayoutMode = mode | (DesignSettings.LayoutMode & ~(LayoutMode.SnapGrid | LayoutMode.SnapLines | LayoutMode.DimHelperLines));

			// The grid is drawn only when the checkbox is both enabled and checked.
			DesignSettings.DrawGrid = chkShowGrid.Enabled && chkShowGrid.Checked;
			DesignSettings.GridMode = radioButton1.Checked ? GridMode.Dots : GridMode.Lines;
			DesignSettings.PreviewPages = (int)spinPreviewPages.Value;
			DesignSettings.PromptUser = _cbDeletePrompt.Checked;

			// Both branches store the same spinner values for GridX and GridY; only DesignUnits
			// differs.
			if (cbUnits.SelectedIndex == 0)
			{
				DesignSettings.DesignUnits = MeasurementUnits.Inches;
				DesignSettings.GridX = (int)spinGridCol.Value;
				DesignSettings.GridY = (int)spinGridRow.Value;
			}
			else
			{
				DesignSettings.DesignUnits = MeasurementUnits.Metric;
				DesignSettings.GridX = (int)spinGridCol.Value;
				DesignSettings.GridY = (int)spinGridRow.Value;
			}
			return true;
		}


		private void SetDirty(object sender, EventArgs e)
		{
			_isDirty = true;
		}

		private void UnitsChanged(object sender, EventArgs e)
		{
			_isDirty = true;
		}

		private void spinPreviewPages_ValueChanged(object sender, EventArgs e)
		{
			_isDirty = true;
		}

		/// <summary>
		/// Typing in the spinner marks the page dirty before any ValueChanged fires.
		/// </summary>
		private void spinPreviewPages_KeyPress(object sender, KeyPressEventArgs e)
		{
			_isDirty = true;
		}
	}
}
