/*
 * Builds the chart axis "Other" smart panel page: editors for the axis cross-at point, side
 * margins, interlaced strips and reversed order, plus a reference line group with value, border
 * style and legend label on the value axis only. Each editor is bound by property name either to
 * SelectedAxis or to a wrapper around that axis's reference line. When the base class reports a
 * new selected axis, the page rebuilds every binding against it. The nested wrapper exposes the
 * reference line's Value and LegendLabel as component properties and reports edits as changes to
 * the owning chart.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartAxisOtherPage : ChartAxisPageBase
    {
        // The UI components, which will be shown on the page;
        private TypedValueEditor _typedValueCrossAt;
        private TypedValueEditor _typedValueSideMargins;
        private TypedValueEditor _typedValueInterlaced;
        private TypedValueEditor _typedValueReversed;
        private ChildPanelHeadingLabel _headingLabel;
        /// <summary>
        /// These four fields are assigned only by CreateReferenceLineControls, so they hold editors
        /// only on the value axis.
        /// </summary>
        private ControlGroupHeadingLabel _referenceLineLabel;
        private StyleBorderEditor _referenceLineStyleEditor;
        private TypedValueEditor _referenceLineValue;
        private TypedValueEditor _referenceLineLegendLabel;

        /// <summary>
        /// Initializes a new instance of y-axis <see cref="ChartAxisOtherPage"/> for the smart panel container.
        /// </summary>
        /// <param name="chartDesigner">Chart designer</param>
        public ChartAxisOtherPage(ChartDesigner chartDesigner)
            : this(chartDesigner, isCategoryAxis: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ChartAxisOtherPage"/> for the smart panel container.
        /// </summary>
        /// <param name="chartDesigner">Chart designer</param>
        /// <param name="isCategoryAxis"><c>True</c> when it is category axis.</param>
        public ChartAxisOtherPage(ChartDesigner chartDesigner, bool isCategoryAxis)
            : base(chartDesigner, isCategoryAxis, "Other_Panel")
        {
            // Runs after the base constructor, so Chart, ServiceProvider and the initial
            // SelectedAxis already exist when the editors are bound.
            InitializeComponent();
        }

        /// <summary>
        /// The reference line editors are created before any control is added, so
        /// AddReferenceLineControls can run last. That gives the display order: heading, the four
        /// axis editors, then the reference line group. Controls.Clear drops anything already on
        /// the page, and the layout transaction defers layout until all additions are done.
        /// </summary>
        private void InitializeComponent()
        {
            _typedValueCrossAt = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, ChartAxes.ChartAxisOtherCrossAtLabel,
                SelectedAxis, "CrossAt");

            _typedValueSideMargins = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel, ChartAxes.ChartAxisOtherSideMarginsLabel,
                SelectedAxis, "Margin");

            _typedValueInterlaced = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel, ChartAxes.ChartAxisOtherInterlacedStripsLabel,
                SelectedAxis, "Interlaced");

            _typedValueReversed = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel, ChartAxes.ChartAxisOtherReversedLabel,
                SelectedAxis, "Reverse");

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using(new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = ChartAxes.AxisOtherTitle;

                CreateReferenceLineControls();

                Controls.Add(_headingLabel);
                Controls.Add(_typedValueCrossAt);
                Controls.Add(_typedValueSideMargins);
                Controls.Add(_typedValueInterlaced);
                Controls.Add(_typedValueReversed);

                AddReferenceLineControls();
            }
        }

        /// <summary>
        /// Gets the context for the page.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                // The X and Y versions of this page report different contexts, chosen by the axis
                // kind fixed at construction.
                return IsXAxis ? SmartPanelContexts.ChartXAxisSPOtherContext : SmartPanelContexts.ChartYAxisSPOtherContext;
            }
        }

        /// <summary>
        /// Notifies the presence of changing a selected axis.
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            // Bind the controls of current page to the member of selected axis.
            _typedValueCrossAt.ComponentProperty = ComponentProperty.Create(SelectedAxis, "CrossAt");
            // These property names must match the ones used in InitializeComponent, or the editor
            // would switch to a different axis member after a selection change.
            _typedValueSideMargins.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Margin");
            _typedValueInterlaced.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Interlaced");
            _typedValueReversed.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Reverse");

            // The reference line editors read SelectedAxis.ReferenceLine, so they are rebound here
            // with a wrapper built for the newly selected axis.
            UpdateReferenceLineControls();
        }

        private void CreateReferenceLineControls()
        {
            if (IsXAxis)
                return; // Reference line is not available for x-axis.

            // The Chart is passed as owner, so edits made through this wrapper raise change
            // notifications against the chart. One wrapper instance serves both the Value and
            // LegendLabel editors.
            ReferenceLineWrapper referenceLineWrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);

            _referenceLineLabel = new ControlGroupHeadingLabel(ServiceProvider);
            _referenceLineLabel.Text = ChartAxes.ChartAxisOtherReferenceLineLabel;

            _referenceLineValue = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove,
                ChartAxes.ChartAxisOtherReferenceLineValueLabel,
                referenceLineWrapper, "Value");
            _referenceLineValue.Indentions = 1;

            // The border editor gets its own StyleDesigner over the reference line's style, sited
            // on the chart's site like the axis style page does.
            StyleDesigner lineStyle = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart)
            { Site = Chart.Site };
            _referenceLineStyleEditor = new StyleBorderEditor(ServiceProvider,
                lineStyle,
                Chart,
                showOwnerProperties: true,
                ChartAxes.ChartAxisOtherLineBorderLabel);
            _referenceLineStyleEditor.Indentions = 1;

            _referenceLineLegendLabel = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove,
                ChartAxes.ChartAxisOtherReferenceLineLegendLabel,
                referenceLineWrapper, "LegendLabel");
            _referenceLineLegendLabel.Indentions = 1;
        }

        private void AddReferenceLineControls()
        {
            if (IsXAxis)
                return; // Reference line is not available for x-axis.

            Controls.Add(_referenceLineLabel);
            Controls.Add(_referenceLineValue);
            Controls.Add(_referenceLineStyleEditor);
            Controls.Add(_referenceLineLegendLabel);
        }

        /// <summary>
        /// Checks IsXAxis before reading the reference line fields, because on the category axis
        /// they are null when this runs.
        /// </summary>
        private void UpdateReferenceLineControls()
        {
            if (IsXAxis)
                return; // Reference line is not available for x-axis.

            ReferenceLineWrapper referenceLineWrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);

            _referenceLineValue.ComponentProperty = ComponentProperty.Create(referenceLineWrapper, "Value");
            _referenceLineLegendLabel.ComponentProperty = ComponentProperty.Create(referenceLineWrapper, "LegendLabel");

            StyleDesigner lineStyle = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart)
            { Site = Chart.Site };
            _referenceLineStyleEditor.RebindStyle(lineStyle);
        }

        /// <summary>
        /// Adapts a ReferenceLine to IComponent so TypedValueEditor can bind to its Value and
        /// LegendLabel by name. It has no site of its own: Site returns the owner's site, and
        /// setting it throws NotSupportedException.
        /// </summary>
        private sealed class ReferenceLineWrapper : IComponent, IDisposable
        {
            private readonly ReferenceLine _realReferenceLine;
            private readonly ReportItem _owner;
            private EventHandler _disposed;

            public ReferenceLineWrapper(ReportItem owner, ReferenceLine referenceLine)
            {
                _owner = owner;
                _realReferenceLine = referenceLine;
            }

            [TypeConverter(typeof(Tools.StringExpressionInfoConverter))]
            [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public ExpressionInfo Value
            {
                get { return _realReferenceLine.Value; }
                set
                {
                    // The write and the change notification happen only when != reports the new
                    // value as different, so re-assigning the current value raises no change
                    // event.
                    if (_realReferenceLine.Value != value)
                    {
                        _realReferenceLine.Value = value;

                        RaiseComponentChanged();
                    }
                }
            }

            public string LegendLabel
            {
                get { return _realReferenceLine.LegendLabel; }
                set
                {
                    if (_realReferenceLine.LegendLabel != value)
                    {
                        _realReferenceLine.LegendLabel = value;
                        RaiseComponentChanged();
                    }
                }
            }

            private void RaiseComponentChanged()
            {
                // With no owner, no site, or no IComponentChangeService, the edit is still stored
                // but nobody is notified.
                if (_owner != null)
                {
                    if (_owner.Site!=null)
                    {
                        if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService changed))
                        {
                            return;
                        }

                        // Null member and null old and new values tell listeners only that the
                        // owner changed, not which property changed.
                        changed.OnComponentChanged(_owner, null, null, null);
                    }
                }
            }

            public ISite Site
            {
                get
                {
                    return _owner.Site;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public event EventHandler Disposed
            {
                add
                {
                    // Lock-free add: read the current delegate, combine it with the new handler,
                    // and store the result only if the field still holds what was read. If another
                    // thread changed it first, CompareExchange returns that newer delegate and the
                    // loop retries on top of it. For example, with handler A present, adding B
                    // stores A+B unless the field moved in between.
                    var originOnDisposed = _disposed;
                    EventHandler wantedOnDisposed;
                    do
                    {
                        wantedOnDisposed = originOnDisposed;
                        var newOnDispose = (EventHandler)Delegate.Combine(wantedOnDisposed, value);
                        originOnDisposed = Interlocked.CompareExchange(ref _disposed, newOnDispose, wantedOnDisposed);
                    } while (originOnDisposed != wantedOnDisposed);
                }
                remove
                {
                    // Same compare-and-retry loop as add, using Delegate.Remove. Removing a
                    // handler that is not present leaves the delegate unchanged.
                    var originOnDisposed = _disposed;
                    EventHandler wantedOnDisposed;
                    do
                    {
                        wantedOnDisposed = originOnDisposed;
                        var newOnDispose = (EventHandler)Delegate.Remove(wantedOnDisposed, value);
                        originOnDisposed = Interlocked.CompareExchange(ref _disposed, newOnDispose, wantedOnDisposed);
                    } while (originOnDisposed != wantedOnDisposed);
                }
            }

            public void Dispose()
            {
                // Dispose releases nothing; it only notifies Disposed subscribers.
                OnDisposed();
            }

            private void OnDisposed()
            {
                // With no subscribers the field is null and nothing is invoked.
                _disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
