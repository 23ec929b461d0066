/*
 * Builds the series style panel, which covers opacity, border line style and color, the connecting
 * line and, for some plot types, the background fill. Unlike the labels and markers pages, it
 * discards and recreates every editor on each selection change instead of rebinding them. Border
 * color goes through a small wrapper component so it can be edited as a standalone property. The
 * set of editors shown depends on the type of the chart designer's selected plot.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using ColorTypeEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor;
	internal class ChartDataSeriesValuesStylePage : ChartPageBase
	{
		private readonly ChartPlotDataSeriesListPage _ownerList;

		private const string OpacityPropName = "Opacity";

		public ChartDataSeriesValuesStylePage(DvChartDesigner item, ChartPlotDataSeriesListPage owner)
			: base(item, "DataSeriesStyles_Panel")
		{
			_ownerList = owner;
			if (_ownerList.SelectedChartSeries != null)
			{
				CreateEditors(_ownerList.SelectedChartSeries);
			}
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// The selected series must be non-null because its DataLabel is read without a check; both
		/// callers pass a non-null series. The performLayout argument is false from the constructor
		/// and true from the event handler.
		/// </summary>
		private void CreateEditors(DataSeriesDesigner selectedSeries, bool performLayout = false)
		{
			// Falls back to a new Style when the series has no component or style. The Site comes
			// from the chart, so the style designer resolves services through the chart's site.
			StyleDesigner style = new StyleDesigner(selectedSeries?.Component?.Style ?? new Style(), (ReportComponent)(object)base.Chart)
			{
				Site = ((Component)base.Chart).Site
			};
			Control header = PanelHeader(ChartDataSmartPanel.SeriesStyle);
			// The wrapper exposes the series border color as a property named BorderLineColor,
			// which maps to Style.BorderColor.Default.
			TypedValueEditor borderLineColorEditor = Editor(new DataSeriesWrapper(base.Chart, selectedSeries), "BorderLineColor", CommonSmartPanel.BorderColorLabel);
			StyleBorderEditor borderStyle = new StyleBorderEditor(ServiceProvider, style, (ReportItem)(object)base.Chart, allowBackgroundColor: false, CommonSmartPanel.Line, borderLineColorEditor);
			LineStyleEditor connectingLineStyle = new LineStyleEditor(ServiceProvider, selectedSeries.DataLabel.Line, DvChartSmartPanel.ConnectingLineGroupLabel);
			TypedValueEditor opacity = Editor(selectedSeries, "Opacity", DvChartSmartPanel.OpacityLabel);
			TypedValueEditor backgroundColorEditor = Editor(style, "BackgroundColor", ChartDataSmartPanel.BackgroundFillLabel);
			((Control)(object)this).SuspendLayout();
			((Control)(object)this).Controls.Clear();
			// Line-type and scatter, bubble and radar plots get opacity, border and connecting
			// line. Candlestick and the high-low plots omit the connecting line. Every other type
			// also gets the background fill next to opacity.
			switch (base.ChartDesigner.SelectedPlot.Component.Type)
			{
			case PlotType.Line:
			case PlotType.Scatter:
			case PlotType.Bubble:
			case PlotType.RadarBubble:
			case PlotType.RadarScatter:
			case PlotType.RadarLine:
				((Control)(object)this).Controls.Add(Stack(performLayout: true, header, Category(ChartDataSmartPanel.CommonGroup, opacity), borderStyle, connectingLineStyle));
				break;
			case PlotType.Candlestick:
			case PlotType.HighLowClose:
			case PlotType.HighLowOpenClose:
				((Control)(object)this).Controls.Add(Stack(performLayout: true, header, Category(ChartDataSmartPanel.CommonGroup, opacity), borderStyle));
				break;
			default:
				((Control)(object)this).Controls.Add(Stack(performLayout: true, header, Category(ChartDataSmartPanel.CommonGroup, opacity, backgroundColorEditor), borderStyle, connectingLineStyle));
				break;
			}
			((CommonDipWrappingControl)(object)this).ResumeLayout(performLayout);
		}

		private void DiscardComponent()
		{
			((Control)(object)this).SuspendLayout();
			((Control)(object)this).Controls.Clear();
			((CommonDipWrappingControl)(object)this).ResumeLayout(performLayout: true);
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			if (_ownerList.SelectedChartSeries == null)
			{
				DiscardComponent();
			}
			else
			{
				CreateEditors(_ownerList.SelectedChartSeries, performLayout: true);
			}
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesStylesPage;

		/// <summary>
		/// A minimal IComponent that lets a property editor edit a series' border color. Its Site
		/// is borrowed from the owning chart, and assigning Site throws.
		/// </summary>
		private sealed class DataSeriesWrapper : IComponent, IDisposable
		{
			private readonly DataSeriesDesigner _series;

			private readonly ReportItem _owner;

			[Browsable(false)]
			[TypeConverter(typeof(NullableColorExpressionInfoConverter))]
			[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
			public ExpressionInfo BorderLineColor
			{
			get
				{
					// Returns ExpressionInfo.EmptyString when there is no style, no border color
					// or no default value.
					return Style?.BorderColor?.Default ?? ExpressionInfo.EmptyString;
				}
			set
				{
					// The write is wrapped in a ComponentUpdate on the chart, so the change is
					// reported against the chart rather than against this wrapper.
					using (new ComponentUpdate((IComponent)_owner))
					{
						Style.BorderColor.Default = value;
					}
				}
			}

			/// <summary>
			/// When the series or its component is missing, each read returns a new Style, so
			/// values written to it are not kept.
			/// </summary>
			public Style Style => _series?.Component?.Style ?? new Style();

			public ISite Site
			{
				get
				{
					return ((Component)_owner).Site;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public event EventHandler Disposed;

			public DataSeriesWrapper(ReportItem owner, DataSeriesDesigner dataSeries)
			{
				_owner = owner;
				_series = dataSeries;
			}

			/// <summary>
			/// Only raises Disposed; the wrapper holds nothing that needs to be released.
			/// </summary>
			public void Dispose()
			{
				OnDisposed();
			}

			private void OnDisposed()
			{
				this.Disposed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
