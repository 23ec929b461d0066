/*
 * Builds a smart-panel page for editing the point labels of the chart series selected in an owning
 * series list page. The outer page listens for the list's SelectedChartSeriesChanged event. On
 * each change it hands the series to a nested PointLabelEditor and rebinds a font editor to the
 * first data point's label style, or to a fresh Style when no usable data point exists. The nested
 * editor binds five typed value editors to that first point's DataLabel properties. It enables the
 * dependent fields only while labels are visible, reports edits to the designer's
 * IComponentChangeService, and caches its layout until the next OnLayout clears it.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Windows.Forms;
    using DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using ReportViewerWinForms.UI;
    using PageReportModel;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    internal partial class ChartDataSeriesValuesPointLabelsPage : ChartPageBase
    {
        public ChartDataSeriesValuesPointLabelsPage(ChartDesigner owner, ChartSeriesListPage pageSP)
            : base(owner, "Labels_Panel")
        {
            // _ownerList must be set before InitializeComponent, which reads its
            // SelectedChartSeries and subscribes to its change event.
            _ownerList = pageSP;
            InitializeComponent();
            // UpdateUI needs _pointLabelEditor and _fontEditor, so it can only run after
            // InitializeComponent has created them.
            UpdateUI();
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _pointLabelEditor = new PointLabelEditor(ServiceProvider, _ownerList.SelectedChartSeries, Chart);
                _fontEditor = new StyleFontEditor(ServiceProvider, new StyleDesigner(new Style(), Chart) { Site = Chart.Site }, Chart);
                _titleLabel = new ChildPanelHeadingLabel(ServiceProvider);
                _titleLabel.TabIndex = 0;
                _titleLabel.Text = Resources.ChartDataSmartPanel.PointLabels;
                Controls.Add(_titleLabel);
                Controls.Add(_pointLabelEditor);
                Controls.Add(_fontEditor);

                _ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
            }
        }

        /// <summary>
        /// True only when the selected series has a first data point with a DataLabel; every editor
        /// on this page reads and writes DataPoints[0] only.
        /// </summary>
        private bool IsSelectedSeriesValid
        {
            get
            {
                return
                    (_ownerList.SelectedChartSeries != null) &&
                    (_ownerList.SelectedChartSeries.DataPoints != null) &&
                    (_ownerList.SelectedChartSeries.DataPoints.Count > 0) &&
                    (_ownerList.SelectedChartSeries.DataPoints[0] != null) &&
                    (_ownerList.SelectedChartSeries.DataPoints[0].DataLabel != null);
            }
        }

        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            _pointLabelEditor.ChartSeries = _ownerList.SelectedChartSeries;
            if (IsSelectedSeriesValid)
            {
                DesignDataPointCollection dataPoints = _ownerList.SelectedChartSeries.DataPoints;
                // IsSelectedSeriesValid already guarantees a non-empty collection, so the
                // conditional always takes the DataLabel.Style branch here.
                _fontEditor.RebindStyle(new StyleDesigner((dataPoints != null && dataPoints.Count > 0) ? dataPoints[0].DataLabel.Style : new Style(), Chart) { Site = Chart.Site });
            }
            else
            {
                // With no usable series, the font editor is bound to a new Style that is not
                // attached to any data point.
                _fontEditor.RebindStyle(new StyleDesigner(new Style(), Chart) { Site = Chart.Site });
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.ChartDataValuesSPPointLabelsContext; }
        }

        /// <summary>
        /// Editor for the PointLabels in a chart series
        /// </summary>
        private partial class PointLabelEditor : DesignerActionContainer
        {
            /// <summary>
            /// A null chartSeries is accepted and leads to placeholder bindings, but owner is
            /// required because its Site supplies the change service and style designers.
            /// </summary>
            public PointLabelEditor(IServiceProvider serviceProvider, DesignChartSeries chartSeries, ReportItem owner)
                : base(serviceProvider, false)
            {
                _cachedLayoutSize = Size.Empty;
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                _chartSeries = chartSeries;
                _owner = owner;
                InitializeComponent();
                // SetEnabled reads _showPointLabels.Value, so it must follow InitializeComponent.
                SetEnabled();
            }

            private void InitializeComponent()
            {
                using (new SuspendLayoutTransaction(this))
                {
                    Controls.Clear();
                    _showPointLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.ChartDataSmartPanel.ShowPointLabels, new DataLabel(), "Visible");
                    _showPointLabels.ValueChanged += OnUIControlChangedHandler;
                    _dataLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartDataSmartPanel.DataLabel, new DataLabel(), "Value");
                    _dataLabel.ValueChanged += OnExpressionEditorChangedCallback;
                    StyleDesigner styleDesigner = new StyleDesigner(new Style(), _owner) { Site = _owner.Site };
                    _formatCode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartDataSmartPanel.FormatCode, styleDesigner, styleDesigner.FormatProperty.Name);
                    _formatCode.ValueChanged += OnExpressionEditorChangedCallback;
                    _position = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartDataSmartPanel.Position, new DataLabel(), "Position");
                    _position.ValueChanged += OnExpressionEditorChangedCallback;
                    _angle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartDataSmartPanel.Angle, new DataLabel(), "Rotation");
                    _angle.ValueChanged += OnExpressionEditorChangedCallback;
                    Controls.Add(_showPointLabels);
                    Controls.Add(_dataLabel);
                    Controls.Add(_formatCode);
                    Controls.Add(_position);
                    Controls.Add(_angle);
                    _isInitialized = true;
                    UpdateUI();
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public DesignChartSeries ChartSeries
            {
                get
                {
                    return _chartSeries;
                }
                set
                {
                    // Reassigning the same series skips the rebinding work.
                    if (_chartSeries == value)
                    {
                        return;
                    }

                    _chartSeries = value;
                    UpdateUI();
                }
            }

            private void UpdateUI()
            {
                // Reentrancy guard: if rebinding a ComponentProperty leads back into UpdateUI, the
                // nested call returns at once instead of rebinding again.
                if (_supressUpdateUI > 0)
                {
                    return;
                }

                _supressUpdateUI++;
                try
                {
                    if (IsChartSeriesValid)
                    {
                        DesignDataPoint dataPoint = ChartSeries.DataPoints[0];
                        _showPointLabels.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Visible");
                        _dataLabel.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Value");
                        StyleDesigner styleDesigner = new StyleDesigner(dataPoint.DataLabel.Style, _owner) { Site = _owner.Site };
                        _formatCode.ComponentProperty = ComponentProperty.Create(styleDesigner, styleDesigner.FormatProperty.Name);
                        _position.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Position");
                        _angle.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Rotation");
                    }
                    else
                    {
                        // With no valid series the editors show the defaults of a new DataPoint's
                        // label, and SetEnabled then disables every field except Visible.
                        PageReportModel.DataPoint dataPoint = new PageReportModel.DataPoint();
                        _showPointLabels.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Visible");
                        _dataLabel.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Value");
                        StyleDesigner styleDesigner = new StyleDesigner(dataPoint.DataLabel.Style, _owner) { Site = _owner.Site };
                        _formatCode.ComponentProperty = ComponentProperty.Create(styleDesigner, styleDesigner.FormatProperty.Name);
                        _position.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Position");
                        _angle.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Rotation");
                    }

                    SetEnabled();
                }
                finally
                {
                    _supressUpdateUI--;
                }
            }

            private void SetEnabled()
            {
                // The Visible editor's value is unboxed as bool; the four dependent fields are
                // enabled only when a valid series exists and labels are visible.
                bool enabled = (bool)_showPointLabels.Value;
                _dataLabel.Enabled = IsChartSeriesValid && enabled;
                _formatCode.Enabled = IsChartSeriesValid && enabled;
                _position.Enabled = IsChartSeriesValid && enabled;
                _angle.Enabled = IsChartSeriesValid && enabled;
            }

            private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }

                // Values set during construction do not notify the designer.
                RaiseComponentChanged();
            }

            private void RaiseComponentChanged()
            {
                if (_owner != null && _owner.Site != null)
                {
                    IComponentChangeService changeService = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    if (changeService == null)
                    {
                        return;
                    }

                    // Passing null member and values reports that the owner changed without naming
                    // a property.
                    changeService.OnComponentChanged(_owner, null, null, null);
                }
            }

            /// <summary>
            /// The Visible toggle switches the other fields on or off and raises a component
            /// change.
            /// </summary>
            private void OnUIControlChangedHandler(object sender, EventArgs e)
            {
                SetEnabled();
                if (_isInitialized)
                {
                    RaiseComponentChanged();
                }
            }

            private bool IsChartSeriesValid
            {
                get
                {
                    return
                        (ChartSeries != null) &&
                        (ChartSeries.DataPoints != null) &&
                        (ChartSeries.DataPoints.Count > 0) &&
                        (ChartSeries.DataPoints[0] != null) &&
                        (ChartSeries.DataPoints[0].DataLabel != null);
                }
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                // Clearing the cache forces DoLayout to recompute positions for the current client
                // size.
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            private Size DoLayout()
            {
                if (!_isInitialized)
                {
                    return _cachedLayoutSize;
                }

                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int clientSizeWidth = ClientSize.Width;
                        int offset = 0;
                        // Height is left out of the bounds so each editor keeps its own height.
                        const BoundsSpecified horizontalBoundsSpecified = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;

                        // ShowPointLabels EditBox
                        int indention = LayoutUtils.GetIndention(ControlRendering, _showPointLabels);
                        _showPointLabels.SetBounds(indention, offset, clientSizeWidth, 0, horizontalBoundsSpecified);
                        int gap = LayoutUtils.GetGap(ControlRendering, _showPointLabels, _dataLabel);
                        offset = _showPointLabels.Bottom + gap;

                        // DataLabel ExpressionEditor
                        indention = LayoutUtils.GetIndention(ControlRendering, _dataLabel);
                        _dataLabel.SetBounds(indention, offset, clientSizeWidth, 0, horizontalBoundsSpecified);
                        gap = LayoutUtils.GetGap(ControlRendering, _dataLabel, _formatCode);
                        offset = _dataLabel.Bottom + gap;

                        // FormatCode Expression
                        indention = LayoutUtils.GetIndention(ControlRendering, _formatCode);
                        int gutter = LayoutUtils.GetGutter(ControlRendering, _position, _angle);
                        // Example: client width 300, indention 10, gutter 8 gives width = 290/2 -
                        // 4 = 141, so format code spans 10..151; width2 = (141 - 12)/2 = 64, so
                        // position spans 159..223 and angle 231..295.
                        int width = (ClientSize.Width - indention) / 2 - gutter / 2;
                        _formatCode.SetBounds(indention, offset, width, 0, horizontalBoundsSpecified);

                        int width2 = (width - (int)(1.5 * gutter)) / 2;
                        _position.SetBounds(_formatCode.Right + gutter, offset, width2, 0, horizontalBoundsSpecified);
                        _angle.SetBounds(_position.Right + gutter, offset, width2, 0, horizontalBoundsSpecified);
                        // The cached height is the lower bottom of the three-editor row.
                        offset = Math.Max(_formatCode.Bottom, _angle.Bottom);
                        _cachedLayoutSize = new Size(clientSizeWidth, offset);
                    }
                }

                return _cachedLayoutSize;
            }

            public override Size GetDesiredSize(Size constrainingSize)
            {
                using (new SuspendLayoutTransaction(this))
                {
                    int indention = LayoutUtils.GetIndention(ControlRendering, this);
                    // The editor takes the constraining width less its own indention; the returned
                    // size is the cached or freshly computed layout.
                    Width = constrainingSize.Width - indention;
                }

                return DoLayout();
            }
        }
    }
}
