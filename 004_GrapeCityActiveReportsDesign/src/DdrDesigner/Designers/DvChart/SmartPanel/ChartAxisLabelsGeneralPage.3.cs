/*
 * Builds the smart-panel "General" page for the selected axis's labels. InitializeComponent binds
 * editors to the axis and its LabelStyle. It creates the LabelField editor only for an X axis and
 * the LabelRowCount editor only when AxisUtils.IsRowCountVisible allows it, then adds only the
 * editors that are non-null. The page subscribes to the axis's TypeChanged, so a type change
 * rebuilds the page and these optional editors appear or disappear.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using UI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

	/// <summary>
	/// The "General" page.
	/// </summary>
    internal partial class ChartAxisLabelsGeneralPage : ChartPageBase
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartAxisLabelsGeneralPage"/> class.
        /// </summary>
        /// <param name="designer">Input.</param>
        public ChartAxisLabelsGeneralPage(DvChartDesigner designer)
            :base(designer, "AxisLabelsGeneral_Panel")
        {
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

            axisDesigner.TypeChanged -= this.Axis_TypeChanged;
            axisDesigner.TypeChanged += this.Axis_TypeChanged;

            UI.DesignerActionUI.Controls.ComponentProperty prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, "Labels");
            this._showLabels = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, Resources.DvChartSmartPanel.ShowLabelsCheckLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, "Format");
            this._labelsFormat = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.FormatLabel, prop);

            if (axisDesigner.Type == GrapeCity.ActiveReports.PageReportModel.DV.AxisType.X)
            {
                prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, "LabelField");
                this._labelsField = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.LabelFieldLabel, prop);
            }
            else
            {
                this._labelsField = null;
            }

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, "LabelAngle");
            this._labelsAngle = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.AngleLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner.LabelStyle, "WritingMode");
            this._labelsWritingMode = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.WritingMode, prop);

            if (DdrDesigner.Designers.DvChart.Designers.Converters.AxisUtils.IsRowCountVisible(axisDesigner))
            {
                prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, "LabelRowCount");
                this._labelsRowCount = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.RowCountLabel, prop);
            }
            else
            {
                this._labelsRowCount = null;
            }

            using (var suspender = new Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(this._showLabels);
                this.Controls.Add(this._labelsFormat);
                if (this._labelsField != null)
                {
                    this.Controls.Add(this._labelsField);
                }
                this.Controls.Add(this._labelsAngle);
                this.Controls.Add(this._labelsWritingMode);
                if (this._labelsRowCount != null)
                {
                    this.Controls.Add(this._labelsRowCount);
                }
            }
        }

        private void Axis_TypeChanged(object sender, System.EventArgs e)
        {
            // Removing the handler before adding it in InitializeComponent leaves one subscription
            // on the axis however often this rebuild runs.
            this.InitializeComponent();
        }

        /// <inheritdoc/>
	    protected override void Dispose(bool disposing)
	    {
            // Detaches from the axis selected at disposal time; if the selection is not an
            // AxisDesigner, nothing is unsubscribed.
            AxisDesigner axisDesigner = this.ChartDesigner.SelectedItem as AxisDesigner;
            if (axisDesigner != null)
            {
                axisDesigner.TypeChanged -= this.Axis_TypeChanged;
            }
            base.Dispose(disposing);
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
