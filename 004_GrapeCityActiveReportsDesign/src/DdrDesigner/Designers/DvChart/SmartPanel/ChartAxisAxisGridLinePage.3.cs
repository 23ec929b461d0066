/*
 * Builds the smart-panel page for either the major or the minor gridlines of the selected axis.
 * One flag decides which: it picks the MajorGridStyle/MinorGridStyle and
 * MajorTickStyle/MinorTickStyle objects and the prefix for property names. InitializeComponent
 * binds each editor to a property and stacks all of them in one auto-scrolling column.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using UI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

	/// <summary>
	/// The "Major Gridlines" or "Minor Gridlines" page.
	/// </summary>
    internal partial class ChartAxisAxisGridLinePage : ChartPageBase
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartAxisAxisGridLinePage"/> class.
        /// </summary>
        /// <param name="designer">Input.</param>
        /// <param name="isMajor">True to designate the "Major Gridlines" page.</param>
        public ChartAxisAxisGridLinePage(DvChartDesigner designer, bool isMajor) : base(designer, false, "AxisGridLine_Panel")
        {
            this._isMajor = isMajor;
            // The prefix is joined to property names, e.g. "Major" + "Grid" binds MajorGrid and
            // "Minor" + "TickSize" binds MinorTickSize.
            this.namePrefix = isMajor ? "Major" : "Minor";

            // Runs only after both fields are set, because it reads them.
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

            this._headingLabel = new UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            this._headingLabel.Text = this._isMajor ? Resources.DvChartSmartPanel.MajorGridPageHeading : Resources.DvChartSmartPanel.MinorGridPageHeading;

            UI.DesignerActionUI.Controls.ComponentProperty prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, this.namePrefix + "Grid");
            this._gridlinesVisible = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, Resources.DvChartSmartPanel.ShowGridCheckLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, this.namePrefix + "Unit");
            this._gridInterval = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.GridIntervalLabel, prop);

            this._gridAppearanceGroupLabel = new UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);

            this._gridAppearanceGroupLabel.Text = Resources.DvChartSmartPanel.GridAppearanceGroupLabel;

            LineStyleDesigner gridStyle = this._isMajor ? axisDesigner.MajorGridStyle : axisDesigner.MinorGridStyle;

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(gridStyle, "Color");
            this._gridColor = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ColorLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(gridStyle, "Width");
            this._gridLineWeight = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.WidthLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(gridStyle, "Style");
            this._gridLineStyle = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.StyleLabel, prop);

            this._tickMarkAppearanceGroupLabel = new UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);

            this._tickMarkAppearanceGroupLabel.Text = Resources.DvChartSmartPanel.TickMarkAppearanceGroupLabel;

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, this.namePrefix + "TickSize");
            this._tickMarkSize = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SizeLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(axisDesigner, this.namePrefix + "Ticks");
            this._tickMarkPosition = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.PositionLabel, prop);

            LineStyleDesigner tickStyle = this._isMajor ? axisDesigner.MajorTickStyle : axisDesigner.MinorTickStyle;

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(tickStyle, "Color");
            this._tickColor = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ColorLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(tickStyle, "Width");
            this._tickLineWeight = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.WidthLabel, prop);

            prop = UI.DesignerActionUI.Controls.ComponentProperty.Create(tickStyle, "Style");
            this._tickLineStyle = new UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.StyleLabel, prop);

            using (var suspender = new Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(Stack(true, this._headingLabel, this._gridInterval, this._gridAppearanceGroupLabel, this._gridlinesVisible, this._gridColor, this._gridLineWeight, this._gridLineStyle, this._tickMarkAppearanceGroupLabel, this._tickMarkPosition, this._tickMarkSize, this._tickColor, this._tickLineWeight, this._tickLineStyle));
                this.AutoScroll = true;
            }
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
	    public override System.Guid UserContext
	    {
	        get
            {
                return this._isMajor ? GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartAxisMajorGridlineContext : GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartAxisMajorGridlineContext;
	        }
	    }
	    #endregion
    }
}
