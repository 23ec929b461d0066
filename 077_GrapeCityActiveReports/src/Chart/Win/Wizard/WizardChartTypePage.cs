/*
 * A wizard page that lets the user pick a chart type from a 2D or a 3D image list, filtered by a
 * group combo, and applies the pick to the wizard's preview chart. The constructor fills the group
 * combo. Choosing a group refills both lists through populateChartTypes. The WizardForm setter
 * then attaches the preview chart, syncs the tab and check boxes to its first area, and may
 * autodetect a type from the first series. The page keeps shared state across calls:
 * skipControlValidation suppresses applying selections, and the previousChart flags make
 * applyChartType change palettes and rotation only when the kind of chart changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;

using ProjectionType = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal class WizardChartTypePage : UserControl, IWizardDatasourceListener
	{
		#region Controls

		/// <summary>
		/// While true, list selection changes are not applied to the preview chart; it is set
		/// around programmatic selection in the constructor and during autodetection.
		/// </summary>
		private bool skipControlValidation;
		private System.Windows.Forms.Label label1;
		private ImageListBox listBoxChartType;
		private TabControlEx tabControl3D;
		private System.Windows.Forms.TabPage tabPage2D;
		private System.Windows.Forms.TabPage tabPage3D;
		private FlatComboBox comboBoxGroup;
		private ImageListBox listBoxChartType3D;
        private YaPanel yaPanelProjection;
        private ToolBarChartView toolBarViewProperties;
        private System.Windows.Forms.CheckBox checkBoxApplyToExisting;
        private System.Windows.Forms.CheckBox checkBoxSwapAxes;
		
		#endregion

		#region Fields
		private WizardForm wizardForm;
		/// <summary>
		/// True when the last applied type was a doughnut, funnel or pyramid kind; applyChartType
		/// compares it with the new type to switch palettes only on a change of kind.
		/// </summary>
		private bool previousChartIsDFP;
        /// <summary>
        /// True when the last applied type was Doughnut3D; used the same way to adjust rotation
        /// only when entering or leaving that type.
        /// </summary>
        private bool previousChartIsDoughnut3D;
		#endregion

		#region Properties

		/// <summary>
		/// Reads the active tab's list, since the 2D and 3D lists hold separate selections. It
		/// returns ChartTypeDescriptor.Empty when nothing is selected, otherwise a clone so callers
		/// cannot alter the descriptor held by the list item.
		/// </summary>
		public ChartTypeDescriptor SelectedChartType
		{
			get
			{
				ListBox listBox = this.tabControl3D.SelectedTab == this.tabPage2D ? this.listBoxChartType : this.listBoxChartType3D;
                if (listBox.SelectedIndex < 0)
                    return ChartTypeDescriptor.Empty;

				return ((ChartTypeDescriptor)((ChartTypeItem)listBox.SelectedItem).Object).Clone();
			}
		}

		#endregion

		#region Construction

		public WizardChartTypePage()
		{
			skipControlValidation = true;

			InitializeComponent();

			Font = DefaultFontFactory.DefaultWinFormsFont;

			LocalizeComponent();

			foreach (ChartTypeGroup gp in (ChartTypeGroup[])Enum.GetValues(typeof(ChartTypeGroup)))
			{
                comboBoxGroup.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(gp, typeof(ChartTypeGroup)));
			}

			// Both lists take their item size from the first image, so the shared image list must
			// hold at least one image.
			listBoxChartType.ImageSize = listBoxChartType3D.ImageSize = ((System.Drawing.Image)(ChartTypeDescriptor.ImageList[0])).Size;
			listBoxChartType.ImageList = listBoxChartType3D.ImageList = ChartTypeDescriptor.ImageList;

            // When this selects the All item, both lists are filled. Because skipControlValidation
            // is still true, the resulting selections do not reach applyChartType, and wizardForm
            // is not assigned yet.
            comboBoxGroup.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem(ChartTypeGroup.All, typeof(ChartTypeGroup));
            
            listBoxChartType.Select();

            skipControlValidation = false;
        }

		void LocalizeComponent()
		{
			label1.Text = strings.WizardChartTypePageLabel1Text;
			tabPage2D.Text = strings.WizardChartTypePageTabPage2DText;
			tabPage3D.Text = strings.WizardChartTypePageTabPage3DText;
			yaPanelProjection.Text = strings.WizardChartTypePageYaPanelProjectionText;
            checkBoxApplyToExisting.Text = strings.WizardChartTypePageCheckBoxApplyToExistingText;
            checkBoxSwapAxes.Text = strings.WizardChartTypePageCheckBoxSwapAxesText;
		}

		internal void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
		{
			toolBarViewProperties.SetCanvasFactory(canvasFactory);
		}

		#endregion

		#region Component Designer generated code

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
            this.tabControl3D.TabFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.yaPanelProjection.TitleFont = new System.Drawing.Font("Segoe UI", 8F);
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

        #region Event Handlers

        void comboBoxGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            populateChartTypes(listBoxChartType, false);
            populateChartTypes(listBoxChartType3D, true);
        }

        private void populateChartTypes(ListBox listBox, bool is3D)
        {
            // The previous selection is remembered by its display text because rebinding
            // DataSource replaces the items. If the new group lacks that text, the list ends with
            // no selection.
            string prev = string.Empty;
            if (listBox.SelectedItem != null)
            {
                prev = listBox.SelectedItem.ToString();
            }

            ChartTypeGroup gp = (ChartTypeGroup)((GridSelection.ChartCollectionHelper.LocalizableListItem)comboBoxGroup.SelectedItem).Item;
            listBox.DataSource = ChartTypeDescriptor.GetTypes(gp, is3D);

            (listBox as ImageListBox).RecalcItemWidth(true);
            // Reselect previous active object.
            if (listBox.Items.Count > 0)
            {
                int indexRestored = -1;
                for (int i = 0; i < listBox.Items.Count; ++i)
                {
                    if (listBox.Items[i].ToString() == prev)
                    {
                        indexRestored = i;
                        break;
                    }
                }

                if (indexRestored >= 0)
                    listBox.SelectedIndex = indexRestored;
                else
                    listBox.ClearSelected();
            }
        }

        /// <summary>
        /// Advances only when the clicked list has a selection.
        /// </summary>
        private void listBoxChartType_DoubleClick(object sender, EventArgs e)
        {
            // Proceed to next current wizard step.
            if ((sender as System.Windows.Forms.ListBox).SelectedIndex >= 0)
                wizardForm.LeaveCurrentStep();
        }

        /// <summary>
        /// The handlers that touch the chart go through wizardForm, so this must be set first. An
        /// orthogonal projection in the first area switches to the 3D tab, which runs
        /// tabControl3D_SelectedIndexChanged with wizardForm already assigned.
        /// </summary>
        public WizardForm WizardForm
        {
            set
            {
                wizardForm = value;

                // Initialize view properties toolbar with current chart area.
                ChartArea ca = wizardForm.PreviewControl.ChartAreas[0];
                toolBarViewProperties.InitFrom(ca);

                if (ca.Projection.ProjectionType == ProjectionType.Orthogonal)
                    tabControl3D.SelectedTab = tabPage3D;

                checkBoxSwapAxes.Checked = ca.SwapAxesDirection;

                // If nothing is valid selected, perform autodetect.
                ListBox listBox = this.tabControl3D.SelectedTab == this.tabPage2D ? this.listBoxChartType : this.listBoxChartType3D;
                // Autodetection runs only when the active list is unselected and the chart has
                // series; the first series decides the type.
                if (listBox.SelectedIndex < 0
                    && wizardForm.PreviewControl.Series.Count > 0)
                {
                    ChartTypeDescriptor desc = ChartTypeDescriptor.IdentifySeriesChartTypeDesc(wizardForm.PreviewControl.Series[0]);
                    skipControlValidation = true; // To prevent recursion for TabPage switccing.
                    UpdateTypeSelection(desc);
                    skipControlValidation = false;
                }
            }
        }

        /// <summary>
        /// Clears the active list, then selects the first item whose descriptor equals typeDesc. An
        /// empty descriptor, or one with no match, leaves the list unselected.
        /// </summary>
        private void UpdateTypeSelection(ChartTypeDescriptor typeDesc)
        {
            ListBox listBox = this.tabControl3D.SelectedTab == this.tabPage2D ? this.listBoxChartType : this.listBoxChartType3D;
            listBox.ClearSelected();

            if (!typeDesc.IsEmpty())
            {
                for (int i = 0; i < listBox.Items.Count; ++i)
                {
                    if (((ChartTypeDescriptor)((ChartTypeItem)listBox.Items[i]).Object).Equals(typeDesc))
                    {
                        listBox.SelectedIndex = i;
                        return; // Exact match trivial
                    }
                }
            }
        }

        public void OnDatasourceChanged()
        {
        }

        /// <summary>
        /// Both lists share this handler, and it reads the active tab's list rather than sender.
        /// Nothing is applied while skipControlValidation is set or the apply-to-existing box is
        /// unchecked; the selection then only feeds SelectedChartType.
        /// </summary>
        private void listBoxChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.skipControlValidation || !checkBoxApplyToExisting.Checked)
                return;

            ListBox listBox = this.tabControl3D.SelectedTab == this.tabPage2D ? this.listBoxChartType : this.listBoxChartType3D;

            if (listBox.SelectedIndex < 0)
                return;

            try
            {
                SharpGraph chart = wizardForm.PreviewControl;
                ChartTypeDescriptor typeDesc = (ChartTypeDescriptor)((ChartTypeItem)listBox.SelectedItem).Object;

                applyChartType(chart, typeDesc, null);
            }
            catch (Exception ex)
            {
                // Errors from applying the type are shown in a message box titled with the
                // wizard's text instead of propagating.
                MessageBox.Show(this.TopLevelControl, ex.Message, wizardForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null area makes it recurse once per chart area. For one area it detaches that area's
        /// series, removes them, sets the first axis type from the descriptor, applies the
        /// descriptor and re-adds each series, then relinks it to axes 0 and 2. Series of other
        /// areas are left untouched.
        /// </summary>
        private void applyChartType(SharpGraph chart, ChartTypeDescriptor typeDesc, ChartArea area)
        {
            if (area == null)
            {
                foreach (ChartArea area1 in chart.ChartAreas)
                {
                    applyChartType(chart, typeDesc, area1);
                }
                return;
            }

            // Copy all series of specific area, preserve setting of other areas.
            SeriesCollection savedSeries = new SeriesCollection();
            foreach (Series s in chart.Series)
            {
                if (s.ChartArea == area)
                {
                    savedSeries.Add(s);
                    // Break all links.
                    s.AxisX = s.AxisY = null;
                    s.ChartArea = null;
                }
            }

            // Remove old series of selected area
            foreach (Series s in savedSeries)
                chart.Series.Remove(s);

            AxisType xAxisType = typeDesc.CatgAxis ? AxisType.Categorical : AxisType.Numerical;
            area.Axes[0].AxisType = xAxisType;

            // Apply new settings, add back, establish links.
            foreach (Series s in savedSeries)
            {
                typeDesc.ApplyToSeries(s);
                // Re-added series end up after the other areas' series in chart.Series.
                chart.Series.Add(s);

                // Set back area & axes, however di is lost.
                s.ChartArea = area;
                s.AxisX = area.Axes[0];
                s.AxisY = area.Axes[2];
            }

            // Process color 
            bool isDmChartTypeByArea = typeDesc.ChartType == ChartType.Doughnut3D
                || typeDesc.ChartType == ChartType.Doughnut
                || typeDesc.ChartType == ChartType.Funnel3D
                || typeDesc.ChartType == ChartType.Funnel
                || typeDesc.ChartType == ChartType.Pyramid3D
                || typeDesc.ChartType == ChartType.Pyramid;

            // Set/rollback color per series/segment if changed applicability
            if (previousChartIsDFP ^ isDmChartTypeByArea)
            {
                // Doughnut, funnel and pyramid types take the chart palette. Leaving them returns
                // series to ColorPalette.None (their own default). The flag makes this happen once per
                // transition, so palettes set later by the user are kept.
                foreach (Series s in chart.Series)
                {
                    if (s.ChartArea == area)
                        s.ColorPalette = isDmChartTypeByArea ? chart.ColorPalette : ColorPalette.None;
                }
                previousChartIsDFP = isDmChartTypeByArea;
            }

            // Update doughnut 3d view settings single-endedly
            if (previousChartIsDoughnut3D ^ typeDesc.ChartType == ChartType.Doughnut3D)
            {
                // For example, applying Doughnut3D after another type sets vertical rotation to 37
                // and horizontal rotation to 0. Leaving it resets only the vertical rotation to 0.
                // Applying Doughnut3D twice in a row changes nothing.
                if (typeDesc.ChartType == ChartType.Doughnut3D)
                {
                    area.Projection.VerticalRotation = 37f;
                    area.Projection.HorizontalRotation = 0;

                }
                else
                {
                    area.Projection.VerticalRotation = 0;
                }

                previousChartIsDoughnut3D = typeDesc.ChartType == ChartType.Doughnut3D;
            }
        }
        #endregion

        #region Event Handlers (UI)

        /// <summary>
        /// Runs after the tab has changed, so the list of the tab just left holds the old
        /// selection. It switches the first area's projection, refreshes the view toolbar when
        /// entering 3D, and selects the complementary type in the new list. That selection reaches
        /// the chart through listBoxChartType_SelectedIndexChanged.
        /// </summary>
        private void tabControl3D_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set type including 2d/3d.
            bool is2D = this.tabControl3D.SelectedTab == this.tabPage2D;

            ChartTypeDescriptor oldTypeDesc;
            System.Windows.Forms.ListBox old = !is2D ? this.listBoxChartType : this.listBoxChartType3D;

            if (old.SelectedIndex >= 0)
            {
                oldTypeDesc = (ChartTypeDescriptor)((ChartTypeItem)old.SelectedItem).Object;
            }
            else
            {
                oldTypeDesc = ChartTypeDescriptor.Empty;
            }

            ChartArea area = wizardForm.PreviewControl.ChartAreas[0];
            area.Projection.ProjectionType = is2D ? ProjectionType.Identical : ProjectionType.Orthogonal;

            if (!is2D)
            {
                // Update view properties toolbar with 3D chart area
                toolBarViewProperties.InitFrom(area);
            }

            ChartTypeDescriptor complType = ChartTypeDescriptor.GetComplementaryType(oldTypeDesc);
            UpdateTypeSelection(complType);
        }

        private void checkBoxSwapAxes_CheckedChanged(object sender, EventArgs e)
        {
            // Only the first chart area follows this check box.
            this.wizardForm.PreviewControl.ChartAreas[0].SwapAxesDirection = (sender as System.Windows.Forms.CheckBox).Checked;
        }

        #endregion
    }
}
