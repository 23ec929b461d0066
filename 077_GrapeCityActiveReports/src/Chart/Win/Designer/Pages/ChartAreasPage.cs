/*
 * Edits one chart area at a time in the chart designer. The collection editor reports a selection
 * to OnSelectionChange, which stores the area in _currentArea, enables the page, and loads the
 * area's name, view settings, and the visibility and width of its three walls into the controls.
 * Each control's event handler writes its change straight back to _currentArea. The collection
 * editor is also kept in collMgr, which is used to name new areas, select activated items and
 * refresh renamed items.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using Controls;
	using Toolbars;
	using Globalization;
	using Internal2;
	using System;
	using System.Collections;
	using System.Drawing.Drawing2D;
	using Graphics;

	internal class ChartAreasPage : UserControl, IDesignerItemHost
	{
		private FlatTextBox textBoxName;
		private Label labelName;
		private YaPanel panel2;
		private ToolBarChartView toolBarViewProperties;
		private CheckBox checkBoxWallXY;
		private CheckBox checkBoxWallXZ;
		private CheckBox checkBoxWallYZ;
		private YaPanel panelWallsProperties;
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
		private IContainer components;
		private CollectionEditor collMgr;
		private ChartArea _currentArea;

		public ChartAreasPage()
		{
			InitializeComponent();

            // Puts the name box on top of any overlapping controls in z-order.
            textBoxName.BringToFront();
            Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();
			// The handlers use _currentArea without null checks, so the page starts disabled and
			// is only enabled once a ChartArea is selected.
			Enabled = false;
		}

		private void LocalizeComponent()
		{
			labelName.Text = strings.ChartAreasPageLabelNameText;

			panel2.Text = strings.ChartAreasPagePanel2Text;
			label1.Text = strings.ChartAreasPageLabel1Text;
			label2.Text = strings.ChartAreasPageLabel2Text;
			label3.Text = strings.ChartAreasPageLabel3Text;

			checkBoxWallXZ.Text = strings.ChartAreasPageCheckBoxWallXZText;
			checkBoxWallXY.Text = strings.ChartAreasPageCheckBoxWallXYText;
			checkBoxWallYZ.Text = strings.ChartAreasPageCheckBoxWallYZText;

			groupBox1.Text = strings.ChartAreasPageGroupBox1Text;
			groupBox2.Text = strings.ChartAreasPageGroupBox2Text;
			groupBox3.Text = strings.ChartAreasPageGroupBox3Text;

			panelWallsProperties.Text = strings.ChartAreasPagePanelWallsPropertiesText;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Dropping these references lets the editor and the selected area be released even
				// if the page object lives on.
				collMgr = null;
				_currentArea = null;
			}
			base.Dispose(disposing);
		}

        internal void SetCanvasFactory(Func<Graphics, Canvas> canvasFactory)
        {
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
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(ChartAreasPage));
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
			this.nudWallWidthXZ.Validated += new System.EventHandler(this.nudWallWidthXZ_ValueChanged);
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
			this.nudWallWidthXY.Validated += new System.EventHandler(this.nudWallWidthXY_ValueChanged);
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
			this.nudWallWidthYZ.Validated += new System.EventHandler(this.nudWallWidthYZ_ValueChanged);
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

		#region PageChart Members

		public CollectionEditor CollMgr
		{
			set { collMgr = value; }
		}

		/// <summary>
		/// The value is accepted and ignored.
		/// </summary>
		public ChartDesignerForm Form
		{
			set { }
		}

		public SharpGraph Control
		{
			set { }
		}

		/// <summary>
		/// Collection changes are ignored; the page only reacts to selection.
		/// </summary>
		public void OnCollectionChange(CollectionType type)
		{
		}

		public void OnSelectionChange(object selectedItem)
		{
			// Reselecting the same area does nothing, so the controls are not reloaded over the
			// user's current edits.
			if (selectedItem == (object)_currentArea)
			{
				return;
			}

			// _currentArea is assigned before any control is set, so the CheckedChanged and
			// ValueChanged events fired while loading write back into the new area, not the old
			// one.
			_currentArea = selectedItem as ChartArea;
			Enabled = _currentArea != null;
			if (_currentArea != null)
			{
				textBoxName.Text = _currentArea.Name;
				toolBarViewProperties.InitFrom(_currentArea);

				checkBoxWallXY.Checked = _currentArea.WallXY.Visible;
				checkBoxWallXZ.Checked = _currentArea.WallXZ.Visible;
				checkBoxWallYZ.Checked = _currentArea.WallYZ.Visible;

				// NumericUpDown.Value throws if a width falls outside the control's minimum and
				// maximum.
				nudWallWidthXY.Value = (decimal)_currentArea.WallXY.Width;
				nudWallWidthXZ.Value = (decimal)_currentArea.WallXZ.Width;
				nudWallWidthYZ.Value = (decimal)_currentArea.WallYZ.Width;
			}
		}

		public void OnItemAddEvent(out object newItem)
		{
			ChartArea a = new ChartArea(true);
			// The name comes from the "Area" prefix and the items already in the collection
			// editor.
			a.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("Area", collMgr);
			newItem = a;
		}
		#endregion

		#region ItemActivator Members

		/// <summary>
		/// Checks only the last item: an empty list returns true, and a last item that is not a
		/// ChartArea returns false with the list unchanged. Otherwise that item is selected in the
		/// editor and removed; for example, [A1, A2] selects A2 and leaves [A1].
		/// </summary>
		public bool ActivateItem(ArrayList parentCollection)
		{
			int itemCount = parentCollection.Count;
			if (itemCount == 0)
			{
				return true;
			}
			if (parentCollection[itemCount - 1].GetType() != typeof(ChartArea))
			{
				return false;
			}
			if (collMgr != null)
			{
				collMgr.SelectedItem = parentCollection[itemCount - 1];
			}
			parentCollection.RemoveAt(--itemCount);
			return true;
		}

		#endregion

		private void textBoxName_Validated(object sender, EventArgs e)
		{
			// The new name is written to the area first, so the editor can then read it when
			// refreshing that item's label.
			_currentArea.Name = ((TextBox)sender).Text;
			if (collMgr != null)
			{
				collMgr.UpdateItemName(_currentArea);
			}

		}

		private void checkBoxWallYZ_CheckedChanged(object sender, EventArgs e)
		{
			_currentArea.WallYZ.Visible = ((CheckBox)sender).Checked;
		}

		private void checkBoxWallXY_CheckedChanged(object sender, EventArgs e)
		{
			_currentArea.WallXY.Visible = ((CheckBox)sender).Checked;
		}

		private void checkBoxWallXZ_CheckedChanged(object sender, EventArgs e)
		{
			_currentArea.WallXZ.Visible = ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// Also runs on Validated, so a typed value is applied when focus leaves the control.
		/// Casting to int truncates, so 2.7 becomes 2.
		/// </summary>
		private void nudWallWidthYZ_ValueChanged(object sender, EventArgs e)
		{
			_currentArea.WallYZ.Width = (int)((NumericUpDown)sender).Value;
		}

		private void nudWallWidthXY_ValueChanged(object sender, EventArgs e)
		{
			_currentArea.WallXY.Width = (int)((NumericUpDown)sender).Value;
		}

		private void nudWallWidthXZ_ValueChanged(object sender, EventArgs e)
		{
			_currentArea.WallXZ.Width = (int)((NumericUpDown)sender).Value;
		}
	}
}
