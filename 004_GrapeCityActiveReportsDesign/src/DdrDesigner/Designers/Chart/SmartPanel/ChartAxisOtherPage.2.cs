/*
 * Builds the "Other" page of a chart axis smart panel. It holds editors for the axis CrossAt,
 * Margin, Interlaced and Reverse properties, bound to SelectedAxis. For the value axis only, it
 * adds a reference-line block. That block's Value and LegendLabel editors go through
 * ReferenceLineWrapper, which forwards reads and writes to the model ReferenceLine and reports
 * real changes on the owning chart through IComponentChangeService. When SelectedAxis changes,
 * every editor is kept but rebound, with a fresh wrapper and StyleDesigner for the new axis's
 * reference line.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using PageReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartAxisOtherPage : ChartAxisPageBase
    {
        #region Inner classes

        //class to construct ComponentProperty for ReferenceLine object
        //it is used to reuse the same Editor controls for different groupings
        private sealed partial class ReferenceLineWrapper : IComponent
        {
            /// <summary>
            /// The item is the owner that supplies Site and receives change notifications; the line
            /// is the model object whose properties are read and written directly, so edits land in
            /// the report model at once.
            /// </summary>
            public ReferenceLineWrapper(PageReportItem item, PageReportModel.ReferenceLine line)
            {
                _owner = item;
                _realReferenceLine = line;
            }

            /// <summary>
            /// The attributes are carried on the wrapper so that editors bound by property name
            /// through ComponentProperty see them on this property.
            /// </summary>
            [TypeConverter(typeof(Tools.StringExpressionInfoConverter))]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public ExpressionInfo Value
            {
                get { return _realReferenceLine.Value; }
                set
                {
                    // A value is written and announced only when the != comparison reports a
                    // difference, so re-entering the same value raises no change notification.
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
                // With no owner or an unsited owner, there is no design host to tell, so the
                // change is kept but not reported.
                if (_owner == null || _owner.Site == null)
                    return;
                var changeService = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (changeService == null)
                {
                    return;
                }
                // The owning report item is reported, not the wrapper, with null member and
                // values, so listeners see a general change of the whole chart item.
                changeService.OnComponentChanged(_owner, null, null, null);
            }

            #region IComponent Members

            /// <summary>
            /// Site is borrowed from the owner, so service lookups made through the wrapper reach
            /// the chart's services; reading it needs a non-null owner, and assigning it always
            /// throws.
            /// </summary>
            public ISite Site { get { return _owner.Site; } set { throw new NotSupportedException(); } }

            /// <summary>
            /// Notify subscribers of designer disposal.
            /// </summary>
            public event EventHandler Disposed;

            /// <summary>
            /// Dispose only raises Disposed; the wrapped reference line and the owner are left
            /// untouched.
            /// </summary>
            public void Dispose()
            {
                OnDisposed();
            }

            private void OnDisposed()
            {
                Disposed?.Invoke(this, EventArgs.Empty);
            }
            #endregion
        }

        #endregion


        /// <summary>
        /// The single-argument form passes false, so the base class binds SelectedAxis to
        /// Chart.ValueAxis and the reference-line block is built.
        /// </summary>
        public ChartAxisOtherPage(ChartDesigner chart) : this(chart, false)
        { }

        public ChartAxisOtherPage(ChartDesigner chart, bool isCategoryAxis)
            : base(chart, isCategoryAxis, "Other_Panel")
        {
            // The base constructor has already set SelectedAxis before this runs, so every editor
            // created here can bind to it immediately.
            InitializeComponent();
        }

        /// <summary>
        /// Method to instantiate all controls
        /// </summary>
        private void InitializeComponent()
        {
            _typedValueCrossAt = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherCrossAtLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.CrossAt));
            _typedValueSideMargins = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherSideMarginsLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Margin));
            _typedValueInterlaced = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherInterlacedStripsLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Interlaced));
            _typedValueReversed = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherReversedLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Reverse));
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartAxesSmartPanel.AxisOtherTitle;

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
        /// Method implements abstract method of UserContextSP
        /// </summary>
        public override Guid UserContext => IsXAxis ? Win.Internal.SmartPanelContexts.ChartXAxisSPOtherContext : Win.Internal.SmartPanelContexts.ChartYAxisSPOtherContext;

        /// <summary>
        /// This method updates ComponentProperty property for Editors
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            // The editor controls are reused; only their ComponentProperty is replaced so they
            // read and write the newly selected axis.
            _typedValueCrossAt.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.CrossAt));
            _typedValueSideMargins.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Margin));
            _typedValueInterlaced.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Interlaced));
            _typedValueReversed.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Reverse));
            // The reference-line editors must be rebound as well, or they would keep editing the
            // previous axis's reference line.
            UpdateReferenceLineControls();
        }

        /// <summary>
        /// This only creates the controls; it must run before AddReferenceLineControls, whose
        /// fields stay null otherwise.
        /// </summary>
        private void CreateReferenceLineControls()
        {
            //do not show the block for category axis
            if (IsXAxis)
                return;

            // One wrapper is shared by the Value and LegendLabel editors, with Chart as owner so
            // their edits are reported as chart changes.
            var rlWrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);
            _referenceLineLabel = new ControlGroupHeadingLabel(ServiceProvider);
            _referenceLineLabel.Text = ChartAxesSmartPanel.ChartAxisOtherReferenceLineLabel;

            _referenceLineValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherReferenceLineValueLabel, rlWrapper, nameof(GrapeCity.ActiveReports.PageReportModel.ReferenceLine.Value));
            _referenceLineValue.Indentions = 1;

            
            // The StyleDesigner wraps the reference line's own Style and is sited on the chart so
            // the border editor can reach the chart's services.
            var designer = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart) { Site = Chart.Site };
            _referenceLineStyleEditor = new StyleBorderEditor(ServiceProvider, designer, Chart, true, ChartAxesSmartPanel.ChartAxisOtherLineBorderLabel);
            _referenceLineStyleEditor.Indentions = 1;
        
            _referenceLineLegendLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherReferenceLineLegendLabel, rlWrapper, nameof(GrapeCity.ActiveReports.PageReportModel.ReferenceLine.LegendLabel));
            _referenceLineLegendLabel.Indentions = 1;
        
        }

        /// <summary>
        /// This is called after the four axis editors are added, which places the reference-line
        /// block at the bottom of the page.
        /// </summary>
        private void AddReferenceLineControls()
        {
            //do not show the block for category axis
            if (IsXAxis)
                return;

            Controls.Add(_referenceLineLabel);
            Controls.Add(_referenceLineValue);
            Controls.Add(_referenceLineStyleEditor);
            Controls.Add(_referenceLineLegendLabel);
        }

        /// <summary>
        /// The early return matches CreateReferenceLineControls: on the category axis these fields
        /// were never assigned.
        /// </summary>
        private void UpdateReferenceLineControls()
        {
            //the block is not created for category axis
            if (IsXAxis)
                return;

            // A new wrapper is needed because the previous one still points at the old axis's
            // ReferenceLine.
            var rlWrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);

            _referenceLineValue.ComponentProperty = ComponentProperty.Create(rlWrapper, nameof(GrapeCity.ActiveReports.PageReportModel.ReferenceLine.Value));
            _referenceLineLegendLabel.ComponentProperty = ComponentProperty.Create(rlWrapper, nameof(GrapeCity.ActiveReports.PageReportModel.ReferenceLine.LegendLabel));

            var designer = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart) { Site = Chart.Site };
            // RebindStyle keeps the existing border editor and points it at a designer for the new
            // reference line's style.
            _referenceLineStyleEditor.RebindStyle(designer);
        }
    }
}
