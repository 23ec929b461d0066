/*
 * Builds the style editors for the series selected in the owning list page: opacity, border,
 * connecting line and, for some plot types, background fill. Unlike the labels and markers pages,
 * it does not rebind. Every non-null selection clears the panel and creates a new set of editors
 * through CreateEditors, and a null selection only clears it. Which editors appear depends on the
 * type of the chart's selected plot. The nested DataSeriesWrapper exposes the series border color
 * as a single IComponent property, so a generic editor can edit it inside a component update on
 * the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Utility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using SR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartDataSeriesValuesStylePage : ChartPageBase
	{
		public ChartDataSeriesValuesStylePage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(chartDesigner, "DataSeriesStyles_Panel")
		{
			_ownerList = ownerList;
			if (_ownerList.SelectedChartSeries != null)
				CreateEditors(_ownerList.SelectedChartSeries);

			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		private void CreateEditors(DataSeriesDesigner dataSeries, bool isDataSeriesHasUpdated = false)
		{
			// When the series has no component, the style designer binds to a new, detached Style,
			// so the border and background editors always have an object.
			var styleDesigner = new StyleDesigner(dataSeries?.Component?.Style ?? new Style(), Chart)
			{
				Site = Chart.Site
			};

			Control seriesHeader = PanelHeader(ChartDataSmartPanel.SeriesStyle);

			// The border color is edited through the wrapper rather than the style designer, and
			// is handed to the border editor as its color editor.
			var borderColorEditor = Editor(new DataSeriesWrapper(Chart, dataSeries), "BorderLineColor", Design.Resources.CommonSmartPanel.BorderColorLabel);
			StyleBorderEditor borderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart, false, CommonSmartPanel.Line, borderColorEditor);

			LineStyleEditor connectingLine = new LineStyleEditor(ServiceProvider, dataSeries.DataLabel.Line, SR.ConnectingLineGroupLabel);

			var commonOpacityEditor = Editor(dataSeries, OpacityPropName, SR.OpacityLabel);

			var backgroundColorEditor = Editor(styleDesigner, "BackgroundColor", ChartDataSmartPanel.BackgroundFillLabel);

			// The editors are created before layout is suspended, so only clearing and re-adding
			// the controls happens inside the suspended block.
			SuspendLayout();
			Controls.Clear();
			// Area, Line, Stock, Radar, Polar and Point plots get opacity, border and connecting
			// line. Bubble, Pie and Funnel plots drop the connecting line. Any other type also
			// gets the background fill editor in the common group.
			switch (ChartDesigner.SelectedPlot.Component.Type)
			{
				case PlotType.Area:
				case PlotType.Line:
				case PlotType.Stock:
				case PlotType.Radar:
				case PlotType.Polar:
				case PlotType.Point:
					Controls.Add(Stack(true, seriesHeader, Category(ChartDataSmartPanel.CommonGroup, commonOpacityEditor), borderEditor, connectingLine));
					break;
				case PlotType.Bubble:
				case PlotType.Pie:
				case PlotType.Funnel:
					Controls.Add(Stack(true, seriesHeader, Category(ChartDataSmartPanel.CommonGroup, commonOpacityEditor), borderEditor));
					break;
				default:
					Controls.Add(Stack(true, seriesHeader, Category(ChartDataSmartPanel.CommonGroup, commonOpacityEditor, backgroundColorEditor), borderEditor, connectingLine));

					break;
			}

			// The constructor passes false and the change handler passes true, so only a rebuild
			// after a selection change forces an immediate layout.
			ResumeLayout(isDataSeriesHasUpdated);
		}

		private void DiscardComponent()
		{
			SuspendLayout();
			Controls.Clear();
			ResumeLayout(true);
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			if (_ownerList.SelectedChartSeries == null)
			{
				DiscardComponent();
				return;
			}
			CreateEditors(_ownerList.SelectedChartSeries, true);
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesStylesPage;

		private sealed partial class DataSeriesWrapper : IComponent
		{
			public DataSeriesWrapper(ReportItem owner, DataSeriesDesigner series)
			{
				_owner = owner;
				_series = series;
			}

			[Browsable(false)]
			[TypeConverter(typeof(NullableColorExpressionInfoConverter))]
			public ExpressionInfo BorderLineColor
			{
				// Yields an empty expression when the series has no component, or when the style
				// carries no border color.
				get => Style?.BorderColor?.Default ?? ExpressionInfo.EmptyString;
				set
				{
					// The assignment runs inside a ComponentUpdate scope opened on the owning
					// report item, not on this wrapper.
					using (new DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_owner))
					{
						Style.BorderColor.Default = value;
					}
				}
			}

			public Style Style => _series?.Component?.Style ?? new Style();

			/// <summary>
			/// Reports the owner's site; assigning a site throws NotSupportedException.
			/// </summary>
			public ISite Site { get => _owner.Site; set => throw new NotSupportedException(); }

			public event EventHandler Disposed;

			public void Dispose() => OnDisposed();

			private void OnDisposed() => Disposed?.Invoke(this, EventArgs.Empty);
		}
	}
}
