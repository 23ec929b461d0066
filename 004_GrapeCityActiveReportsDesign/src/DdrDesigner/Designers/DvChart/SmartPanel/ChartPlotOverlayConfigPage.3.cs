/*
 * Builds a scrollable stack of property editors for the overlay selected in the owning overlays
 * list, showing only the properties that overlay exposes. Two label tables map property names to
 * captions: one for the overlay value, in string or double form, and one for settings such as
 * detail level, period, order and forecast ranges. An axis editor, when the overlay has an Axis
 * property, comes first in the stack. Changing the axis rebinds the value editor to whichever
 * value property the overlay exposes at that point. Selection changes from the list and visibility
 * changes rebuild the stack, and a cleared selection empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Automation;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerResources = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
using DesignControls = GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using ChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner;

    internal partial class ChartPlotOverlayConfigPage : ChartPageBase
    {
        public ChartPlotOverlayConfigPage(ChartDesigner designer, ChartPlotOverlaysListPage list) : base(designer, false, "OverlayLayout_Panel")
        {
            // Keys are property names looked up on the overlay with GetProperties().Find(name,
            // true), which ignores case; a property the overlay lacks gets no editor. Config
            // editors are added in the order this dictionary enumerates.
            _propertyNameLabels = new Dictionary<string, string>
            {
                {"DetailLevel", DesignerResources.OverlayDetailLevelLabel},
                {"Field", DesignerResources.OverlayFieldNameLabel},
                {"AggregateType", DesignerResources.OverlayAggregateTypeLabel},
                {"LegendLabel", DesignerResources.OverlayLegendLabel},
                {"Start", DesignerResources.OverlayStartLabel},
                {"End", DesignerResources.OverlayEndLabel},
                {"Order", DesignerResources.OverlayOrderLabel},
                {"Period", DesignerResources.OverlayPeriodLabel},
                {"ForwardForecastPeriod", DesignerResources.OverlayForwardForecastPeriodLabel},
                {"BackwardForecastPeriod", DesignerResources.OverlayBackwardForecastPeriodLabel},
                {"Intercept", DesignerResources.OverlayInterceptLabel}
            };

            // Both keys share one caption, so the value editor reads the same whichever of the two
            // properties the overlay exposes; when editors are created, _overlayValueEditor refers
            // to the last one.
            _valueNameLabels = new Dictionary<string, string>
            {
                {"StringValue", DesignerResources.OverlayValueLabel},
                {"DoubleValue", DesignerResources.OverlayValueLabel}
            };

            _ownerList = list;
            _ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;

            _currentOverlay = list.SelectedOverlay;
            this.VisibleChanged += OnVisibleChanged;

            if (_currentOverlay != null)
            {
                InitializeComponent();
            }
        }
        /// <summary>
        /// Rebuilds on every visibility change; with no overlay selected, each lookup is skipped
        /// through the null-conditional and the page shows an empty stack.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            InitializeComponent();  
        }

        /// <summary>
        /// Collects editors into a list first and then replaces all controls at once inside a
        /// suspended layout, so the stack is laid out a single time. Each call creates new editor
        /// instances.
        /// </summary>
        private void InitializeComponent()
        {
            var childControls = new List<Control>();

            // Axis
            if (_currentOverlay?.GetProperties().Find("Axis", true) != null)
            {
                _axisTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DesignerResources.OverlayAxisLabel, _currentOverlay, "Axis");

                childControls.Add(_axisTypeEditor);
                _axisTypeEditor.ValueChanged += AxisTypeChanged;
            };

            //Overlay value. Edits a details/forecast value
            //string or double
            _valueNameLabels.Select(x => new { propertyName = x.Key, label = x.Value })
                .ForEach(x =>
                {
                    if (_currentOverlay?.GetProperties().Find(x.propertyName, true) != null)
                    {
                        _overlayValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, x.label, _currentOverlay, x.propertyName);
                        childControls.Add(_overlayValueEditor);
                    }
                });

            //Overlay config
            _propertyNameLabels.Select(x => new { propertyName = x.Key, label = x.Value })
                .ForEach(x =>
                {
                    if (_currentOverlay?.GetProperties().Find(x.propertyName, true) != null)
                    {
                        var configEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, x.label, _currentOverlay, x.propertyName);
                        childControls.Add(configEditor);
                    }
                });

            //final bits
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(Stack(true, childControls.ToArray()));
                AutoScroll = true;
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Re-queries the overlay's properties after the axis edit and assigns a fresh
        /// ComponentProperty binding to the existing value editor, so it follows the overlay
        /// without rebuilding the page.
        /// </summary>
        private void AxisTypeChanged(object sender, EventArgs e)
        {
            _valueNameLabels.Select(x => new { propertyName = x.Key, label = x.Value })
                .ForEach(x =>
                {
                    if (_currentOverlay?.GetProperties().Find(x.propertyName, true) != null)
                    {
                        _overlayValueEditor.ComponentProperty = ComponentProperty.Create(_currentOverlay, x.propertyName);
                    }
                }
            );
        }

        private void DiscardComponent()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
            }

            _isInitialized = false;
        }

        /// <summary>
        /// A non-null selection always triggers a full rebuild, whether or not the page was
        /// populated, which picks up the new overlay's own set of exposed properties; a null
        /// selection clears the page only when it had been built.
        /// </summary>
        private void OnSelectedOverlayChanged(object sender, EventArgs e)
        {
            _currentOverlay = _ownerList.SelectedOverlay;

            if (_currentOverlay != null && _isInitialized == false)
            {
                InitializeComponent();
            }
            else if (_currentOverlay != null && _isInitialized)
            {
                InitializeComponent();
            }
            else if (_currentOverlay == null && _isInitialized)
            {
                DiscardComponent();
            }
        }
        public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayLayoutContext;
    }
}
