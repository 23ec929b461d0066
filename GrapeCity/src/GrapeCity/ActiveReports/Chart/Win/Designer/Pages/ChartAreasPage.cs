/*
 * A WinForms property page that edits one ChartArea at a time. OnSelectionChange loads the
 * selected area into the controls and enables the page, and each control's handler then writes its
 * value straight back into that same area. The collection editor given through CollMgr is shared
 * state. It names new areas in OnItemAddEvent, is told which item to select in ActivateItem, and
 * gets rename notices from the name box. ActivateItem takes a trailing ChartArea off a path list,
 * so a caller can walk that list one level at a time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// Property page for one ChartArea: name, view options, and visibility and width of the XY, XZ
    /// and YZ walls. Edits are written to the area at once.
    /// </summary>
    internal class ChartAreasPage : System.Windows.Forms.UserControl, Internal2.IDesignerItemHost
	{
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxName;
		private System.Windows.Forms.Label labelName;
        private Controls.YaPanel panel2;
        private Toolbars.ToolBarChartView toolBarViewProperties;
        private CheckBox checkBoxWallXY;
        private CheckBox checkBoxWallXZ;
        private CheckBox checkBoxWallYZ;
        private YaPanel panelWallsProperties;
        /// <summary>
        /// Spin boxes for the wall widths. Each one is wired to its width handler on both
        /// ValueChanged and Validated in InitializeComponent.
        /// </summary>
        private FlatNumericUpDown nudWallWidthXY;
        private FlatNumericUpDown nudWallWidthXZ;
        private FlatNumericUpDown nudWallWidthYZ;
        private ErrorProvider errorProvider1;
        private GroupBox groupBox1;
        private Label label1;
        private GroupBox groupBox2;
        private Label label2;
        private GroupBox groupBox3;
        private Label label3;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set only through CollMgr and null until then. ActivateItem and the name handler check it
        /// for null, but OnItemAddEvent passes it on unchecked.
        /// </summary>
        private CollectionEditor collMgr = null;
        /// <summary>
        /// Every change handler writes into this area without a null check, so the page must stay
        /// disabled while it is null.
        /// </summary>
        private ChartArea _currentArea = null;

		public ChartAreasPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Raised above sibling controls so the name box is not covered by the panels in the
			// shared layout.
			textBoxName.BringToFront();

            // Set after InitializeComponent, so this font replaces any font the resources applied.
            Font = DefaultFontFactory.DefaultWinFormsFont;
            // Also runs after InitializeComponent, so the localized strings override any text that
            // came from the resources.
            LocalizeComponent();
            // Disabled until a ChartArea is selected; see OnSelectionChange.
            Enabled = false;
		}

        private void LocalizeComponent()
        {
            labelName.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmhc;
            panel2.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmhd;
            
            label1.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgz;
            label2.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmha;
            label3.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmhb;

            checkBoxWallXZ.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgu;
			checkBoxWallXY.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgt;
			checkBoxWallYZ.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgv;

            groupBox1.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgw;
			groupBox2.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgx;
			groupBox3.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmgy;

			panelWallsProperties.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmhe;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // The editor reference is dropped along with the components, so a disposed page no
                // longer points at the editor.
                collMgr = null;
            }

            // Dropped whether or not disposing, so the page keeps no reference to the chart area
            // after disposal.
            _currentArea = null;

            base.Dispose(disposing);
		}

        internal void SetCanvasFactory(Func<Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
        {
            // The factory is only forwarded to the view toolbar; the page keeps no copy of it.
            toolBarViewProperties.SetCanvasFactory(canvasFactory);
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartAreasPage));
            this.labelName = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel2 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.toolBarViewProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarChartView();
            this.textBoxName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.panelWallsProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxWallXZ = new System.Windows.Forms.CheckBox();
            this.nudWallWidthXZ = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxWallXY = new System.Windows.Forms.CheckBox();
            this.nudWallWidthXY = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nudWallWidthYZ = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.checkBoxWallYZ = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.panel2.SuspendLayout();
            this.panelWallsProperties.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthXZ)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthXY)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthYZ)).BeginInit();
            this.SuspendLayout();
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.AliceBlue;
            this.panel2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.BorderWidth = 1;
            this.panel2.Controls.Add(this.toolBarViewProperties);
            this.panel2.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.panel2.Expandable = false;
            this.panel2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panel2.Name = "panel2";
            this.panel2.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panel2.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panel2.TabStop = false;
            this.panel2.TitleColor = System.Drawing.Color.White;
            this.panel2.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
            // 
            // toolBarViewProperties
            // 
            resources.ApplyResources(this.toolBarViewProperties, "toolBarViewProperties");
            this.toolBarViewProperties.Name = "toolBarViewProperties";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Validated += new System.EventHandler(this.textBoxName_Validated);
            // 
            // panelWallsProperties
            // 
            resources.ApplyResources(this.panelWallsProperties, "panelWallsProperties");
            this.panelWallsProperties.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.panelWallsProperties.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelWallsProperties.BorderWidth = 1;
            this.panelWallsProperties.Controls.Add(this.groupBox3);
            this.panelWallsProperties.Controls.Add(this.groupBox2);
            this.panelWallsProperties.Controls.Add(this.groupBox1);
            this.panelWallsProperties.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.panelWallsProperties.Expandable = false;
            this.panelWallsProperties.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelWallsProperties.Name = "panelWallsProperties";
            this.panelWallsProperties.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panelWallsProperties.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panelWallsProperties.TabStop = false;
            this.panelWallsProperties.TitleColor = System.Drawing.Color.White;
            this.panelWallsProperties.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.checkBoxWallXZ);
            this.groupBox3.Controls.Add(this.nudWallWidthXZ);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxWallXZ
            // 
            resources.ApplyResources(this.checkBoxWallXZ, "checkBoxWallXZ");
            this.checkBoxWallXZ.Name = "checkBoxWallXZ";
            this.checkBoxWallXZ.CheckedChanged += new System.EventHandler(this.checkBoxWallXZ_CheckedChanged);
            // 
            // nudWallWidthXZ
            // 
            resources.ApplyResources(this.nudWallWidthXZ, "nudWallWidthXZ");
            this.nudWallWidthXZ.Name = "nudWallWidthXZ";
            this.nudWallWidthXZ.ValueChanged += new System.EventHandler(this.nudWallWidthXZ_ValueChanged);
            this.nudWallWidthXZ.Validated += nudWallWidthXZ_ValueChanged;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.checkBoxWallXY);
            this.groupBox2.Controls.Add(this.nudWallWidthXY);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxWallXY
            // 
            resources.ApplyResources(this.checkBoxWallXY, "checkBoxWallXY");
            this.checkBoxWallXY.Name = "checkBoxWallXY";
            this.checkBoxWallXY.CheckedChanged += new System.EventHandler(this.checkBoxWallXY_CheckedChanged);
            // 
            // nudWallWidthXY
            // 
            resources.ApplyResources(this.nudWallWidthXY, "nudWallWidthXY");
            this.nudWallWidthXY.Name = "nudWallWidthXY";
            this.nudWallWidthXY.ValueChanged += new System.EventHandler(this.nudWallWidthXY_ValueChanged);
            this.nudWallWidthXY.Validated += nudWallWidthXY_ValueChanged;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nudWallWidthYZ);
            this.groupBox1.Controls.Add(this.checkBoxWallYZ);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // nudWallWidthYZ
            // 
            resources.ApplyResources(this.nudWallWidthYZ, "nudWallWidthYZ");
            this.nudWallWidthYZ.Name = "nudWallWidthYZ";
            this.nudWallWidthYZ.ValueChanged += new System.EventHandler(this.nudWallWidthYZ_ValueChanged);
            this.nudWallWidthYZ.Validated += nudWallWidthYZ_ValueChanged;
            // 
            // checkBoxWallYZ
            // 
            resources.ApplyResources(this.checkBoxWallYZ, "checkBoxWallYZ");
            this.checkBoxWallYZ.Name = "checkBoxWallYZ";
            this.checkBoxWallYZ.CheckedChanged += new System.EventHandler(this.checkBoxWallYZ_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ChartAreasPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.panelWallsProperties);
            this.Name = "ChartAreasPage";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panelWallsProperties.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthXZ)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthXY)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWallWidthYZ)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

        public CollectionEditor CollMgr
        {
            set
            {
                // Only stored here. OnItemAddEvent, ActivateItem and textBoxName_Validated read it
                // later.
                collMgr = value;
            }
        }

        public ChartDesignerForm Form
        {
            set
            {
            }
        }

        public SharpGraph Control
        {
            set
            {
            }
        }

        public void OnCollectionChange(CollectionType type)
        {
        }

        /// <summary>
        /// The early return compares by reference. Selecting area A twice does not reload it, so
        /// values changed on A elsewhere are not shown until another item is selected first.
        /// </summary>
        public void OnSelectionChange(object selectedItem)
        {
            // Do nothing, if we need to reload the same object.
            if (selectedItem == _currentArea)
                return;

            _currentArea = selectedItem as ChartArea;
            // The page stays disabled whenever the selection is not a ChartArea (including null),
            // which keeps the handlers below from running against a null _currentArea.
            this.Enabled = _currentArea != null;
            if (_currentArea == null)
                return;

            textBoxName.Text = _currentArea.Name;
            // The view toolbar fills its own controls from the area.
            toolBarViewProperties.InitFrom(_currentArea);
            // Setting Checked to the value it already has raises no CheckedChanged, so a handler
            // only runs when the state actually differs.
            checkBoxWallXY.Checked = _currentArea.WallXY.Visible;
            checkBoxWallXZ.Checked = _currentArea.WallXZ.Visible;
            checkBoxWallYZ.Checked = _currentArea.WallYZ.Visible;
            // Writing the checkboxes and spin boxes here re-enters their change handlers, which
            // write the same values back into _currentArea; it is already assigned above, so those
            // handlers never reach a stale or null area.
            nudWallWidthXY.Value = _currentArea.WallXY.Width;
            nudWallWidthXZ.Value = _currentArea.WallXZ.Width;
            nudWallWidthYZ.Value = _currentArea.WallYZ.Width;
        }

        public void OnItemAddEvent(out object newItem)
        {
            ChartArea newChartArea = new ChartArea(true);
            // The "Area" prefix is made unique against the items collMgr holds; this relies on
            // CollMgr having been set before the first add.
            newChartArea.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("Area", collMgr);
            // The area is only returned here; adding it to a collection is up to the caller.
            newItem = newChartArea;
        }

        public bool ActivateItem(ArrayList parentCollection)
        {
            // Example: for [X, areaA] the count is 2, and item 1 is a ChartArea. It is selected in
            // the editor and removed, leaving [X], and the method returns true.
            int i = parentCollection.Count;
            if (i == 0)
                return true;

            // Only a trailing ChartArea is consumed: an empty list counts as done, any other
            // trailing type is left in place and reported as not handled.
            if (parentCollection[i - 1].GetType() != typeof(ChartArea))
                return false;

            // When no editor is set, the item is still removed and the method still reports
            // success.
            if (collMgr != null)
                collMgr.SelectedItem = parentCollection[i - 1];

            // The activated item is popped off the end, so each call handles one level of the path
            // and the caller can pass the shortened list on.
            parentCollection.RemoveAt(i - 1);

            return true;
        }
        
        /// <summary>
        /// The sender is cast to TextBox, so this handler belongs only on a TextBox-derived
        /// control.
        /// </summary>
        private void textBoxName_Validated(object sender, System.EventArgs e)
        {
            // The name is written back only when the box loses focus after validation, not on each
            // keystroke; the editor's item list is then renamed to match.
            _currentArea.Name = (sender as TextBox).Text;

            // Without an editor, the area is renamed but no item list is updated.
            if (collMgr != null)
                collMgr.UpdateItemName(_currentArea);
        }

        private void checkBoxWallYZ_CheckedChanged(object sender, EventArgs e)
        {
            // Each checkbox handler maps one control to one wall. Moving a checkbox to another
            // group box does not change which wall it edits.
            _currentArea.WallYZ.Visible = (sender as CheckBox).Checked;
        }

        private void checkBoxWallXY_CheckedChanged(object sender, EventArgs e)
        {
            _currentArea.WallXY.Visible = (sender as CheckBox).Checked;
        }

        private void checkBoxWallXZ_CheckedChanged(object sender, EventArgs e)
        {
            _currentArea.WallXZ.Visible = (sender as CheckBox).Checked;
        }

        private void nudWallWidthYZ_ValueChanged(object sender, EventArgs e)
        {
            // The decimal spin value is truncated toward zero, so 2.7 becomes width 2. This
            // handler also runs on Validated, so a typed value is committed when focus leaves even
            // if ValueChanged did not fire.
            _currentArea.WallYZ.Width = (int)(sender as NumericUpDown).Value;
        }

        private void nudWallWidthXY_ValueChanged(object sender, EventArgs e)
        {
            // Truncated the same way as the YZ width: 3.9 becomes width 3.
            _currentArea.WallXY.Width = (int)(sender as NumericUpDown).Value;
        }

        private void nudWallWidthXZ_ValueChanged(object sender, EventArgs e)
        {
            // Runs for the XZ spin box on both ValueChanged and Validated, so the same width can
            // be written twice.
            _currentArea.WallXZ.Width = (int)(sender as NumericUpDown).Value;
        }
    }
}
