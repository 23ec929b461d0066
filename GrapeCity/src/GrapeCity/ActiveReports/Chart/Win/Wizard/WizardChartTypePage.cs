/*
 * A wizard page for choosing the chart type of the wizard's preview chart. It offers two image
 * list boxes, one on a 2D tab and one on a 3D tab, and both are filtered by a group combo box.
 * When "apply to existing" is checked, picking a type rebuilds the series of each chart area on
 * the preview control. Switching tabs changes the projection of the first chart area and reselects
 * the type's counterpart in the other list. The skipControlValidation flag stops the selection
 * handler from changing the chart while the code itself sets a selection.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports.Chart.Graphics;
	using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
    using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
    using GrapeCity.ActiveReports.Chart.Win.Globalization;
    using GrapeCity.ActiveReports.Chart.Win.Dpi;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

    internal class WizardChartTypePage : UserControl, IWizardAware
    {
        /// <summary>
        /// Reads the list on the active tab and returns Clone() of the selected descriptor, or
        /// EmptyDescriptor when nothing is selected.
        /// </summary>
        public WizardChartDesc SelectedChartType
        {
            get
            {
                ImageListBox curListBox = tabControl3D.SelectedTab == tabPage2D ? listBoxChartType : listBoxChartType3D;
                return (curListBox.SelectedIndex >= 0) ? ((WizardChartDesc)((ChartTypeListItem)curListBox.SelectedItem).Item).Clone() : WizardChartDesc.EmptyDescriptor;
            }
        }

        public WizardChartTypePage()
        {
            // wizardForm is still null during construction, so the flag keeps the selection
            // handler from touching the preview while the lists are first filled.
            this.skipControlValidation = true;

            InitializeComponent();

            this.Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();

            // Populate combo
            foreach (ChartTypeGroup group in System.Enum.GetValues(typeof(ChartTypeGroup)))
            {
                this.comboBoxGroup.Items.Add(new UiHelpers.TypedItem(group, typeof(ChartTypeGroup)));
            }
            // Both list boxes take their item size from the first image, so
            // WizardChartDesc.ImageList must hold at least one image.
            this.listBoxChartType.ImageSize = this.listBoxChartType3D.ImageSize = ((Image)WizardChartDesc.ImageList[0]).Size;
            this.listBoxChartType.ImageList = this.listBoxChartType3D.ImageList = WizardChartDesc.ImageList;
            // When this matches a combo item, it raises comboBoxGroup_SelectedIndexChanged, which
            // fills both list boxes.
            comboBoxGroup.SelectedItem = new UiHelpers.TypedItem(ChartTypeGroup.All, typeof(ChartTypeGroup));
            this.listBoxChartType.Select();

            this.skipControlValidation = false;
        }

		private void LocalizeComponent()
        {
			this.label1.Text = strings.label1Text;
			this.tabPage2D.Text = strings.tabPage2DText;
			this.tabPage3D.Text = strings.tabPage3DText;
			this.yaPanelProjection.Text = strings.yaPanelProjectionText;
			this.checkBoxApplyToExisting.Text = strings.checkBoxApplyToExistingText;
			this.checkBoxSwapAxes.Text = strings.checkBoxSwapAxesText;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Only forwards the factory to the projection toolbar on the 3D tab.
		/// </summary>
		internal void SetCanvasFactory(System.Func<System.Drawing.Graphics, Canvas> canvasFactory)
		{
			toolBarViewProperties.SetCanvasFactory(canvasFactory);
		}

		#region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardChartTypePage));
            this.label1 = new System.Windows.Forms.Label();
            this.listBoxChartType = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ImageListBox();
            this.tabControl3D = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx();
            this.tabPage2D = new System.Windows.Forms.TabPage();
            this.tabPage3D = new System.Windows.Forms.TabPage();
            this.listBoxChartType3D = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ImageListBox();
            this.yaPanelProjection = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.toolBarViewProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarChartView();
            this.comboBoxGroup = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.checkBoxApplyToExisting = new System.Windows.Forms.CheckBox();
            this.checkBoxSwapAxes = new System.Windows.Forms.CheckBox();
            this.tabControl3D.SuspendLayout();
            this.tabPage2D.SuspendLayout();
            this.tabPage3D.SuspendLayout();
            this.yaPanelProjection.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // listBoxChartType
            // 
            resources.ApplyResources(this.listBoxChartType, "listBoxChartType");
            this.listBoxChartType.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxChartType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxChartType.ImageList = null;
            this.listBoxChartType.ImageSize = new System.Drawing.Size(0, 0);
            this.listBoxChartType.MultiColumn = true;
            this.listBoxChartType.Name = "listBoxChartType";
            this.listBoxChartType.Sorted = true;
            this.listBoxChartType.SelectedIndexChanged += new System.EventHandler(this.listBoxChartType_SelectedIndexChanged);
            this.listBoxChartType.DoubleClick += new System.EventHandler(this.listBoxChartType_DoubleClick);
            // 
            // tabControl3D
            // 
            this.tabControl3D.ActiveFrameColor = System.Drawing.Color.AliceBlue;
            resources.ApplyResources(this.tabControl3D, "tabControl3D");
            this.tabControl3D.Controls.Add(this.tabPage2D);
            this.tabControl3D.Controls.Add(this.tabPage3D);
            this.tabControl3D.InactiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
            this.tabControl3D.InactiveFrameColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
            this.tabControl3D.Name = "tabControl3D";
            this.tabControl3D.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.tabControl3D.SelectedIndex = 0;
            this.tabControl3D.TabFont = new System.Drawing.Font("Tahoma", 8F);
            this.tabControl3D.TextColor = System.Drawing.Color.Black;
            this.tabControl3D.SelectedIndexChanged += new System.EventHandler(this.tabControl3D_SelectedIndexChanged);
            // 
            // tabPage2D
            // 
            this.tabPage2D.BackColor = System.Drawing.Color.AliceBlue;
            this.tabPage2D.Controls.Add(this.listBoxChartType);
            resources.ApplyResources(this.tabPage2D, "tabPage2D");
            this.tabPage2D.Name = "tabPage2D";
            // 
            // tabPage3D
            // 
            this.tabPage3D.BackColor = System.Drawing.Color.AliceBlue;
            this.tabPage3D.Controls.Add(this.listBoxChartType3D);
            this.tabPage3D.Controls.Add(this.yaPanelProjection);
            resources.ApplyResources(this.tabPage3D, "tabPage3D");
            this.tabPage3D.Name = "tabPage3D";
            // 
            // listBoxChartType3D
            // 
            this.listBoxChartType3D.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.listBoxChartType3D, "listBoxChartType3D");
            this.listBoxChartType3D.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxChartType3D.ImageList = null;
            this.listBoxChartType3D.ImageSize = new System.Drawing.Size(0, 0);
            this.listBoxChartType3D.MultiColumn = true;
            this.listBoxChartType3D.Name = "listBoxChartType3D";
            this.listBoxChartType3D.Sorted = true;
            this.listBoxChartType3D.SelectedIndexChanged += new System.EventHandler(this.listBoxChartType_SelectedIndexChanged);
            this.listBoxChartType3D.DoubleClick += new System.EventHandler(this.listBoxChartType_DoubleClick);
            // 
            // yaPanelProjection
            // 
            this.yaPanelProjection.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.yaPanelProjection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.yaPanelProjection.BorderWidth = 1;
            this.yaPanelProjection.Controls.Add(this.toolBarViewProperties);
            resources.ApplyResources(this.yaPanelProjection, "yaPanelProjection");
            this.yaPanelProjection.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.yaPanelProjection.Expandable = false;
            this.yaPanelProjection.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.yaPanelProjection.Name = "yaPanelProjection";
            this.yaPanelProjection.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.yaPanelProjection.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.yaPanelProjection.TabStop = false;
            this.yaPanelProjection.TitleColor = System.Drawing.Color.White;
            this.yaPanelProjection.TitleFont = new System.Drawing.Font("Tahoma", 8F);
            // 
            // toolBarViewProperties
            // 
            resources.ApplyResources(this.toolBarViewProperties, "toolBarViewProperties");
            this.toolBarViewProperties.Name = "toolBarViewProperties";
            // 
            // comboBoxGroup
            // 
            this.comboBoxGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxGroup, "comboBoxGroup");
            this.comboBoxGroup.Name = "comboBoxGroup";
            this.comboBoxGroup.Sorted = true;
            this.comboBoxGroup.SelectedIndexChanged += new System.EventHandler(this.comboBoxGroup_SelectedIndexChanged);
            // 
            // checkBoxApplyToExisting
            // 
            this.checkBoxApplyToExisting.Checked = true;
            this.checkBoxApplyToExisting.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxApplyToExisting, "checkBoxApplyToExisting");
            this.checkBoxApplyToExisting.Name = "checkBoxApplyToExisting";
            // 
            // checkBoxSwapAxes
            // 
            this.checkBoxSwapAxes.Checked = true;
            this.checkBoxSwapAxes.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSwapAxes, "checkBoxSwapAxes");
            this.checkBoxSwapAxes.Name = "checkBoxSwapAxes";
            this.checkBoxSwapAxes.CheckedChanged += new System.EventHandler(this.checkBoxSwapAxes_CheckedChanged);
            // 
            // WizardChartTypePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.checkBoxApplyToExisting);
            this.Controls.Add(this.comboBoxGroup);
            this.Controls.Add(this.tabControl3D);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxSwapAxes);
            this.Name = "WizardChartTypePage";
            this.tabControl3D.ResumeLayout(false);
            this.tabPage2D.ResumeLayout(false);
            this.tabPage3D.ResumeLayout(false);
            this.yaPanelProjection.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// The same group filter applies to both tabs, so both lists are rebuilt.
        /// </summary>
        private void comboBoxGroup_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.populateChartTypes(this.listBoxChartType, false);
            this.populateChartTypes(this.listBoxChartType3D, true);
        }

        /// <summary>
        /// Rebinds the list to the descriptors of the chosen group and tries to keep the earlier
        /// choice by matching ToString text. For example, if "Bar" was selected and the new group
        /// has no item with that text, the selection is cleared.
        /// </summary>
        private void populateChartTypes(ListBox listBox, bool is3D)
        {
            string name = string.Empty;
            if ((listBox.SelectedItem != null))
            {
                name = listBox.SelectedItem.ToString();
            }
            ChartTypeGroup chartTypeGroup = (ChartTypeGroup)((UiHelpers.TypedItem)comboBoxGroup.SelectedItem).Value;
            // The old value is restored rather than reset to false, because the constructor calls
            // this while the flag is already true.
            bool oldSkip = this.skipControlValidation;
            this.skipControlValidation = true;
            listBox.DataSource = WizardChartDesc.GetByGroup(chartTypeGroup, is3D);

            ((Designer.Controls.ImageListBox)listBox).RecalcItemWidth(true);

            if (listBox.Items.Count > 0)
            {
                int index = -1;
                IList items = listBox.Items;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].ToString() == name)
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                {
                    listBox.SelectedIndex = index;
                }
                else
                {
                    listBox.ClearSelected();
                }
            }
            // Restores the flag so later user selections can apply types again.
            this.skipControlValidation = oldSkip;
        }

        private void listBoxChartType_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click only advances the wizard when it lands on a real item.
            if (((ListBox)sender).SelectedIndex >= 0)
                this.wizardForm.LeaveCurrentStep();
        }

        /// <summary>
        /// Syncs the page with the first chart area of the preview: the projection toolbar, the
        /// active tab and the swap-axes box. It then selects a type matching the first series.
        /// </summary>
        public WizardForm WizardForm
        {
            set
            {
                this.wizardForm = value;

                ChartArea area = wizardForm.PreviewControl.ChartAreas[0];

				toolBarViewProperties.InitFrom(area);
                if (area.Projection.ProjectionType != ProjectionType.Orthogonal)
                {
                    // Changing the tab raises tabControl3D_SelectedIndexChanged, which reads
                    // wizardForm, so the field has to be assigned first.
                    tabControl3D.SelectedTab = tabPage3D;
                }

                checkBoxSwapAxes.Checked = area.SwapAxesDirection;

                // This runs only when the active list has no selection, so an existing choice
                // isn't overwritten, and only when there is a series to match.
                if ((((tabControl3D.SelectedTab == tabPage2D) ? listBoxChartType : listBoxChartType3D).SelectedIndex < 0) && (wizardForm.PreviewControl.Series.Count > 0))
                {
                    WizardChartDesc typeDesc = WizardChartDesc.FindDescriptor(wizardForm.PreviewControl.Series[0]);
                    // Selecting the matching type must not write that type back into the chart, so
                    // the apply handler is suppressed.
                    this.skipControlValidation = true;
                    this.UpdateTypeSelection(typeDesc);
                    this.skipControlValidation = false;
                }
            }
        }

        /// <summary>
        /// Clears the active tab's list, then selects the first item whose descriptor Equals
        /// typeDesc. An empty descriptor leaves the list with no selection.
        /// </summary>
        private void UpdateTypeSelection(WizardChartDesc typeDesc)
        {
            ImageListBox listBox = (tabControl3D.SelectedTab == tabPage2D) ? listBoxChartType : listBoxChartType3D;
            listBox.ClearSelected();
            if (typeDesc.IsEmpty())
                return;
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                WizardChartDesc descriptor = (WizardChartDesc)((ChartTypeListItem)listBox.Items[i]).Item;
                if (descriptor.Equals(typeDesc))
                {
                    listBox.SelectedIndex = i;
                    break;
                }
            }
        }

        public void OnDatasourceChanged()
        {
        }

        /// <summary>
        /// Both list boxes share this handler. It does nothing while selection is being set by code
        /// or when changes shouldn't reach the chart.
        /// </summary>
        private void listBoxChartType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((this.skipControlValidation) || !checkBoxApplyToExisting.Checked)
                return;

            // The list is taken from the active tab, not from sender.
            ListBox listBox = (tabControl3D.SelectedTab == tabPage2D) ? listBoxChartType : listBoxChartType3D;
            if (listBox.SelectedIndex < 0)
                return;

            try
            {
                SharpGraph chart = this.wizardForm.PreviewControl;
                WizardChartDesc typeDesc = (WizardChartDesc)((ChartTypeListItem)listBox.SelectedItem).Item;
                applyChartType(chart, typeDesc, null);
            }
            catch (System.Exception ex)
            {
                // Any failure while applying is shown to the user, using the wizard's title,
                // instead of being passed on.
                System.Windows.Forms.MessageBox.Show(this.TopLevelControl, ex.Message,
                    this.wizardForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// With a null area, it recurses once for each chart area. For a single area, it detaches
        /// that area's series, sets the axis type and reattaches the series with the descriptor's
        /// defaults. It also switches the palette and the doughnut rotation only when the new type
        /// crosses a category boundary.
        /// </summary>
        private void applyChartType(SharpGraph chart, WizardChartDesc typeDesc, ChartArea area)
        {
            if (area == null)
            {
                // apply to existing chart areas
                foreach (ChartArea chartArea in chart.ChartAreas)
                {
                    this.applyChartType(chart, typeDesc, chartArea);
                }
                return;
            }

            // The series are collected first and removed in a second loop, so chart.Series isn't
            // changed while it is being enumerated.
            SeriesCollection localSeries = new SeriesCollection();
            foreach (Series series in chart.Series)
            {
                if (series.ChartArea == area)
                {
                    localSeries.Add(series);
                    series.AxisX = series.AxisY = null;
                    series.ChartArea = null;
                }
            }

            foreach (Series series in localSeries)
            {
                chart.Series.Remove(series);
            }

            // Standard types use a Primary first axis, and all other types use Secondary.
            AxisType axisType = typeDesc.IsStandard ? AxisType.Primary : AxisType.Secondary;
            area.Axes[0].AxisType = axisType;
            
            foreach (Series series in localSeries)
            {
                typeDesc.ApplySeriesDefaults(series);
                chart.Series.Add(series);
                series.ChartArea = area;
                // Each reattached series uses the area's Axes[0] as X and Axes[2] as Y.
                series.AxisX = area.Axes[0];
                series.AxisY = area.Axes[2];
            }

            // True for doughnut, funnel and pyramid types, both flat and 3D.
            bool b = (typeDesc.MappedChartType == ChartType.Doughnut3D ||
              typeDesc.MappedChartType == ChartType.Doughnut ||
              typeDesc.MappedChartType == ChartType.Funnel3D ||
              typeDesc.MappedChartType == ChartType.Funnel ||
              typeDesc.MappedChartType == ChartType.Pyramid3D ||
              typeDesc.MappedChartType == ChartType.Pyramid);

            // The XOR acts only on a change of category. For example, going from Line to Funnel
            // gives false^true, so the area's series get the chart palette. Going on to Pyramid
            // gives true^true, so nothing changes.
            if (this.previousChartIsDFP ^ b)
            {
                foreach (Series series in chart.Series)
                {
                    if (series.ChartArea == area)
                    {
                        // Doughnut, funnel and pyramid series use the chart's palette, and all
                        // other types use ColorPalette.Each.
                        series.ColorPalette = b ? chart.ColorPalette : ColorPalette.Each;
                    }
                }
                this.previousChartIsDFP = b;
            }
            // Entering Doughnut3D sets a 37° vertical, 0° horizontal view. Leaving it resets only
            // the vertical rotation to 0.
            if (this.previousChartIsDoughnut3D ^ (typeDesc.MappedChartType == ChartType.Doughnut3D))
            {
                if (typeDesc.MappedChartType == ChartType.Doughnut3D)
                {
                    area.Projection.VerticalRotation = 37.0F;
                    area.Projection.HorizontalRotation = 0.0F;
                }
                else
                {
                    area.Projection.VerticalRotation = 0.0F;
                }

                this.previousChartIsDoughnut3D = typeDesc.MappedChartType == ChartType.Doughnut3D;
            }
        }

        private WizardForm wizardForm;
        /// <summary>
        /// Records whether the last applied type was doughnut, funnel or pyramid, for the toggle in
        /// applyChartType.
        /// </summary>
        private bool previousChartIsDFP;
        private bool previousChartIsDoughnut3D;
        /// <summary>
        /// While true, list selection changes don't apply a type to the preview chart.
        /// </summary>
        private bool skipControlValidation;
        private System.Windows.Forms.Label label1;
        private ImageListBox listBoxChartType;
        private TabControlEx tabControl3D;
        private TabPage tabPage2D;
        private TabPage tabPage3D;
        private FlatComboBox comboBoxGroup;
        private ImageListBox listBoxChartType3D;
        private YaPanel yaPanelProjection;
        private ToolBarChartView toolBarViewProperties;
        private CheckBox checkBoxApplyToExisting;
        private CheckBox checkBoxSwapAxes;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The type is read from the list of the tab being left. For example, a move to 2D reads
        /// listBoxChartType3D. Then its flat or 3D counterpart is selected on the new tab. The flag
        /// isn't set here, so that selection can apply the type to the chart.
        /// </summary>
        private void tabControl3D_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool is2D = tabControl3D.SelectedTab == tabPage2D;

            WizardChartDesc type = WizardChartDesc.EmptyDescriptor;

            ListBox curTypeListBox = is2D ? listBoxChartType3D : listBoxChartType;
            if (curTypeListBox.SelectedIndex >= 0)
                type = (WizardChartDesc)((ChartTypeListItem)curTypeListBox.SelectedItem).Item;

            ChartArea area = this.wizardForm.PreviewControl.ChartAreas[0];
            // The 2D tab uses an Orthogonal projection, and the 3D tab uses Perspective.
            area.Projection.ProjectionType = is2D ? ProjectionType.Orthogonal : ProjectionType.Perspective;

            if (!is2D)
            {
                // The toolbar is reloaded only for 3D, where its projection settings are shown.
                this.toolBarViewProperties.InitFrom(area);
            }

            WizardChartDesc newType = WizardChartDesc.ToggleFlatVariant(type);
            this.UpdateTypeSelection(newType);
        }

		private void checkBoxSwapAxes_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox only drives the first chart area.
			wizardForm.PreviewControl.ChartAreas[0].SwapAxesDirection = ((CheckBox)sender).Checked;
		}
	}
}
