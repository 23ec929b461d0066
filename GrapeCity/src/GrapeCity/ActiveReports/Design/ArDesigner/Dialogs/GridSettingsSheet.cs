/*
 * Options page that copies the static grid settings into its controls when the control loads,
 * records whether the user touched anything, and writes the values back when Apply is called. The
 * Load handler fills the check boxes, radio buttons, unit list and spinners, and then clears the
 * dirty flag. Every change handler sets that flag again, so the flag is the only state linking the
 * event handlers to Apply. Apply returns false and leaves the settings alone unless the flag is
 * set. Load has to run before the user edits, so that Apply writes back values taken from the
 * stored settings and not the designer defaults.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    /// <summary>
    /// Options page for grid display, snapping, helper lines, units, delete prompt and preview page
    /// count. It reads and writes the static GridSettings2.
    /// </summary>
    internal class GridSettingsSheet : UserControl
    {
        private CheckBox chkShowGrid;
        private Label label3;
        private ComboBox cbUnits;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly Container components;
        private CheckBox _cbDeletePrompt;
        private Label label4;
        private NumericUpDown spinPreviewPages;
        private GroupBox gbxLayoutMode;
        private NumericUpDown spinGridRow;
        private NumericUpDown spinGridCol;
        private Label label2;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private CheckBox checkBox2;
        private Label snapLinesLabel1;
        private CheckBox cbSnapLines;
        private CheckBox cbSnapGrid;
        private CheckBox checkBoxDimLines;
        private GroupBox _gridModeGroupBox;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        /// <summary>
        /// Set by every change handler and cleared only at the end of the Load handler, so it
        /// records any control event since loading, not a real difference in values.
        /// </summary>
        private bool _isDirty;

        public GridSettingsSheet()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes to the controls that
            // InitializeComponent creates; before that call the fields are null.
            LocalizeComponent();
            // Set after the controls exist, so child controls that have no font of their own take
            // on this one.
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        private void LocalizeComponent()
        {
            this.label1.Text = Resources.GridSettingsSheet_label1Text;
            this.label2.Text = Resources.GridSettingsSheet_label2Text;
            this.label3.Text = Resources.GridSettingsSheet_label3Text;
            this.label4.Text = Resources.GridSettingsSheet_label4Text;
            this.chkShowGrid.Text = Resources.GridSettingsSheet_chkShowGridText;
            this._cbDeletePrompt.Text = Resources.GridSettingsSheet_cbDeletePromptText;
            this.radioButton1.Text = Resources.GridSettingsSheet_radioButton1Text;
            this.radioButton2.Text = Resources.GridSettingsSheet_radioButton2Text;
            this._gridModeGroupBox.Text = Resources.GridSettingsSheet_gridModeGroupBoxText;
            this.cbSnapLines.Text = Resources.GridSettingsSheet_cbSnapLinesText;
            this.checkBoxDimLines.Text = Resources.GridSettingsSheet_checkBoxDimLinesText;
            this.cbSnapGrid.Text = Resources.GridSettingsSheet_cbSnapGridText;
            this.gbxLayoutMode.Text = Resources.GridSettingsSheet_gbxLayoutModeText;
            this.checkBox2.Text = Resources.GridSettingsSheet_checkBox2Text;
            this.snapLinesLabel1.Text = Resources.GridSettingsSheet_snapLinesLabel1Text;

            // Clearing first replaces the items added from resources in InitializeComponent, so
            // the list holds exactly two entries and indices 0 and 1 keep their meaning.
            cbUnits.Items.Clear();
            cbUnits.Items.AddRange( new object[]
                                        {
                                            Resources.cbUnits_Items,
                                            Resources.cbUnits_Items1
                                        } ) ;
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

        private void GridSettingsSheet_Load(object sender, EventArgs e)
        {
            chkShowGrid.Checked = GridSettings2.DrawGrid;
            // The two radio buttons are set separately; if the mode is neither Dots nor Lines,
            // both are left unchecked, and Apply then stores Lines.
            radioButton1.Checked = GridSettings2.GridMode == GridMode.Dots;
            radioButton2.Checked = GridSettings2.GridMode == GridMode.Lines;

            // Each flag is tested by masking, so other stored bits do not affect the boxes; for
            // example, SnapGrid plus DimHelperLines ticks the first and third boxes and leaves
            // SnapLines clear.
            cbSnapGrid.Checked = (GridSettings2.LayoutMode&LayoutMode.SnapGrid) != 0;
            cbSnapLines.Checked = (GridSettings2.LayoutMode&LayoutMode.SnapLines) != 0;
            checkBoxDimLines.Checked = (GridSettings2.LayoutMode&LayoutMode.DimHelperLines) != 0;

            // Any unit other than inches shows as the second item, so the two unit items must stay
            // in this order.
            cbUnits.SelectedIndex = GridSettings2.DesignUnits == MeasurementUnits.Inches ? 0 : 1;
            _cbDeletePrompt.Checked = GridSettings2.PromptUser;

            // Its ValueChanged events are among those that the following reset cancels, so this
            // call must stay above it.
            UpdateSpinButtons();
            // Reset last, because setting the controls above raises CheckedChanged,
            // SelectedIndexChanged and ValueChanged, which all mark the sheet dirty; without this,
            // Apply would always save right after loading.
            _isDirty = false;
        }

        private void UpdateSpinButtons()
        {
            // GridX feeds the column spinner and GridY the row spinner; Apply reverses this
            // mapping, so stored 16 and 8 show as column 16 and row 8.
            int gridX = GridSettings2.GridX;
            int gridY = GridSettings2.GridY;

            // NumericUpDown throws if a stored value falls outside its range: grid spacing must be
            // at least 1 and preview pages between 0 and 10000.
            spinGridCol.Value = gridX;
            spinGridRow.Value = gridY;
            spinPreviewPages.Value = GridSettings2.PreviewPages;
        }

        /// <summary>
        /// Writes the controls back to GridSettings2 only when something changed since Load.
        /// Returns true if settings were written, false if nothing was saved.
        /// </summary>
        public bool Apply()
        {
            // Without this early exit a sheet opened and closed untouched would still overwrite
            // the shared settings.
            if (!_isDirty)
                return false;

            // Built up from None, so an unticked box always clears its flag in the result.
            LayoutMode mode = LayoutMode.None;
            if (cbSnapGrid.Checked)
                mode |= LayoutMode.SnapGrid;
            if (cbSnapLines.Checked)
                mode |= LayoutMode.SnapLines;
            if (checkBoxDimLines.Checked)
                mode |= LayoutMode.DimHelperLines;
            // Only the three flags this sheet edits are replaced; any other LayoutMode bits
            // already stored are kept. For example, with SnapGrid and some other flag stored and
            // only SnapLines ticked, the result is SnapLines plus that other flag.
            GridSettings2.LayoutMode = mode | GridSettings2.LayoutMode & ~(LayoutMode.SnapGrid | LayoutMode.SnapLines | LayoutMode.DimHelperLines);

#pragma warning disable CS0618
            // A disabled grid check box stores false even when it is ticked.
            GridSettings2.DrawGrid = chkShowGrid.Enabled && chkShowGrid.Checked;
#pragma warning restore CS0618
            // Only the first radio button selects Dots; the second button or no selection gives
            // Lines.
            GridSettings2.GridMode = radioButton1.Checked ? GridMode.Dots : GridMode.Lines;

            // The cast drops any fraction, so a value of 10.7 would be stored as 10.
            GridSettings2.PreviewPages = (int)spinPreviewPages.Value;
            GridSettings2.PromptUser = _cbDeletePrompt.Checked;

            // Index 0 is inches and any other index is metric, matching the order in which Load
            // picks the index. The grid spacing is written as the same whole numbers in both
            // branches.
            if (cbUnits.SelectedIndex == 0)
            {
                GridSettings2.DesignUnits = MeasurementUnits.Inches;
                // Column spinner to GridX and row spinner to GridY, the same pairing
                // UpdateSpinButtons uses when loading.
                GridSettings2.GridX = (int)spinGridCol.Value;
                GridSettings2.GridY = (int)spinGridRow.Value;
            }
            else
            {
                // A SelectedIndex of -1, meaning no item selected, also lands here and stores
                // Metric.
                GridSettings2.DesignUnits = MeasurementUnits.Metric;
                GridSettings2.GridX = (int)spinGridCol.Value;
                GridSettings2.GridY = (int)spinGridRow.Value;
            }
            // True means a write happened, not that values differ: ticking a box and unticking it
            // again still sets the flag and saves the same settings.
            return true;
        }

        /// <summary>
        /// Shared by the check boxes, both radio buttons and both grid spinners; choosing a
        /// different radio button raises CheckedChanged on both buttons, and either call sets the
        /// same flag.
        /// </summary>
        private void SetDirty(object sender, EventArgs e)
        {
            _isDirty = true;
        }

        /// <summary>
        /// Any change of selection counts, including one made by Load; Load clears the flag again
        /// afterwards.
        /// </summary>
        private void UnitsChanged(object sender, EventArgs e)
        {
            _isDirty = true;
        }

        /// <summary>
        /// Covers arrow clicks and committed edits; typed text that is not yet committed is handled
        /// by the KeyPress handler.
        /// </summary>
        private void spinPreviewPages_ValueChanged(object sender, EventArgs e)
        {
            _isDirty = true;
        }

        /// <summary>
        /// Typing marks the sheet dirty even before the typed value is committed and ValueChanged
        /// fires.
        /// </summary>
        private void spinPreviewPages_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Any character key, even one that leaves the value unchanged, makes the next Apply
            // write all settings.
            _isDirty = true;
        }
    }
}
