/*
 * Builds the smart-panel page that edits the chart's border and background fill.
 * InitializeComponent wraps the chart's Style in one StyleDesigner, sited like the chart, and
 * hands that same wrapper to both the border and fill editors, so both edit one style object. With
 * layout suspended, it then replaces the page's controls with the heading, border editor and fill
 * editor.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using UI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

	/// <summary>
	/// The "Appearance" page.
	/// </summary>
    internal partial class ChartAppearancePage : ChartPageBase
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartAppearancePage"/> class.
        /// </summary>
        /// <param name="designer">Input.</param>
        public ChartAppearancePage(DvChartDesigner designer)
            : base(designer, "Appearance_Panel")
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
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner style = new DdrDesigner.Designers.StyleDesigner(this.Chart.Style, this.Chart) { Site = this.Chart.Site };

            this._styleBorderEditor = new UI.DesignerActionUI.Controls.StyleBorderEditor(this.ServiceProvider, style, this.Chart);
            this._styleFillEditor = new UI.DesignerActionUI.Controls.StyleBackgroundFillEditor(this.ServiceProvider, style, this.Chart, true, false);
            this._headingLabel = new UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            using (var suspender = new Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                this._headingLabel.Text = Resources.DvChartSmartPanel.AppearancePageHeading;

                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._styleBorderEditor);
                this.Controls.Add(this._styleFillEditor);
            }
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
	    public override System.Guid UserContext
	    {
	        // Returns the same context id for every instance, whatever is selected in the chart.
	        get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartAreaContext; }
	    }
	    #endregion
    }
}
