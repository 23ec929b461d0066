/*
 * Chart type gallery page of the chart smart panel, in a simple or an advanced mode. The
 * constructor picks simple mode only when the current Type is one of
 * SimpleChartGalleryPanel.GetChartTypes() and 3D is not enabled. Init builds the controls, then
 * pushes the current Type and Subtype into the gallery while _isInitialized is false, so the
 * change events raised by that push are not written back. Afterwards, the gallery's type and
 * subtype events write Properties["Type"] and Properties["Subtype"], and the 3D check box writes
 * ThreeDProperties.Enabled. The Advanced button in simple mode switches to advanced mode by
 * running Init again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGalleryPage : ChartPageBase
	{
		private CheckBoxEx checkBoxThreeD;
		private BaseChartGalleryPanel chartGallery;
		private bool _isInitialized;
		private ButtonEx _advancedButton;
		private bool _useSimpleMode = false;

		public ChartGalleryPage(ChartDesigner designerActionList)
			: base(designerActionList, false, "Gallery_Panel")
		{
			var chartTypes = SimpleChartGalleryPanel.GetChartTypes();
			var chartType = (ChartType) Properties["Type"];

			foreach (var ct in chartTypes)
            {
				if (ct == chartType)
                {
					_useSimpleMode = true;
					break;
                }
            }

			var designThreeDProperties = Properties["ThreeDProperties"] as DesignThreeDProperties;

			if (designThreeDProperties != null)
			{
				var val = designThreeDProperties.GetValue("Enabled");

				// Enabled 3D forces advanced mode, because only that mode has the 3D check box.
				if (val is bool && (bool)val)
					_useSimpleMode = false;
			}

			this.Init();
		}

		private void Init()
        {
			// Every handler returns early while this flag is false. This covers the Checked and
			// ChartType assignments made during setup, which raise change events.
			_isInitialized = false;
			this.InitializeComponent();
			this.SetSelectedChartTypes();
			_isInitialized = true;
		}

		/// <summary>
		/// Controls.Clear removes the previous mode's controls when Init runs again after the
		/// Advanced button is clicked.
		/// </summary>
		private void InitializeComponent()
		{
			this.Controls.Clear();

			using (SuspendLayoutTransaction.Create(this))
			{
				if (!_useSimpleMode)
				{
					this.checkBoxThreeD =
						new CheckBoxEx(this.ServiceProvider);
					this.checkBoxThreeD.Text = ChartHomeSmartPanel.ChartGalleryThreeDRadioButtonText;
					this.checkBoxThreeD.CheckedChanged += ThreeDRadioButtonChangedHandler;
					this.checkBoxThreeD.TabStop = true;
					this.checkBoxThreeD.TabIndex = 1;
					this.checkBoxThreeD.Anchor = AnchorStyles.Left | AnchorStyles.Top;
					this.SetInitialSelected2D3D();
					this.Controls.Add(checkBoxThreeD);
				}
				this.chartGallery = this.CreatePanel();
				this.Controls.Add(chartGallery);

				if (_useSimpleMode)
				{
					this._advancedButton = new ButtonEx(this.ServiceProvider, null);
					this._advancedButton.Text = ChartHomeSmartPanel.ChartAdvancedButtonLabel;
					this._advancedButton.Click += OnAdvancedButtonClick;
					this._advancedButton.TextAlign = ContentAlignment.MiddleCenter;
					this.Controls.Add(_advancedButton);
				}
			}
		}

		private BaseChartGalleryPanel CreatePanel()
		{
			BaseChartGalleryPanel panel;

			if (_useSimpleMode)
            {
				panel = new SimpleChartGalleryPanel(ServiceProvider);
				panel.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				panel.Width = this.ClientSize.Width;
				panel.Height = panel.HostPanelHeight;
			}
			else
            {
				panel = new AdvancedChartGalleryPanel(ServiceProvider);
				panel.Anchor = AnchorStyles.Bottom|AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				// Advanced mode only: the check box already exists here, and the gallery fills the
				// space from just below it to the page bottom.
				panel.Top = this.checkBoxThreeD.Bottom + ControlRendering.ChartGalleryInfo.ThreeDControlListBoxSpacing;
				panel.Width = this.ClientSize.Width;
				panel.Height = this.ClientSize.Height - panel.Top;
			}

			panel.TabStop = false;
			panel.ChartSubtypeChanged += OnChartSubtypeChanged;
			panel.ChartTypeChanged += OnChartTypeChanged;
			return panel;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			if (!_useSimpleMode)
				return;

			// The guard keeps layout passes raised while controls are still being built from
			// touching the Advanced button before it exists.
			if (!_isInitialized)
				return;

			using (Graphics g = this.CreateGraphics())
			{
				// The button is sized to its text plus padding and right-aligned below the
				// gallery. For example, text 60×15 with padding 10 gives 70×25, placed at
				// ClientSize.Width − 70.
				SizeF textSize = g.MeasureString(this._advancedButton.Text, this._advancedButton.Font, this.ClientSize.Width);
				int padding = ((ButtonInfo)this._advancedButton.ControlInfo).ButtonTextPadding;
				this._advancedButton.Size = new Size(Convert.ToInt32(textSize.Width) + padding, Convert.ToInt32(textSize.Height) + padding);
				int left = this.ClientSize.Width - this._advancedButton.Width;
				int top = chartGallery.Bottom + ControlRendering.ChartGalleryInfo.AdvancedButtonControlListBoxSpacing;
				this._advancedButton.SetBounds(left, top, 0, 0, BoundsSpecified.Location);
			}
		}

		private void OnAdvancedButtonClick(object sender, EventArgs e)
        {
			if (!_isInitialized)
				return;

			// Init rebuilds the page in advanced mode and reapplies the current Type and Subtype.
			_useSimpleMode = false;

			this.Init();
		}

		private void OnChartSubtypeChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;
			Properties["Subtype"] = chartGallery.ChartSubtype;
		}

		private void OnChartTypeChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			Properties["Type"] = chartGallery.ChartType;
		}

		private void ThreeDRadioButtonChangedHandler(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			var threeDProperties = this.Properties["ThreeDProperties"] as DesignThreeDProperties;
			if (threeDProperties != null)
			{
				threeDProperties.SetValue("Enabled", this.checkBoxThreeD.Checked, true);
			}
		}

		private void SetSelectedChartTypes()
		{
			var chartSubtype = (ChartSubtype)base.Properties["Subtype"];
			this.chartGallery.ChartType = (ChartType)base.Properties["Type"];
			this.chartGallery.ChartSubtype = chartSubtype;
		}

		private void SetInitialSelected2D3D()
		{
			var threeDProperties = Properties["ThreeDProperties"] as DesignThreeDProperties;
			if (threeDProperties != null)
			{
				var val = threeDProperties.GetValue("Enabled");

				// A non-bool value leaves the check box at its default state.
				if (val is bool)
				{
					if (((bool)val) == true)
					{
						this.checkBoxThreeD.Checked = true;
						return;
					}

					this.checkBoxThreeD.Checked = false;
				}
			}
		}

		public override Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartSPGalleryContext; }
		}
	}
}
