namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using UI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

	/// <summary>
	/// The "Appearance" page.
	/// </summary>
    internal partial class ChartAxisLabelsAppearancePage : ChartPageBase
    {
        /// <summary>
        /// The axis whose TypeChanged event this page is subscribed to.
        /// </summary>
        private AxisDesigner _subscribedAxis;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartAxisLabelsAppearancePage"/> class.
        /// </summary>
        /// <param name="designer">Input.</param>
        public ChartAxisLabelsAppearancePage(DvChartDesigner designer)
            : base(designer, false, "AxisLabelsAppearance_Panel")
        {
            // InitializeComponent removes the TypeChanged handler before adding it, so repeated
            // rebuilds leave a single subscription.
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the UI controls.
        /// </summary>
        private void InitializeComponent()
        {
            AxisDesigner axisDesigner = this.ChartDesigner.SelectedItem as AxisDesigner;

            if (this._subscribedAxis != null)
            {
                this._subscribedAxis.TypeChanged -= this.Axis_TypeChanged;
            }
            axisDesigner.TypeChanged -= this.Axis_TypeChanged;
            axisDesigner.TypeChanged += this.Axis_TypeChanged;
            this._subscribedAxis = axisDesigner;

            this._styleFontEditor = new UI.DesignerActionUI.Controls.StyleFontEditor(this.ServiceProvider, axisDesigner.LabelStyle, this.Chart, true, true, true);

            this._paddingEditorLabel = new UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);

            this._paddingEditorLabel.Text = Resources.DvChartSmartPanel.PaddingGroupLabel;

            this._paddingEditor = new DdrDesigner.Designers.PaddingEditControl(this.ServiceProvider, axisDesigner.LabelStyle.Padding);

            using (var suspender = new Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(Stack(true, this._styleFontEditor, this._paddingEditorLabel, this._paddingEditor));
                this.AutoScroll = true;
            }
        }

        /// <inheritdoc/>
	    protected override void Dispose(bool disposing)
	    {
            // Detaches from the axis this page subscribed to, so a later type change does not
            // rebuild this page.
            AxisDesigner axisDesigner = this._subscribedAxis;
            // No axis may have been subscribed when the page is disposed.
            if (axisDesigner != null)
            {
                axisDesigner.TypeChanged -= this.Axis_TypeChanged;
            }
            base.Dispose(disposing);
        }

	    /// <summary>
	    /// A type change rebuilds the whole page. InitializeComponent clears the old controls
	    /// before adding new ones.
	    /// </summary>
	    private void Axis_TypeChanged(object sender, System.EventArgs e)
	    {
            this.InitializeComponent();
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
	    public override System.Guid UserContext
	    {
	        get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotLabelsGeneralContext; }
	    }
	    #endregion
    }
}
