/*
 * Edits the point labels of the series selected in an owning series list. A nested
 * PointLabelEditor edits visibility, value, format, position and rotation of the first data
 * point's DataLabel, and a font editor is bound to that label's Style. On each selection change
 * UpdateUI passes the new series to the PointLabelEditor and rebinds the font editor. When the
 * selection has no usable first data label, both fall back to new default objects. Edits made
 * through the label editors are reported to the designer's IComponentChangeService against the
 * chart item, and PointLabelEditor caches its computed layout size until the next layout pass.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    internal class ChartDataSeriesValuesPointLabelsPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _titleLabel;
        private PointLabelEditor _pointLabelEditor;
        private StyleFontEditor _fontEditor;
        private readonly ChartSeriesListPage _ownerList;
        /// <summary>
        /// InitializeComponent must run before UpdateUI, which uses the editors it creates.
        /// </summary>
        public ChartDataSeriesValuesPointLabelsPage(ChartDesigner chart, ChartSeriesListPage ownerList)
            : base(chart, "Labels_Panel")
        {
            this._ownerList = ownerList;
            InitializeComponent();
            UpdateUI();
        }
        /// <summary>
        /// Builds the label editor for the series selected at construction and a font editor on a
        /// placeholder Style that UpdateUI replaces.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._pointLabelEditor = new PointLabelEditor(this.ServiceProvider, this._ownerList.SelectedChartSeries, Chart);
                StyleDesigner sd = new StyleDesigner(new Style(), Chart) { Site = Chart.Site };
                this._fontEditor = new StyleFontEditor(this.ServiceProvider, sd, Chart);
          
                this._titleLabel = new ChildPanelHeadingLabel(ServiceProvider);
                this._titleLabel.TabIndex = 0;
                this._titleLabel.Text = ChartDataSmartPanel.PointLabels;

                this.Controls.Add(this._titleLabel);
                this.Controls.Add(this._pointLabelEditor);
                this.Controls.Add(this._fontEditor);
                this._ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
            }
        }
        /// <summary>
        /// True only when a selected series has a non-null first data point with a non-null
        /// DataLabel.
        /// </summary>
        private bool IsSelectedSeriesValid
        {
            get
            {
                return this._ownerList.SelectedChartSeries != null &&
                    this._ownerList.SelectedChartSeries.DataPoints != null &&
                    this._ownerList.SelectedChartSeries.DataPoints.Count > 0 &&
                    this._ownerList.SelectedChartSeries.DataPoints[0] != null &&
                    this._ownerList.SelectedChartSeries.DataPoints[0].DataLabel != null;
            }
        }
        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        /// <summary>
        /// Hands the selection to the label editor, which rebinds only when the series reference
        /// differs. It then rebinds the font editor to the first point's label Style.
        /// </summary>
        private void UpdateUI()
        {
            this._pointLabelEditor.ChartSeries = this._ownerList.SelectedChartSeries;
            if (IsSelectedSeriesValid)
            {
                var dataPpoints = this._ownerList.SelectedChartSeries.DataPoints;
                StyleDesigner sd = new StyleDesigner(dataPpoints != null && dataPpoints.Count > 0 ? dataPpoints[0].DataLabel.Style : new Style(), Chart) { Site = Chart.Site };
                this._fontEditor.RebindStyle(sd);
            }
            else
            {
                // A detached Style keeps the font editor populated while its edits reach no
                // series.
                StyleDesigner sd = new StyleDesigner(new Style(), Chart) { Site = Chart.Site };
                this._fontEditor.RebindStyle(sd);
            }
        }
       
        public override Guid UserContext
        {
            get { return SmartPanelContexts.ChartDataValuesSPPointLabelsContext; }
        }

        /// <summary>
        /// Editor for the first data point's DataLabel of one series; it lays out its own controls
        /// and reports edits as changes to the owner report item.
        /// </summary>
        private class PointLabelEditor : DesignerActionContainer
        {
            private readonly ReportItem _owner;
            private TypedValueEditor _showPointLabels;
            private TypedValueEditor _dataLabel;
            private TypedValueEditor _formatCode;
            private TypedValueEditor _position;
            private TypedValueEditor _angle;
            /// <summary>
            /// Set at the end of InitializeComponent; until then value-change events are not
            /// reported and DoLayout returns the cached size unchanged.
            /// </summary>
            private bool _isInitialized;
            private DesignChartSeries _chartSeries;
            /// <summary>
            /// Re-entrancy guard: an UpdateUI call made during another one returns at once.
            /// </summary>
            private int _supressUpdateUI;
            /// <summary>
            /// Empty means the layout must be recomputed; OnLayout clears it on every pass.
            /// </summary>
            private Size _cachedLayoutSize = Size.Empty;

            public PointLabelEditor(IServiceProvider serviceProvider, DesignChartSeries chartSeries, ReportItem owner)
                : base(serviceProvider, false)
            {
                // The owner supplies the Site used for change notifications and for every
                // StyleDesigner, so it is required.
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }
                this._chartSeries = chartSeries;
                this._owner = owner;
                InitializeComponent();
                // SetEnabled reads the visibility editor's value, so it can run only after
                // InitializeComponent has created and bound that editor.
                SetEnabled();
            }

            /// <summary>
            /// Editors start on placeholder DataLabel and Style objects; the UpdateUI call at the
            /// end binds them to the real series' label when it is valid.
            /// </summary>
            private void InitializeComponent()
            {
                using (new SuspendLayoutTransaction(this))
                {
                    this.Controls.Clear();
                    this._showPointLabels = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, ChartDataSmartPanel.ShowPointLabels, new DataLabel(), "Visible");
                    this._showPointLabels.ValueChanged += OnUIControlChangedHandler;
                    this._dataLabel = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.DataLabel, new DataLabel(), "Value");
                    this._dataLabel.ValueChanged += OnExpressionEditorChangedCallback;
                    StyleDesigner sd = new StyleDesigner(new Style(), _owner) { Site = _owner.Site };
                    this._formatCode = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.FormatCode, sd, sd.FormatProperty.Name);
                    this._formatCode.ValueChanged += OnExpressionEditorChangedCallback;
                    this._position = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.Position, new DataLabel(), "Position");
                    this._position.ValueChanged += OnExpressionEditorChangedCallback;
                    this._angle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.Angle, new DataLabel(), "Rotation");
                    this._angle.ValueChanged += OnExpressionEditorChangedCallback;

                    this.Controls.Add(this._showPointLabels);
                    this.Controls.Add(this._dataLabel);
                    this.Controls.Add(this._formatCode);
                    this.Controls.Add(this._position);
                    this.Controls.Add(this._angle);
                    this._isInitialized = true;
                    UpdateUI();
                }
            }
            public DesignChartSeries ChartSeries
            {
                
                get
                {
                    return this._chartSeries;
                }
                set
                {
                    // Assigning the same series object again does nothing, so rebinding happens
                    // only when the reference changes.
                    if (this._chartSeries == value)
                        return;
                    this._chartSeries = value;
                    UpdateUI();
                }
            }
            /// <summary>
            /// Binds each editor to the first data point's DataLabel, and the format editor to a
            /// StyleDesigner over its Style. When the series is not valid, it binds to the label of
            /// a new DataPoint instead, then refreshes enabled states.
            /// </summary>
            private void UpdateUI()
            {
                if (this._supressUpdateUI > 0)
                    return;

                this._supressUpdateUI++;
                try
                {
                    if (IsChartSeriesValid)
                    {
                        DesignDataPoint dataPoint = this.ChartSeries.DataPoints[0];
                        this._showPointLabels.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Visible");
                        this._dataLabel.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Value");
                        StyleDesigner sd = new StyleDesigner(dataPoint.DataLabel.Style, _owner) { Site = _owner.Site };
                        this._formatCode.ComponentProperty = ComponentProperty.Create(sd, sd.FormatProperty.Name);
                        this._position.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Position");
                        this._angle.ComponentProperty = ComponentProperty.Create(dataPoint.DataLabel, "Rotation");
                    }
                    else
                    {
                        // A throwaway DataPoint gives the editors default values without touching
                        // any series.
                        DataPoint defaultDataPoint = new DataPoint();
                        this._showPointLabels.ComponentProperty = ComponentProperty.Create(defaultDataPoint.DataLabel, "Visible");
                        this._dataLabel.ComponentProperty = ComponentProperty.Create(defaultDataPoint.DataLabel, "Value");
                        StyleDesigner sd = new StyleDesigner(defaultDataPoint.DataLabel.Style, _owner) { Site = _owner.Site };
                        this._formatCode.ComponentProperty = ComponentProperty.Create(sd, sd.FormatProperty.Name);
                        this._position.ComponentProperty = ComponentProperty.Create(defaultDataPoint.DataLabel, "Position");
                        this._angle.ComponentProperty = ComponentProperty.Create(defaultDataPoint.DataLabel, "Rotation");
                    }

                    SetEnabled();
                }
                finally
                {
                    this._supressUpdateUI--;
                }
            }

            /// <summary>
            /// Detail editors are enabled only for a valid series whose labels are shown; the
            /// visibility editor itself is never disabled here.
            /// </summary>
            private void SetEnabled()
            {
                bool visible = (bool)this._showPointLabels.Value;
                this._dataLabel.Enabled = this.IsChartSeriesValid && visible;
                this._formatCode.Enabled = this.IsChartSeriesValid && visible;
                this._position.Enabled = this.IsChartSeriesValid && visible;
                this._angle.Enabled = this.IsChartSeriesValid && visible;
            }

            /// <summary>
            /// Ignores events raised while the controls are still being built and bound.
            /// </summary>
            private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
            {
                if (!this._isInitialized)
                    return;
                RaiseComponentChanged();
            }

            /// <summary>
            /// Notifies the designer that the owner item changed, with no member or old and new
            /// values; it does nothing when the owner has no Site or no change service is
            /// available.
            /// </summary>
            private void RaiseComponentChanged()
            {
                if (this._owner != null && this._owner.Site != null)
                {
                    IComponentChangeService ccs = (this._owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService);
                    if (ccs == null)
                        return;

                    ccs.OnComponentChanged(this._owner, null, null, null);
                }
            }

            /// <summary>
            /// Toggling visibility enables or disables the other editors and reports the change
            /// like the other editors do.
            /// </summary>
            private void OnUIControlChangedHandler(object sender, EventArgs e)
            {
                SetEnabled();
                OnExpressionEditorChangedCallback(sender, e);
            }
            private bool IsChartSeriesValid
            {
                get
                {
                    return this.ChartSeries != null &&
                        this.ChartSeries.DataPoints != null &&
                        this.ChartSeries.DataPoints.Count > 0 &&
                        this.ChartSeries.DataPoints[0] != null &&
                        this.ChartSeries.DataPoints[0].DataLabel != null;
                }
            }

            /// <summary>
            /// Each layout pass discards the cached size so DoLayout recomputes positions for the
            /// current width.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                this._cachedLayoutSize = Size.Empty;
                DoLayout();
            }
            /// <summary>
            /// Stacks the visibility and label editors at full width, then puts format code in
            /// about half the remaining width, with position and angle sharing a narrower part
            /// beside it. For example, with client width 400, indention 10 and gutter 8: width2 =
            /// (400-10)/2 - 4 = 191 and width3 = (191-12)/2 = 89. Angle then starts 97 pixels after
            /// position, and the cached height is the lower bottom of that last row.
            /// </summary>
            private Size DoLayout()
            {
                if (!this._isInitialized)
                    return _cachedLayoutSize;

                if (this._cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int width = this.ClientSize.Width;
                        int top = 0, left;

                        left = LayoutUtils.GetIndention(this.ControlRendering, this._showPointLabels);
                        this._showPointLabels.SetBounds(left, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        int gap = LayoutUtils.GetGap(this.ControlRendering, this._showPointLabels, this._dataLabel);
                        top = this._showPointLabels.Bottom + gap;

                        left = LayoutUtils.GetIndention(this.ControlRendering, this._dataLabel);
                        this._dataLabel.SetBounds(left, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        gap = LayoutUtils.GetGap(this.ControlRendering, this._dataLabel, this._formatCode);
                        top = this._dataLabel.Bottom + gap;

                        left = LayoutUtils.GetIndention(this.ControlRendering, this._formatCode);

                        int gutter = LayoutUtils.GetGutter(ControlRendering, this._position, this._angle);
                        int width2 = (this.ClientSize.Width - left) / 2 - gutter / 2;
                        this._formatCode.SetBounds(left, top, width2, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        int width3 = (width2 - (int)(1.5 * gutter)) / 2;
                        this._position.SetBounds(this._formatCode.Right + gutter, top, width3, 0, BoundsSpecified.Location | BoundsSpecified.Width);
                        this._angle.SetBounds(this._position.Right + gutter, top, width3, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        top = Math.Max(this._formatCode.Bottom, this._angle.Bottom);
                        this._cachedLayoutSize = new Size(width, top);
                    }
                }
                return this._cachedLayoutSize;
            }
            /// <summary>
            /// Sets this editor's width to the constraint minus its own indention, then returns
            /// DoLayout's size, which may be the cached one.
            /// </summary>
            public override Size GetDesiredSize(Size constrainingSize)
            {
                using (new SuspendLayoutTransaction(this))
                {
                    this.Width = constrainingSize.Width - LayoutUtils.GetIndention(this.ControlRendering, this);
                }
                return this.DoLayout();
            }
        }
    }
}
