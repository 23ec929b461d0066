/*
 * Edits the chart legend's visibility, smart settings, layout, position and inside-plot-area
 * options through five typed value editors, each bound to a property of Chart.Legend. Each bound
 * property is also registered for update notification with the chart and its Legend property
 * descriptor. The constructor builds the editors first and then calls UpdateUI, so their enabled
 * state matches the current legend values. After that, changes to the two checkboxes call UpdateUI
 * again.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// The page used to display the General panel on Smart Panel for legend.
    /// </summary>
    internal class ChartLegendGeneralPage : ChartPageBase
    {
        #region Private Member Variables
        private TypedValueEditor _typedValueShowChartLegend;
        private TypedValueEditor _typedValueUseSmartSettings;
        private TypedValueEditor _typedValueLayout;
        private TypedValueEditor _typedValuePosition;
        private TypedValueEditor _typedValueDisplayInsidePlotArea;
        private ChildPanelHeadingLabel _headingLabel;
        /// <summary>
        /// False while InitializeComponent is running, so ValueChanged events raised during setup
        /// do not reach UpdateUI.
        /// </summary>
        private bool _isInitialized;
        #endregion

        #region Ctors
        internal ChartLegendGeneralPage(ChartDesigner designer)
            : base(designer, "General_Panel")
        {
            InitializeComponent();
            // Runs once after construction because events were ignored during setup.
            UpdateUI();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes typed value editors.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;

            var propertycb1 = ComponentProperty.Create(Chart.Legend, "Visible");
            propertycb1.AddComponentUpdateNotification(Chart, LegendDescriptor);
            _typedValueShowChartLegend =
                new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                                     ChartLegendSmartPanel.ChartLegendShowLegendLabel, propertycb1);

            var propertycb2 = ComponentProperty.Create(Chart.Legend, "UseSmartSettings");
            propertycb2.AddComponentUpdateNotification(Chart, LegendDescriptor);
            _typedValueUseSmartSettings =
                new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                                     ChartLegendSmartPanel.ChartLegendUseSmartSettingsLabel, propertycb2);

            var propertycb3 = ComponentProperty.Create(Chart.Legend, "Layout");
            propertycb3.AddComponentUpdateNotification(Chart, LegendDescriptor);
            _typedValueLayout =
                new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                     ChartLegendSmartPanel.ChartLegendLayoutLabel, propertycb3);

            var propertycb4 = ComponentProperty.Create(Chart.Legend, "Position");
            propertycb4.AddComponentUpdateNotification(Chart, LegendDescriptor);
            _typedValuePosition =
                new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                     ChartLegendSmartPanel.ChartLegendPositionLabel, propertycb4);

            var propertycb5 = ComponentProperty.Create(Chart.Legend, "InsidePlotArea");
            propertycb5.AddComponentUpdateNotification(Chart, LegendDescriptor);
            _typedValueDisplayInsidePlotArea =
                new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                                     ChartLegendSmartPanel.ChartLegendShowLegendInPlotAreaLabel, propertycb5);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartLegendSmartPanel.LegendGeneralTitle;
                _typedValueShowChartLegend.ValueChanged += OnCheckedValueChanged;
                _typedValueUseSmartSettings.ValueChanged += OnCheckedValueChanged;
                Controls.Add(_headingLabel);
                Controls.Add(_typedValueShowChartLegend);
                Controls.Add(_typedValueUseSmartSettings);
                Controls.Add(_typedValueLayout);
                Controls.Add(_typedValuePosition);
                Controls.Add(_typedValueDisplayInsidePlotArea);
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Handles ValueChanged event for the legend's visibility and smart settings checkboxes.
        /// </summary>
        private void OnCheckedValueChanged(object sender, EventArgs e)
        {
            if (_isInitialized)
                UpdateUI();
        }

        /// <summary>
        /// Example: Visible true and UseSmartSettings true leaves the smart settings box enabled
        /// but disables layout, position and inside-plot-area. Visible false disables all four.
        /// </summary>
        private void UpdateUI()
        {
            // The unboxing cast requires the editor's Value to be a bool; a null or other type
            // throws.
            var isVisible = (bool)_typedValueShowChartLegend.Value;
            _typedValueUseSmartSettings.Enabled = isVisible;
            var useSmartSettings = (bool)_typedValueUseSmartSettings.Value;
            isVisible = isVisible && !useSmartSettings;
            _typedValueLayout.Enabled = isVisible;
            _typedValuePosition.Enabled = isVisible;
            _typedValueDisplayInsidePlotArea.Enabled = isVisible;
        }
        #endregion    // Private Methods

        #region Public Properties
        /// <summary>
        /// Names the General page's context, whereas the home page reports the context of whichever
        /// child step is current.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.ChartLegendSPGeneralContext;
        #endregion    // Public Properties
    }
}
