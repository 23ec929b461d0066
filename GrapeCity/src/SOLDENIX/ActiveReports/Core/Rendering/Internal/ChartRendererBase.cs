/*
 * Builds the element tree for one chart from its definition and data source. Reading CoreChart the
 * first time assembles, in order, an optional title, the legend, the plot area (axes, walls and
 * reference lines), the page layout, one layer per group of series, and finally the 3D projection
 * and lighting. Subclasses supply the data-dependent pieces through the abstract factory methods,
 * which are called while this tree is built. CreateGraphView fills valueAxes, and series creation
 * then looks each series' axis up there, so the plot area must exist before series are added.
 * ResetCoreChart drops the cached tree so that the next read rebuilds it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ax = GrapeCity.ActiveReports.Drawing;
using ay = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using ext = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using kc = GrapeCity.ActiveReports.Rendering.Components.Chart;
using kl = GrapeCity.ActiveReports.PageReportModel;
using kn = GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using kp = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using ks = GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using lk = GrapeCity.ActiveReports.Rendering.Tools;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Holds the chart definition, service provider, data source and canvas. Builds and caches the
	/// element tree that the concrete renderers draw.
	/// </summary>
	internal abstract class ChartRendererBase
	{
		private readonly ext.IChart chart;
		private readonly System.IServiceProvider services;
		private readonly IChartDataSource chartData;
		/// <summary>
		/// Maps each non-null value-axis definition to the axis built for it. CreateGraphView
		/// clears and refills it. Series lookups use the indexer, so a series' ValueAxis must be
		/// one of Chart.ChartValueAxes.
		/// </summary>
		private Dictionary<ext.IAxis, Axis2> valueAxes = new Dictionary<ext.IAxis, Axis2>();
		/// <summary>
		/// Cached tree. It is null until CoreChart is read, and again after ResetCoreChart.
		/// </summary>
		private ChartElement coreChart;
		/// <summary>
		/// Not checked for null here; it is only handed on to StyleConverter.CreateBackdrop.
		/// </summary>
		private readonly ax.IDrawingCanvas drawingCanvas;

		/// <summary>
		/// Supplies the values behind a scalar or Renko category axis. Its IsDateTime decides
		/// whether the axis is handled as dates.
		/// </summary>
		protected abstract IChartValueSeries CreateAxisXDataProvider();

		/// <summary>
		/// Supplies value list pointNo of the series at plotting position seriesNo. pointNo runs
		/// from 0 to the renderer's per-point value count. For the derived chart types only lists 0
		/// and, for point and figure, 1 are requested.
		/// </summary>
		protected abstract IChartValueSeries CreateSeriesDataProvider(int seriesNo, int pointNo);

		/// <summary>
		/// Returns the labeler for the points of one series, given where that series' Y values sit
		/// among its value lists.
		/// </summary>
		protected abstract IChartPointNamer CreateDataPointLabelProvider(int seriesNo, int pointInSeries);

		/// <summary>
		/// Returns category labels formatted with the category axis format. The format is an empty
		/// string when the chart has no category axis.
		/// </summary>
		protected abstract IChartLabelProvider CreateCategoryLabelProvider(string format);

		/// <summary>
		/// Returns the style source for one series. Its DefaultStyle always applies, and it is
		/// attached as per-point overrides only when HasPerPointStyles is set.
		/// </summary>
		protected abstract SeriesRenderer CreateSeriesPointStyleProvider(ext.ChartType chartType, ext.ChartSubtype chartSubType, int index);

		/// <summary>
		/// chart, services and chartData are required. drawingCanvas may be null at this point
		/// because it is only passed on to backdrop creation.
		/// </summary>
		protected ChartRendererBase(ext.IChart chart, System.IServiceProvider services, IChartDataSource chartData, ax.IDrawingCanvas drawingCanvas)
		{
			if (chart == null)
				throw new System.ArgumentNullException("chart");
			if (services == null)
				throw new System.ArgumentNullException("services");
			if (chartData == null)
				throw new System.ArgumentNullException("chartData");
			this.chart = chart;
			this.services = services;
			this.chartData = chartData;
			this.drawingCanvas = drawingCanvas;
		}

		internal ext.IChart Chart
		{
			get
			{
				return chart;
			}
		}

		private ext.ChartType ChartType
		{
			get
			{
				return Chart.Type;
			}
		}

		/// <summary>
		/// Null when the chart does not expose a page report model. Callers then skip the report
		/// series lookup, and the emptiness check reports "not empty".
		/// </summary>
		private kl.Chart PageReportChart
		{
			get
			{
				return Chart.GetService(typeof(kl.Chart)) as kl.Chart;
			}
		}

		internal System.IServiceProvider Services
		{
			get
			{
				return services;
			}
		}

		internal IChartDataSource ChartData2
		{
			get
			{
				return chartData;
			}
		}

		/// <summary>
		/// Built once and cached, so later changes to the definition or data are seen only after
		/// ResetCoreChart.
		/// </summary>
		public ChartElement CoreChart
		{
			get
			{
				if (coreChart == null)
				{
					coreChart = new ChartElement(chart, services);
					InitializeCoreChart(coreChart);
				}
				return coreChart;
			}
		}

		public ext.IPalette Palette
		{
			get
			{
				return Chart.Palette;
			}
		}

		public void ResetCoreChart()
		{
			coreChart = null;
		}

		/// <summary>
		/// Each step reads results of the earlier ones. The legend is needed by the plot area for
		/// reference-line entries, and by the layout. Series creation needs the axes from
		/// CreateGraphView.
		/// </summary>
		private void InitializeCoreChart(ChartElement coreChart)
		{
			LayoutElement2 plotAreaContainer = coreChart;
			ChartLabel chartTitle = CreateTitle();
			LegendPanel legend = CreateLegend();
			ChartArea2 gridView = CreateGraphView(coreChart, legend);
			// With a title, the container is split vertically: the title goes on top and a nested
			// element receives the plot and legend. That nested element is placed below the title
			// only when the data source has no no-rows message.
			if (chartTitle != null)
			{
				LayoutElement2 borderSkinItem = new LayoutElement2();
				ItemLayout plottingArea = ItemLayout.CreateLayout(plotAreaContainer, ItemLayout.Orientation.Vertical);
				plottingArea.AddComponent(chartTitle, ItemLayout.Alignment.Near);
				if (string.IsNullOrEmpty(ChartData2.NoRowsMessage))
					plottingArea.AddComponent(borderSkinItem, ItemLayout.Alignment.Near);
				plotAreaContainer = borderSkinItem;
			}
			ApplyLayout(plotAreaContainer, gridView, legend);
			// Update3DProperties must come after the series, because the depth ratio grows with
			// the number of layers added here.
			ApplyPlotTypesInKnownDataSource(gridView, legend);
			Update3DProperties(gridView);
		}

		/// <summary>
		/// Returns null for an empty caption, so no title row is created. With a no-rows message
		/// the title takes its alignment from the chart style; otherwise it is centered.
		/// </summary>
		private ChartLabel CreateTitle()
		{
			ChartLabel title = null;
			string titleText = Chart.Title.Caption;
			if (!(string.IsNullOrEmpty(titleText)))
			{
				title = new ChartLabel();
				title.Text = titleText;
				title.IsVertical = false;
				title.Visible = true;
				if (!(string.IsNullOrEmpty(ChartData2.NoRowsMessage)))
				{
					title.Alignment = AlignmentFromStyle(Chart.Style);
				}
				else
				{
					title.Alignment = ks.Alignment.Center;
				}
				if (!(Chart.Title.Style == null))
				{
					SetSkinLineStyle(title, Chart.Title.Style);
					title.Font = CreateGraphicsTextStyle(Chart.Title.Style);
				}
			}
			return title;
		}

		/// <summary>
		/// Returns null when the chart defines no legend, and ApplyLayout then lays out the plot
		/// alone. CreateGraphicsTextStyle reads the legend style without a null check, so a defined
		/// legend needs a style.
		/// </summary>
		private LegendPanel CreateLegend()
		{
			ext.ILegend legendDefinition = Chart.Legend;
			if (legendDefinition == null)
			{
				return null;
			}
			LegendPanel legend = new LegendPanel();
			legend.Visible = legendDefinition.Visible;
			SetSkinLineStyle(legend, legendDefinition.Style);
			legend.Font = CreateGraphicsTextStyle(legendDefinition.Style);
			// The defaults table is keyed by the page report model's chart type, so the
			// extensibility type is cast to it. Smart settings on a visible legend replace the
			// configured layout with the default for this chart type.
			kc.LegendDefaultsInfo.LegendDefault chartDefaults = kc.LegendDefaultsInfo.Items[(kl.ChartType)ChartType];
			ext.LegendLayout legendLayout = legendDefinition.Layout;
			if (legendDefinition.UseSmartSettings && legendDefinition.Visible)
				legendLayout = (ext.LegendLayout)chartDefaults.Layout;
			// Column and Row cap the panel at one item per column or row. Any other layout value
			// becomes a table with the panel's default cap.
			switch (legendLayout)
			{
				case ext.LegendLayout.Column:
					{
						legend.InnerLayout = LegendPanel.ItemsLayout.Column;
						legend.MaxItemsPerColRow = 1;
						break;
					}

				case ext.LegendLayout.Row:
					{
						legend.InnerLayout = LegendPanel.ItemsLayout.Row;
						legend.MaxItemsPerColRow = 1;
						break;
					}

				default:
					{
						legend.InnerLayout = LegendPanel.ItemsLayout.Table;
						break;
					}
			}
			return legend;
		}

		/// <summary>
		/// Creates the plot area with its category axis, one axis per value-axis definition,
		/// reference lines, crossing positions and walls. It also refills valueAxes, which series
		/// creation depends on.
		/// </summary>
		private ChartArea2 CreateGraphView(ChartElement coreChart, LegendPanel legend)
		{
			ChartArea2 graphView = new ChartArea2(coreChart);
			SetSkinLineStyle(graphView, Chart.PlotArea.Style);
			ks.AxisDirection xDirection = ks.AxisDirection.X;
			ks.AxisDirection yDirection = ks.AxisDirection.Y;
			ext.ChartType chartType = ChartType;
			// Bar, Gantt and DotPlot swap directions, so categories run along the vertical
			// direction and values along the horizontal one.
			switch (chartType)
			{
				case ext.ChartType.Bar:
				case ext.ChartType.Gantt:
				case ext.ChartType.DotPlot:
					{
						xDirection = ks.AxisDirection.Y;
						yDirection = ks.AxisDirection.X;
						break;
					}
			}
			ext.IAxis axisX = Chart.CategoryAxis;
			Axis2 xAxis;
			// The category axis kind is chosen in this order: scatter or bubble gives a numeric
			// axis that can be logarithmic; Renko gives a value axis over the provider; a scalar
			// axis gives a series axis; anything else gives an index-based category axis.
			if (IsScatterOrBubbleChart)
			{
				xAxis = new LogarithmicAxis(graphView, xDirection) { IsLogarithmic = (axisX != null && axisX.LogScale) };
				ApplyAxisValueDescriptor(xAxis, axisX, false);
			}
			else if (chartType == ext.ChartType.Renko)
			{
				IChartValueSeries dataSource = CreateAxisXDataProvider();
				xAxis = new ValueAxis(graphView, xDirection, dataSource);
				// The data's IsDateTime is passed as skipMinMax. For date values the configured
				// min and max are stored but auto-scaled anyway.
				ApplyAxisValueDescriptor(xAxis, axisX, dataSource.IsDateTime);
			}
			else if (axisX != null && axisX.Scalar)
			{
				IChartValueSeries dataSource = CreateAxisXDataProvider();
				xAxis = new SeriesAxis(graphView, xDirection, dataSource);
				// A log scale is applied only to non-date values.
				if (!dataSource.IsDateTime)
					((SeriesAxis)xAxis).IsLogarithmic = axisX.LogScale;
				ApplyAxisValueDescriptor(xAxis, axisX, false);
			}
			else
			{
				string categoryLabelFormat = string.Empty;
				if (axisX != null)
					categoryLabelFormat = axisX.Style.Format;
				xAxis = new CategoryAxis2(graphView, xDirection);
				xAxis.LabelProvider = CreateCategoryLabelProvider(categoryLabelFormat);
				// The major step defaults to one category and the minor step to 0.2, unless the
				// definition sets them.
				xAxis.MajorTick.Step = axisX != null && axisX.MajorInterval.HasValue ? axisX.MajorInterval.Value : 1;
				double defaultInterval = 0.2f;
				xAxis.MinorTick.Step = axisX != null && axisX.MinorInterval.HasValue ? axisX.MinorInterval.Value : defaultInterval;
				bool needMargin = axisX != null && axisX.Margin;
				// Fixes the range to the category indices. For example, 5 categories give 0..4
				// before margins are added, and 0 categories clamp the maximum to 0.
				SetAxisRange(xAxis, 0, System.Math.Max(0, ChartData2.PlainCategoryMembersCount - 1), needMargin);
				xAxis.HasMargins = needMargin;
			}
			ApplyAxisDescriptor(xAxis, axisX);
			graphView.AxisX = xAxis;
			// Rebuilt on every call. Null axis definitions are skipped, so the dictionary and
			// AxesY stay in the same order.
			valueAxes.Clear();
			foreach (ext.IAxis yAxisDefinition in Chart.ChartValueAxes.Where(axis => axis != null))
			{
				Axis2 yAxis = CreateAxisY(graphView, yDirection, yAxisDefinition);
				valueAxes.Add(yAxisDefinition, yAxis);
				graphView.AxesY.Add(yAxis);
				// Reference lines are made only for Column, Bar, DotPlot (the types HasBars
				// accepts) and Line. ReferenceLines gets one entry per such axis, even when the
				// line is hidden.
				if (IsBarChart || Chart.Type == ext.ChartType.Line)
				{
					ReferenceLinePart referenceLine = CreateReferenceLine(legend, yAxisDefinition.ReferenceLine, yAxis);
					graphView.ReferenceLines.Add(referenceLine);
				}
			}
			ext.IAxis valueAxis = Chart.ChartValueAxes.FirstOrDefault();
			// First() needs at least one non-null value-axis definition; with none it throws
			// InvalidOperationException.
			Axis2 yAxisFirst = graphView.AxesY.First();
			double xPos;
			// The value axis CrossAt positions the category axis and is the first value axis' hole
			// value. The category CrossAt does the reverse. Unset values become NaN.
			if (valueAxis != null && valueAxis.CrossAt.HasValue)
				xPos = valueAxis.CrossAt.Value;
			else
				xPos = double.NaN;
			double yPos;
			if (axisX != null && axisX.CrossAt.HasValue)
				yPos = axisX.CrossAt.Value;
			else
				yPos = double.NaN;
			xAxis.Position = xPos;
			yAxisFirst.Position = yPos;
			yAxisFirst.HoleValue = xPos;
			xAxis.HoleValue = yPos;
			// Category-major chart types hide walls and axes. They keep only an XY wall carrying
			// the plot-area style, and NoFeetWorld is set for pie and doughnut types.
			if (IsThisOneFigureChart)
			{
				graphView.HideWallsAndAxes = true;
				graphView.NoFeetWorld = NeedRotateForReversedYAxis;
				SetSkinLineStyle(graphView, Chart.PlotArea.Style);
				Axis2 firstYAxis = graphView.AxesY.FirstOrDefault();
				if (firstYAxis != null)
					graphView.WallXY = new ChartWall(graphView.AxisX, firstYAxis);
			}
			else if (graphView.AxesY.Any())
			{
				ay.IStyle plotAreaStyle = Chart.PlotArea.Style;
				Axis2 firstYAxis = graphView.AxesY.First();
				ChartWall nxy = new ChartWall(graphView.AxisX, firstYAxis);
				nxy.Backdrop = CreateBackdrop(plotAreaStyle);
				nxy.Border = StyleConverter.CreateBorderItem(plotAreaStyle);
				graphView.WallXY = nxy;
				// 3D charts add ZX and YZ walls styled like the XY wall. For example,
				// WallThickness 50 gives all three walls half of CMAX_WALL_THICKNESS in twips.
				if (Is3DChart)
				{
					ChartWall nzx = new ChartWall(graphView.AxisZ, graphView.AxisX);
					ChartWall nyz = new ChartWall(firstYAxis, graphView.AxisZ);
					nzx.Backdrop = CreateBackdrop(plotAreaStyle);
					nzx.Border = StyleConverter.CreateBorderItem(plotAreaStyle);
					nyz.Backdrop = CreateBackdrop(plotAreaStyle);
					nyz.Border = StyleConverter.CreateBorderItem(plotAreaStyle);
					if (Chart.ThreeDProperties.WallThickness.HasValue)
					{
						nyz.Width = nzx.Width = nxy.Width = ChartConstants.CMAX_WALL_THICKNESS.ToTwips() * Chart.ThreeDProperties.WallThickness.Value / 100f;
					}
					graphView.WallZX = nzx;
					graphView.WallYZ = nyz;
				}
			}
			return graphView;
		}

		/// <summary>
		/// Always returns a part tied to the axis, so hidden lines still occupy their slot. Outside
		/// design time, a NaN value hides the line.
		/// </summary>
		private ReferenceLinePart CreateReferenceLine(LegendPanel legend, ext.IReferenceLine referenceLine, Axis2 yAxis)
		{
			ReferenceLinePart line = new ReferenceLinePart(yAxis);
			if (referenceLine.Visible)
			{
				ay.IStyle referenceLineStyle = referenceLine.Style;
				line.Line = StyleConverter.CreateGraphicsLine(referenceLineStyle);
				line.Value = referenceLine.Value;
				if (double.IsNaN(line.Value) && !ChartData2.IsDesignTimeEnvironment)
					line.Visible = false;
				// Only a visible line with a legend label adds a custom legend entry, when the chart
				// has a legend, and the shared collection is created on first use.
				if (line.Visible && !string.IsNullOrEmpty(referenceLine.LegendLabel) && legend != null)
				{
					DataPointStyle customLegendItem = new DataPointStyle();
					customLegendItem.Text = referenceLine.LegendLabel;
					customLegendItem.Style = ks.StdLegendMarkers.Line;
					customLegendItem.Line = line.Line;
					if (legend.CustomLegendItems == null)
					{
						legend.CustomLegendItems = new DataPointStyleCollection();
					}
					legend.CustomLegendItems.Add(customLegendItem);
				}
			}
			else
			{
				line.Visible = false;
			}
			return line;
		}

		/// <summary>
		/// Right-located axes go on the opposite side. Offsets add up along a side: with left axes
		/// offset 0.5 in and 0.25 in, the second gets 720 + 360 = 1080 twips.
		/// </summary>
		private Axis2 CreateAxisY(ChartArea2 gridView, ks.AxisDirection yDirection, ext.IAxis yAxisDefinition)
		{
			bool isOpposite = yAxisDefinition.Location == ext.AxisLocation.Right;
			Axis2 lastYAxis = gridView.AxesY.LastOrDefault(axis => axis.Opposite == isOpposite);
			LogarithmicAxis yAxis = new LogarithmicAxis(gridView, yDirection)
				{ IsLogarithmic = yAxisDefinition.LogScale,
				  Offset = (lastYAxis != null ? lastYAxis.Offset : 0) + (float)yAxisDefinition.Offset.ToTwips(),
				  Opposite = isOpposite };
			ApplyAxisDescriptor(yAxis, yAxisDefinition);
			ApplyAxisValueDescriptor(yAxis, yAxisDefinition, false);
			return yAxis;
		}

		/// <summary>
		/// A legend inside the plot area, without smart settings on a visible legend, floats over
		/// the plot at a fixed margin. Any other legend is wrapped in a container placed before or
		/// after the plot.
		/// </summary>
		private void ApplyLayout(LayoutElement2 coreChart, ChartArea2 gridView, LegendPanel legend)
		{
			ext.ILegend legendDefinition = Chart.Legend;
			LayoutElement2 legendControl = null;
			ItemLayout.Orientation orientation = ItemLayout.Orientation.Vertical;
			LegendLayoutOptions bestFit = new LegendLayoutOptions(ItemLayout.Alignment.Near);
			bool legendFirst = false;
			if (legendDefinition != null)
			{
				if ((legendDefinition.InsidePlotArea) && ((!legendDefinition.UseSmartSettings || !legendDefinition.Visible)))
				{
					legendControl = legend;
					bestFit.IsFloating = true;
					kl.Length offSet = ChartConstants.CDEF_LEGENDMARGIN;
					bestFit.MarginX = bestFit.MarginY = (int)offSet.ToTwips();
					bestFit.FloatingAlignment = StyleConverter.MapFloatingLegendPosition(legendDefinition.Position);
				}
				else
				{
					ext.LegendPosition chartDefaultPosition = legendDefinition.Position;
					bool chartDefaultVisible = legend.Visible;
					// Under smart settings, visibility follows the data. The legend shows only
					// with more than one series for series-based defaults, or more than one
					// category otherwise. The position also comes from the chart type defaults.
					if ((legendDefinition.UseSmartSettings) && ((legendDefinition.Visible)))
					{
						kc.LegendDefaultsInfo.LegendDefault chartDefaults = kc.LegendDefaultsInfo.Items[(kl.ChartType)ChartType];
						chartDefaultVisible = ((ChartData2.DataPointSeriesCount > 1) && chartDefaults.UseDataPointSeries) || ((ChartData2.DataPointCategoryCount > 1) && !chartDefaults.UseDataPointSeries);
						chartDefaultPosition = (ext.LegendPosition)chartDefaults.Position;
					}
					bool topPositions = (chartDefaultPosition == ext.LegendPosition.TopCenter) || (chartDefaultPosition == ext.LegendPosition.TopLeft) || (chartDefaultPosition == ext.LegendPosition.TopRight);
					bool bottomPositions = (chartDefaultPosition == ext.LegendPosition.BottomCenter) || (chartDefaultPosition == ext.LegendPosition.BottomLeft) || (chartDefaultPosition == ext.LegendPosition.BottomRight);
					bool leftPositions = (chartDefaultPosition == ext.LegendPosition.LeftBottom) || (chartDefaultPosition == ext.LegendPosition.LeftCenter) || (chartDefaultPosition == ext.LegendPosition.LeftTop);
					// A top or bottom legend stacks with the plot vertically and lays its items
					// out horizontally. A left or right legend stacks horizontally. Top and left
					// positions put the legend first.
					orientation = (topPositions | (bottomPositions)) ? ItemLayout.Orientation.Vertical : ItemLayout.Orientation.Horizontal;
					legendFirst = topPositions | leftPositions;
					legend.IsHorizontal = topPositions | bottomPositions;
					// Spacers on both sides center the wrapped legend. For example, TopLeft drops
					// the leading spacer and keeps the trailing one, which pushes the legend to
					// the left.
					bool hasTopOrLeftSpacer = !((chartDefaultPosition == ext.LegendPosition.TopLeft) || (chartDefaultPosition == ext.LegendPosition.LeftTop) || (chartDefaultPosition == ext.LegendPosition.RightTop) || (chartDefaultPosition == ext.LegendPosition.BottomLeft));
					bool hasBottomOrRightSpacer = !((chartDefaultPosition == ext.LegendPosition.TopRight) || (chartDefaultPosition == ext.LegendPosition.LeftBottom) || (chartDefaultPosition == ext.LegendPosition.RightBottom) || (chartDefaultPosition == ext.LegendPosition.BottomRight));
					legendControl = new LayoutElement2();
					ItemLayout.CreateLayout(legendControl, ((topPositions | (bottomPositions))) ? ItemLayout.Orientation.Horizontal : ItemLayout.Orientation.Vertical);
					if (hasTopOrLeftSpacer)
						legendControl.Layout.AddComponent(new SpacerElement(50)); // spacer
					legendControl.Layout.AddComponent(legend);
					if (hasBottomOrRightSpacer)
						legendControl.Layout.AddComponent(new SpacerElement(50)); // spacer
					legendControl.Visible = chartDefaultVisible;
					// Every branch caps the legend at one third of the available width.
					if ((topPositions | (bottomPositions)))
					{
						bestFit.MaxWidthRatio = 1.0f/3;
					}
					else if ((leftPositions) || ((chartDefaultPosition == ext.LegendPosition.RightBottom) || (chartDefaultPosition == ext.LegendPosition.LeftBottom)))
					{
						bestFit.MaxWidthRatio = 1.0f/3;
					}
					else
					{
						bestFit.MaxWidthRatio = 1.0f/3;
					}
				}
			}
			ItemLayout layout = ItemLayout.CreateLayout(coreChart, orientation);
			// Without a legend container only the plot is laid out. Otherwise the order follows
			// legendFirst.
			if ((legendControl == null))
			{
				layout.AddComponent(gridView);
			}
			else if ((legendFirst))
			{
				layout.AddComponent(legendControl, bestFit).AddComponent(gridView);
			}
			else
			{
				layout.AddComponent(gridView).AddComponent(legendControl, bestFit);
			}
			coreChart.Layout.AddComponent(gridView, ItemLayout.Alignment.Near);
		}

		/// <summary>
		/// With 3D disabled the projection is Identical and no lighting is set. Otherwise the
		/// angles, depth and light come from the 3D properties, with unset values read as 0.
		/// </summary>
		private void Update3DProperties(ChartArea2 gridView)
		{
			ext.IThreeDProperties threeDProperties = Chart.ThreeDProperties;
			if (!(threeDProperties.Enabled))
			{
				gridView.Projection = kp.ProjectionType.Identical;
				return;
			}
			var rotation = (float) (threeDProperties.Rotation ?? 0);
			var inclination = (float) (threeDProperties.Inclination ?? 0);
			var perspective = threeDProperties.Perspective ?? 0;
			// Category-major charts lose inclination and perspective, and pie or doughnut types
			// mirror the rotation.
			if (IsThisOneFigureChart)
				inclination = perspective = 0;
			if (NeedRotateForReversedYAxis)
				rotation = -rotation;
			// Perspective mode and category-major charts use rotation angles in radians; for
			// example, rotation 30 gives about 0.5236. Perspective 50 gives a ratio of 1.0.
			if (threeDProperties.ProjectionMode == ext.ThreeDPropertiesProjectionMode.Perspective || IsThisOneFigureChart)
			{
				gridView.Projection = kp.ProjectionType.Perspective;
				gridView.OrthoDX = gridView.OrthoDY = 0;
				gridView.RotationAngleX = rotation * 0.0174532925f; // PI/180
				gridView.RotationAngleY = inclination * 0.0174532925f; // PI/180
				gridView.PerspectiveRatio = 2f * perspective / 100f;
			}
			else
			{
				// Orthogonal mode turns angles into offsets. For example, inclination 45 gives
				// OrthoDX 1, and rotation 90 gives OrthoDY 1.
				gridView.Projection = kp.ProjectionType.Orthogonal;
				gridView.RotationAngleX = gridView.RotationAngleY = 0;
				gridView.OrthoDX = inclination/45;
				gridView.OrthoDY = rotation/90;
			}
			// Depth grows by 0.25 per series layer, so 3 layers give 0.75. Category-major charts
			// always use 1.
			if (IsThisOneFigureChart)
				gridView.ZDepthRatio = 1;
			else
				gridView.ZDepthRatio = 0.25f * gridView.Layers.Count;
			gridView.InfiniteLightSource = true;
			// With shading, half the light is directional from (-20, ±10, 40), with the Y sign
			// flipped for pie and doughnut. Without shading, directional light is turned off.
			if (threeDProperties.Shading != ext.ThreeDPropertiesShading.None)
			{
				gridView.DirectionalLightRatio = 0.5f;
				gridView.LightSource = new Vector3d(-20f, NeedRotateForReversedYAxis ? -10 : 10, 40f);
			}
			else
			{
				gridView.DirectionalLightRatio = 0.0f;
				gridView.LightSource = Vector3d.UnitX; 
			}
		}

		/// <summary>
		/// Turns auto-scaling off and fixes the range to category indices min..max. A margin adds
		/// 0.99 on each side; without one, bar-like types add half a point width and
		/// point-and-figure adds a full width.
		/// </summary>
		protected void SetAxisRange(Axis2 axis, int min, int max, bool needMargin)
		{
			axis.AutoScale = ks.AutoScaleType.None;
			axis.ActualMin = min;
			axis.ActualMax = max;
			if (needMargin)
			{
				axis.ActualMin -= 0.99f;
				axis.ActualMax += 0.99f;
			}
			else
			{
				ext.ChartType chartType = ChartType;
				if (IsBarChart || chartType == ext.ChartType.Gantt || chartType == ext.ChartType.ThreeLineBreak)
				{
					float pw = PointWidth;
					axis.ActualMin -= pw / 2;
					axis.ActualMax += pw / 2;
				}
				else if (chartType == ext.ChartType.PointAndFigure)
				{
					float pw = PointWidth;
					axis.ActualMin -= pw;
					axis.ActualMax += pw;
				}
			}
			// Shifts ticks so index 0 lines up with its category. For example, a bar range 0..4
			// with width 0.55 becomes -0.275..4.275, and TickOffset becomes 0.275.
			axis.TickOffset = -axis.ActualMin;
		}

		/// <summary>
		/// Copies line, title, label, tick, gridline, interlace, reverse and end-cap settings. A
		/// null definition leaves the axis unchanged, including its visibility.
		/// </summary>
		private void ApplyAxisDescriptor(Axis2 gridAxis, ext.IAxis axisDefinition)
		{
			if (axisDefinition == null)
				return;
			ay.IStyle axisStyle = axisDefinition.Style;
			gridAxis.Line = StyleConverter.CreateGraphicsLine(axisStyle);
			gridAxis.Visible = true;
			if (!(axisDefinition.Title == null))
			{
				// A literal backslash-n in the caption becomes a real line break.
				gridAxis.Title = axisDefinition.Title.Caption.Replace("\\n", "\n");
				gridAxis.TitleFont = CreateGraphicsTextStyle(axisDefinition.Title.Style);
				gridAxis.TitleFont.Alignment = StyleConverter.MapTitlePosition(axisDefinition.Title.Position);
				gridAxis.FontAngle = axisDefinition.Title.TextOrientation;
				gridAxis.VerticalTitle = axisDefinition.Title.Vertical;
			}
			gridAxis.LabelFont = CreateGraphicsTextStyle(axisStyle);
			ay.IStyle xAxisMajorGridlineStyle = axisDefinition.MajorGridStyle;
			gridAxis.MajorTick.Line = StyleConverter.CreateGraphicsLine(xAxisMajorGridlineStyle);
			gridAxis.MajorTick.ShowGridlines = axisDefinition.ShowMajorGridLines;
			gridAxis.MajorTick.TickLength = ChartConstants.CMAJOR_TICK_LENGTH.ToTwips();
			gridAxis.MajorTick.TickStyle = StyleConverter.MapTickmark(axisDefinition.MajorTickMarks);
			ay.IStyle xAxisMinorGridlineStyle = axisDefinition.MinorGridStyle;
			gridAxis.MinorTick.Line = StyleConverter.CreateGraphicsLine(xAxisMinorGridlineStyle);
			gridAxis.MinorTick.ShowGridlines = axisDefinition.ShowMinorGridLines;
			gridAxis.MinorTick.TickLength = ChartConstants.CMINOR_TICK_LENGTH.ToTwips();
			gridAxis.MinorTick.TickStyle = StyleConverter.MapTickmark(axisDefinition.MinorTickMarks);
			gridAxis.Interlaced = axisDefinition.Interlaced;
			gridAxis.Reversed = axisDefinition.Reverse;
			// A hidden axis definition still gets a visible axis object, but with no gap reserved
			// for labels.
			gridAxis.LabelsGap = axisDefinition.Visible == false ? 0 : 1;
			// Matched case-sensitively with the invariant culture. Any other end cap gets no
			// arrow.
			if (string.Compare(axisDefinition.EndCap, ChartConstants.AXIS_ENDCAP_ARROW, false, CultureInfo.InvariantCulture) == 0)
			{
				gridAxis.ArrowType = ks.ArrowType.Triangle;
			}
			else
			{
				gridAxis.ArrowType = ks.ArrowType.None;
			}
			gridAxis.LabelFormat = axisStyle.Format;
			gridAxis.LabelsFontAngle = axisDefinition.LabelsTextOrientation;
		}

		/// <summary>
		/// Stores the configured range and sets an auto-scale flag for each part left unset. A null
		/// definition means fully automatic scaling.
		/// </summary>
		private static void ApplyAxisValueDescriptor(Axis2 gridAxis, ext.IAxis axisDefinition, bool skipMinMax)
		{
			if (axisDefinition == null)
			{
				gridAxis.AutoScale = ks.AutoScaleType.Full;
				return;
			}
			double? axisMin = axisDefinition.Min;
			double? axisMax = axisDefinition.Max;
			double? axisMajorInterval = axisDefinition.MajorInterval;
			double? axisMinorInterval = axisDefinition.MinorInterval;
			LogarithmicAxis logarithmicAxis = gridAxis as LogarithmicAxis;
			// A zero minimum on a logarithmic axis is treated as unset, since zero cannot be shown
			// on a log scale.
			bool needClearMin = !axisMin.HasValue || (logarithmicAxis != null && logarithmicAxis.IsLogarithmic && axisMin.Value == 0);
			bool needClearMax = !axisMax.HasValue;
			gridAxis.ActualMin = needClearMin ? 0 : axisMin.Value;
			gridAxis.ActualMax = needClearMax ? 0 : axisMax.Value;
			// An inverted or empty range is not rejected; both ends are auto-scaled instead. For
			// example, Min 10 and Max 5 gives Min and Max auto.
			if (!needClearMin && !needClearMax && gridAxis.ActualMin >= gridAxis.ActualMax)
				// check for auto min, max exceeding
				skipMinMax = true;
			gridAxis.AutoScale =
				(needClearMin || skipMinMax  ? ks.AutoScaleType.Min : 0) | // AutoMinimum
				(needClearMax || skipMinMax  ? ks.AutoScaleType.Max : 0) | // AutoMaximum
				(string.IsNullOrEmpty(axisDefinition.Style.Format) ? ks.AutoScaleType.SmartLabelFormat : 0); // AutoFormat
			// An unset step is stored as 0 and flagged as automatic.
			if (axisMajorInterval.HasValue)
				gridAxis.MajorTick.Step = axisMajorInterval.Value;
			else
			{
				gridAxis.MajorTick.Step = 0;
				gridAxis.AutoScale |= ks.AutoScaleType.MajorTick; // AutoMajor
			}
			if (axisMinorInterval.HasValue)
				gridAxis.MinorTick.Step = axisMinorInterval.Value;
			else
			{
				gridAxis.MinorTick.Step = 0;
				gridAxis.AutoScale |= ks.AutoScaleType.MinorTick; // AutoMinor
			}
		}

		private void SetSkinLineStyle(LayoutElement2 surface, ay.IStyle surfaceStyle)
		{
			if (surfaceStyle != null)
			{
				surface.Backdrop = CreateBackdrop(surfaceStyle);
				surface.Border = StyleConverter.CreateBorderItem(surfaceStyle);
			}
		}

		/// <summary>
		/// Packs a grouping key as follows: type in bits 0-7, subtype in bits 8-15, value-axis
		/// index in bits 16-23, and index in bits 24-31. Series that share type, subtype and axis
		/// get the same key at index 0. A null series yields only the shifted index.
		/// </summary>
		private uint CalculateDataPointStyle(ext.IChartSeries series, int index)
		{
			if (series != null)
			{
				return (uint)series.Type | ((uint)series.Subtype << 8) |
				       ((uint)System.Array.IndexOf(Chart.ChartValueAxes, series.ValueAxis) << 16) | ((uint)index << 24);
			}
			else
			{
				return (uint)(index << 24);
			}
		}

		/// <summary>
		/// Adds one layer per group of series to the plot area and fills the legend. Series with
		/// the same type, subtype and axis share a layer; clustered 3D bar series each get their
		/// own. Nothing is added when there are no categories.
		/// </summary>
		private void ApplyPlotTypesInKnownDataSource(ChartArea2 gridView, LegendPanel legend)
		{
			if (ChartData2.PlainCategoryMembersCount == 0)
			{
				return;
			}
			bool renderedAsPlainText = false;
			var seriesViewGroups = new Dictionary<uint, Series2>();
			var typeCounters = new Dictionary<ext.ChartType, int>();
			var knownGraphsYSteadyCollection = new List<BarSeriesRenderer>();
			var seriesUsedYAxis = new List<Axis2>();
			int seriesCount = ChartData2.PlainSeriesMembersCount;
			// Once a three-line break, Kagi or point-and-figure series has been built, the loop
			// stops, so that series is the only one plotted.
			for (int iSeries = 0; (iSeries < seriesCount && (!renderedAsPlainText)); iSeries++)
			{
				int seriesNo = ChartData2.GetSeriesPointMemberIndex(iSeries);
				kl.ChartSeries report = null;
				var reportChart = PageReportChart;
				int chartGraphCount = Chart.DefinitionSeriesCount;
				if (seriesNo >= chartGraphCount)
				{
					// Series beyond the defined ones are only plotted in the designer.
					if (!(ChartData2.IsDesignTimeEnvironment))
						continue;
				}
				else if (reportChart != null)
				{
					report = reportChart.ChartData[seriesNo];
				}
				ext.IChartSeries seriesDescriptor = ChartData2.GetSeries(seriesNo);
				if ((seriesDescriptor == null) || (seriesDescriptor.ValueAxis != null)) // Do not render series hidden by axis
				{
					ext.ChartType type = (seriesDescriptor != null) ? seriesDescriptor.Type : Chart.Type;
					uint id = (uint)((seriesDescriptor != null) ? CalculateDataPointStyle(seriesDescriptor, 0) : 0);
					// For a "clustered" 3D Bar charts, a new group must be created for each series.
					ext.ChartSubtype subType = seriesDescriptor != null
						? seriesDescriptor.Subtype
						: Chart.Subtype;
					ext.ChartType shape = seriesDescriptor != null
						? seriesDescriptor.Type
						: Chart.Type;
					Series2 seriesView = null;
					// Clustered 3D bars skip the lookup, so every such series creates a new layer.
					if ((!HasBars(shape) || !Is3DChart || !(Chart.ThreeDProperties.Clustered)))
					{
						if (seriesViewGroups.ContainsKey(id))
							seriesView = seriesViewGroups[id];
					}
					bool needToCreateView = (seriesView == null);
					// A per-type counter makes the stored key unique for each new layer of a type.
					// The first layer keeps the index-0 key that later series look up, and extra
					// clustered layers get indices 1, 2 and so on.
					if (needToCreateView)
					{
						int chartTypeCount = 0;
						if (!(typeCounters.ContainsKey(type)))
						{
							typeCounters.Add(type, 1);
						}
						else
						{
							chartTypeCount = typeCounters[type];
							typeCounters[type] = (chartTypeCount + 1);

						}
						id = CalculateDataPointStyle(seriesDescriptor, chartTypeCount);
						Axis2 yAxis = (seriesDescriptor != null)
							? valueAxes[seriesDescriptor.ValueAxis]
							: valueAxes.First().Value;
						// Create a new one if none is found.
						seriesView = new Series2(gridView.AxisX, yAxis, float.NaN);
						// Create the data renderer for the imported graph type.
						seriesView.Renderer = SeriesRenderer.CreateDataRenderer(shape, subType, Chart);
						// For 2D bars, InitSeriesNo starts as the position of the series' axis
						// among the axes used by bars so far. The final pass after the loop then
						// adjusts it.
						if ((HasBars(shape) && !(Is3DChart)))
						{
							// Save modified axes; this is needed to correctly calculate SeriesNumber.
							if ((!(seriesUsedYAxis.Contains(yAxis))))
								seriesUsedYAxis.Add(yAxis);
							// Track clusters.
							var seriesStyle = seriesView.Renderer as BarSeriesRenderer;
							if ((seriesStyle != null))
							{
								seriesStyle.InitSeriesNo = seriesUsedYAxis.IndexOf(yAxis);
								knownGraphsYSteadyCollection.Add(seriesStyle);
							}
						}
					}
					// Create a new series view.
					var seriesViewCommon = new SeriesView(iSeries);
					// The renderer reports how many value lists each point needs and which of them
					// holds Y. The count is also the minimum value count the report data points
					// must have.
					int seriesCountPerGraph = seriesView.Renderer.SeriesIndex(kn.SeriesIndexes.Count);
					// Get the index of the Y series in the graph data.
					int indexYSeries = seriesView.Renderer.SeriesIndex(kn.SeriesIndexes.Value);
					bool repeatStyle;
					// A series whose report data points have too few values is skipped entirely.
					// repeatStyle reports whether every first value checked was an empty string.
					if (!(IsDataPointSeriesEmpty(report, seriesCountPerGraph, out repeatStyle)))
					{
						// Describe the point decorations for this series view.
						SeriesRenderer stylist = CreateSeriesPointStyleProvider(shape, subType, iSeries);
						seriesViewCommon.Point.Default = stylist.DefaultStyle;
						if (stylist.HasPerPointStyles)
						{
							seriesViewCommon.Point.PerPointStyleOverrides = stylist;
						}
						// Describe the point labeling for this series view.
						seriesViewCommon.PointLabelProvider =
							CreateDataPointLabelProvider(iSeries, indexYSeries);
						seriesViewCommon.SeriesSet.Clear();
						// Process concrete graph 3-line break, kagi, and point and figure.
						if ((shape == ext.ChartType.ThreeLineBreak) || (shape == ext.ChartType.Kagi) || (shape == ext.ChartType.PointAndFigure))
						{
							IChartValueSeries ySteadyValueDescriptor = CreateSeriesDataProvider(iSeries, 0);
							IChartValueSeries xSteadyValueDescriptor = null;
							DerivedSeriesBase dataCompositor;
							switch (shape)
							{
								case ext.ChartType.ThreeLineBreak:
									LineBreakStyle lineThicknessDescriptor = seriesViewCommon.Style as LineBreakStyle;
									// Falls back to 3 lines when the view's style is not a
									// LineBreakStyle.
									dataCompositor = new WindowedReversalSeries((lineThicknessDescriptor != null) ? lineThicknessDescriptor.NewLineBreak : 3, seriesView.AxisX.LabelProvider, ySteadyValueDescriptor);
									break;
								case ext.ChartType.Kagi:
									dataCompositor = new ZigZagSeries(seriesViewCommon.Style as ReversalStyle, seriesView.AxisX.LabelProvider, ySteadyValueDescriptor);
									break;
								case ext.ChartType.PointAndFigure:
									dataCompositor = new PointAndFigureSeries(seriesViewCommon.Style as TrendReversalStyle, seriesView.AxisX.LabelProvider, CreateSeriesDataProvider(iSeries, 1), ySteadyValueDescriptor);
									xSteadyValueDescriptor = ((PointAndFigureSeries)dataCompositor).HighSeriesData;
									break;
								default:
									dataCompositor = null;
									break;
							}
							bool forceMargin = Chart.CategoryAxis != null && Chart.CategoryAxis.Margin;
							// Three-line break axes start at index 1. For example, 6 derived
							// points give the range 1..5.
							if (shape == ext.ChartType.ThreeLineBreak)
							{
								SetAxisRange(seriesView.AxisX, 1, dataCompositor.SeriesData.Count - 1, forceMargin);
							}
							else
							{
								SetAxisRange(seriesView.AxisX, 0, dataCompositor.SeriesData.Count - 1, forceMargin);
							}
							// The first derived series replaces the axis labels with its own, and
							// later ones keep them.
							if (!((seriesView.AxisX.LabelProvider is DerivedSeriesBase)))
							{
								seriesView.AxisX.LabelProvider = dataCompositor.LabelData;
							}
							// For point and figure the high values come first, followed by the
							// derived values and the source index provider. This list order sets
							// the positions the renderer reads.
							if (xSteadyValueDescriptor != null)
							{
								seriesViewCommon.SeriesSet.Add(new WrappedSeries(xSteadyValueDescriptor));
							}
							seriesViewCommon.SeriesSet.Add(new WrappedSeries(dataCompositor.SeriesData));
							seriesViewCommon.SeriesSet.Add(new WrappedSeries(dataCompositor.SourceDataIndexProvider));
							renderedAsPlainText = true;
						}
						else
						{
							for (int iSerie = 0; (iSerie < seriesCountPerGraph); iSerie++)
							{
								// Scatter or bubble data whose first values are all empty strings
								// gets evenly spaced X positions instead. For example, 4
								// categories give 0.5..3.5.
								if (((iSerie == 0) && IsScatterOrBubbleChart) && (repeatStyle))
								{
									seriesViewCommon.SeriesSet.Add(new WrappedSeries(new RangeSeries(0.5, (ChartData2.DataPointCategoryCount - 0.5))));
								}
								else
								{
									IChartValueSeries dataSource = CreateSeriesDataProvider(iSeries, iSerie);
									seriesViewCommon.SeriesSet.Add(new WrappedSeries(dataSource));
								}

							}
						}
						// The cast relies on value axes being LogarithmicAxis, which CreateAxisY
						// always creates. The axis switches to dates when the Y list holds dates.
						LogarithmicAxis axis = (LogarithmicAxis)(seriesView.AxisY);
						if (!axis.IsDateTime && seriesViewCommon.SeriesSet[indexYSeries].IsDateTime)
							axis.IsDateTime = true;
						bool isEmptySeries = false;
						for (int i = 0; i < seriesViewCommon.SeriesSet.Count; i++)
						{
							for (int iPoint = 0; iPoint < seriesViewCommon.SeriesSet[i].Count; iPoint++)
							{
								isEmptySeries = (seriesViewCommon.SeriesSet[i].IsEmpty(iPoint));
								if (!isEmptySeries) break;
							}
						}
						if (!isEmptySeries)
							seriesView.SeriesViews.Add(seriesViewCommon);
						if (legend != null && !isEmptySeries)
							legend.SeriesViews.Add(seriesViewCommon);
						// A new layer is registered and keyed even when its first view was left
						// out as empty.
						if (needToCreateView)
						{
							gridView.Layers.Add(seriesView);
							seriesViewGroups.Add(id, seriesView);
						}
						// The Renko axis gets the layer's renderer, which is cast to
						// PointAndFigureRenderer.
						if (shape == ext.ChartType.Renko)
						{
							ValueAxis renkoAxis = seriesView.AxisX as ValueAxis;
							if (renkoAxis != null)
								renkoAxis.Renderer = (PointAndFigureRenderer)seriesView.Renderer;
						}
					}
				}
			}
			// Change SeriesNumber and InitSeriesNo depending on whole graph input.
			foreach (BarSeriesRenderer item in knownGraphsYSteadyCollection)
			{
				// Each 2D bar renderer learns how many series the other bar renderers draw. With
				// renderers of 2, 3 and 1 series, the extra counts are 4, 3 and 5.
				foreach (BarSeriesRenderer combinedRenderer in knownGraphsYSteadyCollection
				                                 .Except(new[] { item })
				                                 .ToArray())
				{
					item.AdditionalSeriesCount += combinedRenderer.SeriesCount;
				}
				// Earlier multi-series renderers push later ones along. In the same example, the
				// second renderer's InitSeriesNo rises by 1 and the third's by 1 + 2 = 3.
				foreach (BarSeriesRenderer combinedRenderer in knownGraphsYSteadyCollection
				                                 .TakeWhile(r => r != item)
				                                 .ToArray())
				{
					if (combinedRenderer.SeriesCount > 1)
						item.InitSeriesNo += combinedRenderer.SeriesCount - 1;
				}
			}
			// Depth positions are assigned only after all layers exist.
			gridView.Layers.AutoLayoutZ();
		}

		/// <summary>
		/// Returns false, with isEmptyString false, when there is no page report chart. A
		/// category-major chart with a known report series checks only that series; otherwise every
		/// series in the chart is checked.
		/// </summary>
		private bool IsDataPointSeriesEmpty(kl.ChartSeries reportSeries, int indexYSeries, out bool isEmptyString)
		{
			isEmptyString = false;
			var seriesCollection = PageReportChart;
			if (seriesCollection == null)
				return false;
			kl.ChartSeriesCollection chartSeriesCollection;
			if (IsThisOneFigureChart && reportSeries != null)
			{
				chartSeriesCollection = new kl.ChartSeriesCollection();
				chartSeriesCollection.Add(reportSeries);
			}
			else
			{
				chartSeriesCollection = seriesCollection.ChartData;
			}
			return IsDataPointSeriesEmpty(chartSeriesCollection, indexYSeries, out isEmptyString);
		}

		/// <summary>
		/// Returns true when any data point has fewer than indexYSeries values. isEmptyString
		/// starts true and is cleared by the first point whose first value is not an empty string,
		/// so an empty collection reports true.
		/// </summary>
		private static bool IsDataPointSeriesEmpty(kl.ChartSeriesCollection reportSeriesCollection,
			int indexYSeries, out bool isEmptyString)
		{
			bool isEmpty = false;
			isEmptyString = true;
			foreach (kl.ChartSeries series in reportSeriesCollection)
			{
				foreach (kl.DataPoint dataPoint in series.DataPoints)
				{
					if ((dataPoint.DataValues.Count < indexYSeries))
					{
						isEmpty = true;
						break;
					}
					else if (isEmptyString && !dataPoint.DataValues[0].Value.IsEmptyString)
					{
						isEmptyString = false;
					}
				}
			}
			return isEmpty;
		}

		public bool Is3DChart
		{
			get
			{
				return Chart.ThreeDProperties.Enabled;
			}
		}

		private bool IsScatterOrBubbleChart
		{
			get
			{
				ext.ChartType chartType = ChartType;
				if (chartType == ext.ChartType.Scatter || chartType == ext.ChartType.Bubble)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Pie and doughnut types, which get a mirrored rotation, a flipped light and NoFeetWorld.
		/// </summary>
		private bool NeedRotateForReversedYAxis
		{
			get
			{
				return ChartExtensions2.IsPieDoughnutChart(ChartType);
			}
		}

		/// <summary>
		/// Category-major chart types. They hide walls and axes, flatten inclination and
		/// perspective, and check only their own report series for emptiness.
		/// </summary>
		public bool IsThisOneFigureChart
		{
			get
			{
				return ChartExtensions2.UsesCategoryMajorLayout(ChartType);
			}
		}

		private bool IsBarChart
		{
			get
			{
				return HasBars(ChartType);
			}
		}

		/// <summary>
		/// Only Column, Bar and DotPlot count as bars. Gantt and three-line break are handled
		/// separately in SetAxisRange.
		/// </summary>
		private bool HasBars(ext.ChartType shape)
		{
			switch (shape)
			{
				case ext.ChartType.Column:
				case ext.ChartType.Bar:
				case ext.ChartType.DotPlot:
					return true;
				default:
					return false;
			}
		}

		public bool IsPlainScatterChart
		{
			get
			{
				return (ChartType == ext.ChartType.Scatter) && (Chart.Subtype == ext.ChartSubtype.Plain);
			}
		}

		public bool IsDotPlotChart
		{
			get
			{
				return ChartType == ext.ChartType.DotPlot;
			}
		}

		private float PointWidth
		{
			get
			{
				return ComputeBarWidth(Chart);
			}
		}

		/// <summary>
		/// Converts the percentage width to a fraction of one category. If unset or 0, it defaults
		/// to 0.90 for three-line break and 0.55 otherwise. The result is clamped to 0..20, so 80
		/// gives 0.8, -10 gives 0, and 3000 gives 20.
		/// </summary>
		internal static float ComputeBarWidth(ext.IChart chart)
		{
			float dw = chart.PointWidth.GetValueOrDefault(0) / 100f;
			if (dw == 0f)
			{
				if (chart.Type == ext.ChartType.ThreeLineBreak)
				{
					dw = 0.90f;
				}
				else
				{
					dw = 0.55f; // default point width value
				}
			}
			dw = System.Math.Min(System.Math.Max(0, dw), 20);
			return dw;
		}

		/// <summary>
		/// Returns null when the converter produces no backdrop for the style.
		/// </summary>
		public virtual BackdropElement CreateBackdrop(ay.IStyle skinLineStyleDescriptor)
		{
			var backdrop = StyleConverter.CreateBackdrop(Services, skinLineStyleDescriptor, drawingCanvas);
			if (backdrop == null)
				return null;
			return new BackdropElement(backdrop);
		}

		/// <summary>
		/// textStyle must not be null. An empty color leaves the text style's default color, and
		/// the font size is converted to points.
		/// </summary>
		public virtual TextFont CreateGraphicsTextStyle(ay.IStyle textStyle)
		{
			TextFont graphicsTextStyle = new TextFont();
			var color = lk.ColorExtension.ToColor(textStyle.Color);
			if (!(color == System.Drawing.Color.Empty))
			{
				graphicsTextStyle.Color = color;
			}
			graphicsTextStyle.Font = new ax.FontInfo(textStyle.FontFamily, textStyle.FontSize.ToPoints(),
				textStyle.FontStyle, textStyle.FontWeight, textStyle.TextDecoration);
			graphicsTextStyle.WritingMode = textStyle.WritingMode;
			graphicsTextStyle.Direction = textStyle.Direction;
			return graphicsTextStyle;
		}

		/// <summary>
		/// Maps the 3×3 combinations of horizontal and vertical alignment. A vertical value other
		/// than Near or Far means middle, so Center with Far gives Bottom. An unrecognized
		/// horizontal value gives Auto.
		/// </summary>
		protected virtual ks.Alignment AlignmentFromStyle(ay.IStyle style)
		{
			var horizontal = StyleExtensions.GetHorizontalAlignment(style);
			var vertical = StyleExtensions.GetVerticalAlignment(style);
			if (horizontal == ax.StringAlignmentEx.Near)
			{
				if (vertical == ax.StringLineAlignmentEx.Near)
				{
					return ks.Alignment.TopLeft;
				}
				if (vertical == ax.StringLineAlignmentEx.Far)
				{
					return ks.Alignment.BottomLeft;
				}
				return ks.Alignment.Left;
			}
			if (horizontal == ax.StringAlignmentEx.Center)
			{
				if (vertical == ax.StringLineAlignmentEx.Near)
				{
					return ks.Alignment.Top;
				}
				if (vertical == ax.StringLineAlignmentEx.Far)
				{
					return ks.Alignment.Bottom;
				}
				return ks.Alignment.Center;
			}
			if (horizontal == ax.StringAlignmentEx.Far)
			{
				if (vertical == ax.StringLineAlignmentEx.Near)
				{
					return ks.Alignment.TopRight;
				}
				if (vertical == ax.StringLineAlignmentEx.Far)
				{
					return ks.Alignment.BottomRight;
				}
				return ks.Alignment.Right;
			}
			return ks.Alignment.Auto;
		}
	}
}
