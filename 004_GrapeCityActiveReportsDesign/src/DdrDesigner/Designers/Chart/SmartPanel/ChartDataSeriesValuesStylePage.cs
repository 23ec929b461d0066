/*
 * Builds a smart-panel page that edits the border and fill of the series selected in an owning
 * list page. A heading, a border editor and a background fill editor are stacked by a
 * StackLayoutManager. On each SelectedChartSeriesChanged the page rebinds both editors to the
 * first data point's Style, creating a new border color editor tied to that series' data points.
 * The nested DataPointWrapper exposes the first point's border color as a BorderLineColor property
 * and wraps each write in a ComponentUpdate for the chart's ChartData property.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using ActiveReports.Design.Controls;
    using DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using Tools;
    using PageReportModel;
    using Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
    using GrapeCity.ActiveReports.Design.Win.Internal;


    internal partial class ChartDataSeriesValuesStylePage : ChartPageBase
    {
        public ChartDataSeriesValuesStylePage(ChartDesigner owner, ChartSeriesListPage pageSP)
            : base(owner, "Styles_Panel")
        {
            _ownerList = pageSP;
            InitializeComponent();
            UpdateUI();
        }

        private void InitializeComponent()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                Controls.Clear();
                _seriesStyleLabel = new ChildPanelHeadingLabel(ServiceProvider) { Dock = DockStyle.Top, TabIndex = 0, Text = Resources.ChartDataSmartPanel.SeriesStyle };
                _borderColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.BorderColorLabel, new DataPointWrapper(Chart), "BorderLineColor");
                StyleDesigner styleDesigner = new StyleDesigner(new Style(), Chart) { Site = Chart.Site };
                _borderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart, false, Resources.CommonSmartPanel.LineBorder, _borderColorEditor);
                styleDesigner = new StyleDesigner(new Style(), Chart) { Site = Chart.Site };
                _fillEditor = new StyleBackgroundFillEditor(ServiceProvider, styleDesigner, Chart, false, true);

                Controls.Add(_seriesStyleLabel);
                Controls.Add(_borderEditor);
                Controls.Add(_fillEditor);

                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                _ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
            }
        }

        private void UpdateUI()
        {
            // With no selected series, both editors are bound to new Styles that belong to no data
            // point.
            if (_ownerList.SelectedChartSeries == null)
            {
                _borderEditor.RebindStyle(new StyleDesigner(new Style(), Chart) { Site = Chart.Site });
                _fillEditor.RebindStyle(new StyleDesigner(new Style(), Chart) { Site = Chart.Site });
            }
            else
            {
                DesignDataPointCollection dataPoints = _ownerList.SelectedChartSeries.DataPoints;
                // A null or empty DataPoints collection falls back to a new Style.
                StyleDesigner styleDesigner = new StyleDesigner(
                    (dataPoints != null && dataPoints.Count > 0) ? dataPoints[0].Style : new Style(), Chart) { Site = Chart.Site };
                // Each selection change builds a new border color editor whose wrapper holds the
                // current series' data points, replacing the previous one.
                _borderColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.BorderColorLabel, new DataPointWrapper(Chart, _ownerList.SelectedChartSeries.DataPoints), "BorderLineColor");
                // Border and fill editors share one StyleDesigner, so both edit the same
                // first-point Style.
                _borderEditor.RebindStyle(styleDesigner, _borderColorEditor);
                _fillEditor.RebindStyle(styleDesigner);
            }
        }

        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.ChartDataValuesSPSeriesStyleContext; }
        }

        #region Nested type: DataPoint Wrapper

        // Exposes the border color of the series' first data point
        // as a component property for the border color editor.
        private sealed partial class DataPointWrapper : IComponent
        {
            public DataPointWrapper(ReportItem owner)
            {
                // Both constructors look up the ChartData descriptor on the Chart type so border
                // color writes can be reported against that property.
                ChartDataPropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Chart))["ChartData"];
                _owner = owner;
            }

            public DataPointWrapper(ReportItem owner, DesignDataPointCollection dataPoint)
            {
                ChartDataPropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Chart))["ChartData"];
                _owner = owner;
                _realDataPoints = dataPoint;
            }

            [Browsable(false)]
            [TypeConverter(typeof(NullableColorExpressionInfoConverter))]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public ExpressionInfo BorderLineColor
            {
                // With no data points this reads the default border color of a fresh Style.
                get { return Style.BorderColor.Default; }
                set
                {
                    // The assignment runs inside a ComponentUpdate scope built from the owner and
                    // the ChartData descriptor, not from this wrapper.
                    using (new ComponentUpdate(_owner, ChartDataPropertyDescriptor))
                    {
                        Style.BorderColor.Default = value;
                    }
                }
            }

            public Style Style
            {
                get
                {
                    // Only the first data point's style is exposed; with none, each read returns a
                    // new Style, so a write in that case is not kept.
                    if (_realDataPoints != null && _realDataPoints.Count > 0)
                    {
                        return _realDataPoints[0].Style;
                    }
                    return new Style();
                }
            }

            #region IComponent Members

            public ISite Site
            {
                get
                {
                    // The site comes from the owner, so service lookups go through the chart's
                    // site; assigning a site throws NotSupportedException.
                    return _owner.Site;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            #endregion

            #region IComponent Members

            public event EventHandler Disposed;

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                // Dispose only raises the Disposed event and releases nothing else.
                OnDisposed();
            }

            private void OnDisposed()
            {
                if (Disposed != null)
                {
                    Disposed(this, EventArgs.Empty);
                }
            }

            #endregion
        }

        #endregion
    }
}
