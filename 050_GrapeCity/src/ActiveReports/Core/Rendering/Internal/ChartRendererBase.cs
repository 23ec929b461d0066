/*
 * Builds a chart scene (a ChartModel) from a chart report item and its laid-out data, and caches
 * it until ResetCoreChart clears it. The first read of CoreChart runs one fixed sequence: title,
 * legend, axis grid (category axis, value axes, reference lines and walls), layout of those parts,
 * series layers, then 3D projection and lighting. The valueAxes map ties these steps together: the
 * grid step fills it from the model's value axes, and the layer step reads it to give each series
 * layer its Y axis. Subclasses supply the series data, point labels, category labels and point
 * styles through the abstract factory methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Base for chart renderers that turn a report chart into a renderable scene; derived classes
	/// decide where series values, labels and point styles come from.
	/// </summary>
	internal abstract class ChartRendererBase
	{
		private readonly IChart chart;

		private readonly IServiceProvider services;

		private readonly IChartDataLayout chartData;

		/// <summary>
		/// Cached scene; null until CoreChart is first read, and null again after ResetCoreChart.
		/// </summary>
		private ChartModel coreChart;

		/// <summary>
		/// The constructor does not check this one for null; it is used only when creating
		/// backdrops.
		/// </summary>
		private readonly IDrawingCanvas canvas;

		/// <summary>
		/// Maps each non-null model value axis to the core axis built for it. CreateAxisGrid clears
		/// and refills it, and CreateLayers looks up layer Y axes here, so the grid must be built
		/// before the layers.
		/// </summary>
		private Dictionary<IAxis, ChartAxis> valueAxes = new Dictionary<IAxis, ChartAxis>();

		/// <summary>
		/// Supplies the X values when the X axis is built from data, that is for Renko charts and
		/// for scalar category axes.
		/// </summary>
		protected abstract IChartDataSeries CreateAxisXDataProvider();

		/// <summary>
		/// Supplies one value column of a series; valueIndex runs from 0 up to the value count that
		/// the layer renderer asks for.
		/// </summary>
		protected abstract IChartDataSeries CreateSeriesDataProvider(int seriesIndex, int valueIndex);

		/// <summary>
		/// valueIndex is the column the layer renderer reports as the main value column
		/// (SeriesIndexes.Value).
		/// </summary>
		protected abstract IPointNameProvider CreateDataPointLabelProvider(int seriesIndex, int valueIndex);

		/// <summary>
		/// format comes from the category axis style, or is the empty string when the chart has no
		/// category axis.
		/// </summary>
		protected abstract ICategoryLabelFormatter CreateCategoryLabelProvider(string format);

		/// <summary>
		/// Called once per rendered series, after its layer renderer exists, to provide the default
		/// point style and any per-point overrides.
		/// </summary>
		protected abstract ChartSeriesRenderer CreateSeriesPointStyleProvider(ChartType chartType, ChartSubtype chartSubtype, int seriesIndex);

		internal IChart ChartModel
		{
			get
			{
				return this.chart;
			}
		}

		private ChartType CurrentChartType
		{
			get
			{
				return this.ChartModel.Type;
			}
		}

		/// <summary>
		/// Null when the chart model offers no definition service; HasMissingValues then reports no
		/// missing values, and CreateLayers leaves chartSeries null.
		/// </summary>
		private global::GrapeCity.ActiveReports.PageReportModel.Chart ChartDefinition
		{
			get
			{
				return this.ChartModel.GetService(typeof(global::GrapeCity.ActiveReports.PageReportModel.Chart)) as global::GrapeCity.ActiveReports.PageReportModel.Chart;
			}
		}

		internal IServiceProvider Services
		{
			get
			{
				return this.services;
			}
		}

		internal IChartDataLayout ChartData2
		{
			get
			{
				return this.chartData;
			}
		}

		/// <summary>
		/// Built on first access and reused on every later read, so changes to the model only show
		/// after ResetCoreChart.
		/// </summary>
		public ChartModel CoreChart
		{
			get
			{
				if (this.coreChart == null)
				{
					this.coreChart = new ChartModel(this.ChartModel, this.Services);
					this.BuildCoreChart(this.coreChart);
				}
				return this.coreChart;
			}
		}

		public IPalette Palette
		{
			get
			{
				return this.ChartModel.Palette;
			}
		}

		/// <summary>
		/// chart, services and chartData are required; canvas may be null.
		/// </summary>
		protected ChartRendererBase(IChart chart, IServiceProvider services, IChartDataLayout chartData, IDrawingCanvas canvas)
		{
			bool flag = chart == null;
			if (flag)
			{
				throw new ArgumentNullException("chart");
			}
			bool flag2 = services == null;
			if (flag2)
			{
				throw new ArgumentNullException("services");
			}
			bool flag3 = chartData == null;
			if (flag3)
			{
				throw new ArgumentNullException("chartData");
			}
			this.chart = chart;
			this.services = services;
			this.chartData = chartData;
			this.canvas = canvas;
		}

		/// <summary>
		/// Forces a full rebuild, including the value-axis map, on the next CoreChart read.
		/// </summary>
		public void ResetCoreChart()
		{
			this.coreChart = null;
		}

		/// <summary>
		/// Order matters: the legend is created before the grid so reference lines can add legend
		/// entries, the grid fills valueAxes before CreateLayers reads it, and Apply3DSettings runs
		/// last because its depth ratio depends on the number of layers.
		/// </summary>
		private void BuildCoreChart(ChartModel coreChart)
		{
			ChartElement container = coreChart;
			ChartTextLabel title = this.CreateTitle();
			LegendComponent legend = this.CreateLegend();
			ChartScene3D grid = this.CreateAxisGrid(coreChart, legend);
			// With a title, the chart stacks the title above an inner holder that then receives
			// the grid and legend; the holder is placed in that stack only when there is no
			// no-rows message.
			bool flag = title != null;
			if (flag)
			{
				ChartElement content = new ChartElement();
				ChartLayout layout = ChartLayout.CreateLayout(container, ChartLayout.Orientation.Vertical);
				layout.AddComponent(title, ChartLayout.Alignment.Near);
				bool flag2 = string.IsNullOrEmpty(this.ChartData2.NoRowsMessage);
				if (flag2)
				{
					layout.AddComponent(content, ChartLayout.Alignment.Near);
				}
				container = content;
			}
			// Without a title, the grid and legend are laid out directly in the chart model.
			this.LayoutComponents(container, grid, legend);
			this.CreateLayers(grid, legend);
			this.Apply3DSettings(grid);
		}

		/// <summary>
		/// Returns null when the caption is empty, so the chart gets no title row.
		/// </summary>
		private ChartTextLabel CreateTitle()
		{
			ChartTextLabel result = null;
			string caption = this.ChartModel.Title.Caption;
			bool flag = !string.IsNullOrEmpty(caption);
			if (flag)
			{
				result = new ChartTextLabel
				{
					Text = caption,
					IsVertical = false,
					Visible = true
				};
				// When a no-rows message is set, the title takes its alignment from the chart
				// style; otherwise it is centered.
				bool flag2 = !string.IsNullOrEmpty(this.ChartData2.NoRowsMessage);
				if (flag2)
				{
					result.Alignment = this.AlignmentFromStyle(this.ChartModel.Style);
				}
				else
				{
					result.Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center;
				}
				IStyle style = this.ChartModel.Title.Style;
				bool flag3 = style != null;
				if (flag3)
				{
					this.ApplyBackdropAndBorder(result, style);
					result.Font = this.CreateGraphicsTextStyle(style);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when the model has no legend, and each later step checks for that before
		/// using it.
		/// </summary>
		private LegendComponent CreateLegend()
		{
			ILegend legend = this.ChartModel.Legend;
			bool flag = legend == null;
			LegendComponent result;
			if (flag)
			{
				result = null;
			}
			else
			{
				LegendComponent legendComponent = new LegendComponent();
				legendComponent.Visible = legend.Visible;
				this.ApplyBackdropAndBorder(legendComponent, legend.Style);
				legendComponent.Font = this.CreateGraphicsTextStyle(legend.Style);
				// Per-chart-type legend defaults; used only when smart settings are on and the
				// legend is visible.
				LegendDefaultsInfo.LegendDefault legendDefault = LegendDefaultsInfo.Items[this.CurrentChartType];
				LegendLayout layout = legend.Layout;
				bool flag2 = legend.UseSmartSettings && legend.Visible;
				if (flag2)
				{
					layout = legendDefault.Layout;
				}
				// Column and Row layouts allow a single item per column or row; any other layout
				// gives a table.
				bool flag3 = layout == LegendLayout.Column;
				if (flag3)
				{
					legendComponent.InnerLayout = LegendComponent.ItemsLayout.Column;
					legendComponent.MaxItemsPerColRow = 1;
				}
				else
				{
					bool flag4 = layout == LegendLayout.Row;
					if (flag4)
					{
						legendComponent.InnerLayout = LegendComponent.ItemsLayout.Row;
						legendComponent.MaxItemsPerColRow = 1;
					}
					else
					{
						legendComponent.InnerLayout = LegendComponent.ItemsLayout.Table;
					}
				}
				result = legendComponent;
			}
			return result;
		}

		/// <summary>
		/// Builds the plot area: the category (X) axis, one scale axis per value axis, the
		/// reference lines, the crossing points and the walls.
		/// </summary>
		private ChartScene3D CreateAxisGrid(ChartModel coreChart, LegendComponent coreLegend)
		{
			ChartScene3D grid = new ChartScene3D(coreChart);
			this.ApplyBackdropAndBorder(grid, this.ChartModel.PlotArea.Style);
			AxisDirection direction = AxisDirection.X;
			AxisDirection direction2 = AxisDirection.Y;
			ChartType chartType = this.CurrentChartType;
			ChartType chartType2 = chartType;
			// Bar, Gantt and DotPlot charts swap directions: categories run along Y and values
			// along X. Every other type keeps categories on X.
			if (chartType2 != ChartType.Bar)
			{
				bool flag = chartType2 == ChartType.Gantt || chartType2 == ChartType.DotPlot;
				if (flag)
				{
					direction = AxisDirection.Y;
					direction2 = AxisDirection.X;
				}
			}
			else
			{
				direction = AxisDirection.Y;
				direction2 = AxisDirection.X;
			}
			IAxis categoryAxis = this.ChartModel.CategoryAxis;
			// Scatter and bubble charts get a numeric X axis, using the log setting of the
			// category axis (false when there is none).
			bool flag2 = this.IsScatterOrBubble;
			ChartAxis axisX;
			if (flag2)
			{
				axisX = new ScaleAxis(grid, direction)
				{
					IsLogarithmic = (categoryAxis?.LogScale).GetValueOrDefault(false)
				};
				ChartRendererBase.ApplyAxisScale(axisX, categoryAxis, false);
			}
			else
			{
				// Renko charts take X values from data; a date-time data series is passed to
				// ApplyAxisScale as a date axis, which makes both ends scale automatically.
				bool flag3 = this.ChartModel.Type == ChartType.Renko;
				if (flag3)
				{
					IChartDataSeries axisData = this.CreateAxisXDataProvider();
					axisX = new ValueAxis(grid, direction, axisData);
					ChartRendererBase.ApplyAxisScale(axisX, categoryAxis, axisData.IsDateTime);
				}
				else
				{
					// A scalar category axis plots category values on a data axis; the log setting
					// is applied only when those values are not dates.
					bool flag4 = categoryAxis != null && categoryAxis.Scalar;
					if (flag4)
					{
						IChartDataSeries axisData2 = this.CreateAxisXDataProvider();
						axisX = new CategoryAxis3(grid, direction, axisData2);
						bool flag5 = !axisData2.IsDateTime;
						if (flag5)
						{
							(axisX as CategoryAxis3).IsLogarithmic = categoryAxis.LogScale;
						}
						ChartRendererBase.ApplyAxisScale(axisX, categoryAxis, false);
					}
					else
					{
						// The plain category case places categories at the indexes 0 to count-1.
						string format = string.Empty;
						bool flag6 = categoryAxis != null;
						if (flag6)
						{
							format = categoryAxis.Style.Format;
						}
						axisX = new CategoryAxis2(grid, direction);
						axisX.LabelProvider = this.CreateCategoryLabelProvider(format);
						// Without an interval, a major tick is placed on every category and a
						// minor tick every 0.2 of a category (the float value 0.2 widened to
						// double).
						axisX.MajorTick.Step = ((categoryAxis != null && categoryAxis.MajorInterval != null) ? categoryAxis.MajorInterval.Value : 1.0);
						double num = 0.20000000298023224;
						axisX.MinorTick.Step = ((categoryAxis != null && categoryAxis.MinorInterval != null) ? categoryAxis.MinorInterval.Value : num);
						bool flag7 = categoryAxis != null && categoryAxis.Margin;
						// For example, 5 categories give the range 0 to 4 before
						// ConfigureAxisScale widens it; with no categories Math.Max keeps the top
						// at 0.
						this.ConfigureAxisScale(axisX, 0, Math.Max(0, this.ChartData2.PlainCategoryMembersCount - 1), flag7);
						axisX.HasMargins = flag7;
					}
				}
			}
			this.ApplyAxisAppearance(axisX, categoryAxis);
			grid.AxisX = axisX;
			// Cleared so a rebuild after ResetCoreChart does not add duplicate keys; the same axis
			// object listed twice in ChartValueAxes would make Add throw.
			this.valueAxes.Clear();
			foreach (IAxis modelAxisY in from a in this.ChartModel.ChartValueAxes
			where a != null
			select a)
			{
				ChartAxis axisY = this.CreateValueAxis(grid, direction2, modelAxisY);
				this.valueAxes.Add(modelAxisY, axisY);
				grid.AxesY.Add(axisY);
				// Reference lines are created only for column, bar, dot plot and line charts, one
				// per value axis; hidden ones are still added.
				bool flag8 = this.IsColumnLikeChart || this.ChartModel.Type == ChartType.Line;
				if (flag8)
				{
					ReferenceLine2 item = this.CreateReferenceLine(coreLegend, modelAxisY.ReferenceLine, axisY);
					grid.ReferenceLines.Add(item);
				}
			}
			IAxis axis = this.ChartModel.ChartValueAxes.FirstOrDefault<IAxis>();
			// At least one non-null value axis is required here, since First throws on an empty
			// sequence.
			ChartAxis firstAxisY = grid.AxesY.First<ChartAxis>();
			// Crossing is cross-wired: the first value axis CrossAt positions the X axis, and the
			// category axis CrossAt positions the first Y axis. Each also becomes the hole value
			// of the other axis, and an unset CrossAt is NaN.
			double position = (axis != null && axis.CrossAt != null) ? axis.CrossAt.Value : double.NaN;
			double holeValue = (categoryAxis != null && categoryAxis.CrossAt != null) ? categoryAxis.CrossAt.Value : double.NaN;
			axisX.Position = position;
			firstAxisY.Position = holeValue;
			firstAxisY.HoleValue = position;
			axisX.HoleValue = holeValue;
			// One-figure charts hide walls and axes; the XY wall still exists, with no style, to
			// tie the X axis to the first Y axis.
			bool isThisOneFigureChart = this.IsThisOneFigureChart;
			if (isThisOneFigureChart)
			{
				grid.HideWallsAndAxes = true;
				grid.NoFeetWorld = this.IsPieOrDoughnut;
				this.ApplyBackdropAndBorder(grid, this.ChartModel.PlotArea.Style);
				ChartAxis firstAxis = grid.AxesY.FirstOrDefault<ChartAxis>();
				bool flag9 = firstAxis != null;
				if (flag9)
				{
					grid.WallXY = new ChartWall(grid.AxisX, firstAxis);
				}
			}
			else
			{
				// Other charts get an XY wall styled like the plot area, plus ZX and YZ walls when
				// 3D is on.
				bool flag10 = grid.AxesY.Any<ChartAxis>();
				if (flag10)
				{
					ChartAxis axisY = grid.AxesY.First<ChartAxis>();
					IStyle style = this.ChartModel.PlotArea.Style;
					ChartWall wallXY = new ChartWall(grid.AxisX, axisY);
					wallXY.Backdrop = this.CreateBackdrop(style);
					wallXY.Border = ChartItemFactory.CreateBorderItem(style);
					grid.WallXY = wallXY;
					bool is3DChart = this.Is3DChart;
					if (is3DChart)
					{
						ChartWall wallZX = new ChartWall(grid.AxisZ, grid.AxisX);
						ChartWall wallYZ = new ChartWall(axisY, grid.AxisZ);
						wallZX.Backdrop = this.CreateBackdrop(style);
						wallZX.Border = ChartItemFactory.CreateBorderItem(style);
						wallYZ.Backdrop = this.CreateBackdrop(style);
						wallYZ.Border = ChartItemFactory.CreateBorderItem(style);
						bool flag11 = this.ChartModel.ThreeDProperties.WallThickness != null;
						if (flag11)
						{
							// WallThickness is a percentage of the maximum thickness; for example
							// 50 gives half of CMAX_WALL_THICKNESS in twips. All three walls get
							// the same width, and without a setting they keep their default width.
							float width = ChartStyleDefaults.CMAX_WALL_THICKNESS.ToTwips() * (float)this.ChartModel.ThreeDProperties.WallThickness.Value / 100f;
							float width2;
							float width3;
							wallYZ.Width = (width2 = width);
							wallXY.Width = (width3 = width2);
							wallZX.Width = width3;
						}
						grid.WallZX = wallZX;
						grid.WallYZ = wallYZ;
					}
				}
			}
			return grid;
		}

		/// <summary>
		/// Always returns a line bound to the value axis; it is hidden when the model line is
		/// hidden, or when its value is NaN outside the design-time environment.
		/// </summary>
		private ReferenceLine2 CreateReferenceLine(LegendComponent coreLegend, IReferenceLine modelAxisReferenceLine, ChartAxis coreValueAxis)
		{
			ReferenceLine2 referenceLine = new ReferenceLine2(coreValueAxis);
			bool visible = modelAxisReferenceLine.Visible;
			if (visible)
			{
				IStyle style = modelAxisReferenceLine.Style;
				referenceLine.Line = ChartItemFactory.CreateGraphicsLine(style);
				referenceLine.Value = modelAxisReferenceLine.Value;
				bool flag = double.IsNaN(referenceLine.Value) && !this.chartData.IsDesignTimeEnvironment;
				if (flag)
				{
					referenceLine.Visible = false;
				}
				// A legend entry is added only for a visible line with a non-empty label; it is
				// drawn with the line marker and the line's own pen.
				bool flag2 = referenceLine.Visible && !string.IsNullOrEmpty(modelAxisReferenceLine.LegendLabel);
				if (flag2)
				{
					LegendItem legendItem = new LegendItem();
					legendItem.Text = modelAxisReferenceLine.LegendLabel;
					legendItem.Style = StdLegendMarkers.Line;
					legendItem.Line = referenceLine.Line;
					// The legend is null when the chart model has no legend; the item is then not
					// added.
					if (coreLegend != null)
					{
						bool flag3 = coreLegend.CustomLegendItems == null;
						if (flag3)
						{
							coreLegend.CustomLegendItems = new LegendItemCollection();
						}
						coreLegend.CustomLegendItems.Add(legendItem);
					}
				}
			}
			else
			{
				referenceLine.Visible = false;
			}
			return referenceLine;
		}

		/// <summary>
		/// Right-located axes are drawn on the opposite side. Offsets add up per side: the new axis
		/// offset is the offset of the last axis already on that side plus its own offset in twips.
		/// For example, 720 followed by 360 places the second axis at 1080.
		/// </summary>
		private ChartAxis CreateValueAxis(ChartScene3D grid, AxisDirection gridLayoutDirection, IAxis modelAxisY)
		{
			bool opposite = modelAxisY.Location == AxisLocation.Right;
			ChartAxis lastAxis = grid.AxesY.LastOrDefault((ChartAxis a) => a.Opposite == opposite);
			ScaleAxis axis = new ScaleAxis(grid, gridLayoutDirection)
			{
				IsLogarithmic = modelAxisY.LogScale,
				Offset = ((lastAxis != null) ? lastAxis.Offset : 0f) + modelAxisY.Offset.ToTwips(),
				Opposite = opposite
			};
			this.ApplyAxisAppearance(axis, modelAxisY);
			ChartRendererBase.ApplyAxisScale(axis, modelAxisY, false);
			return axis;
		}

		/// <summary>
		/// childrenLayout receives the grid (passed in as coreAxisY) and the legend. The legend
		/// either floats inside the plot area or is docked beside the grid in its own container.
		/// </summary>
		private void LayoutComponents(ChartElement childrenLayout, ChartScene3D coreAxisY, LegendComponent coreLegend)
		{
			ILegend legend = this.ChartModel.Legend;
			ChartElement legendContainer = null;
			ChartLayout.Orientation orientation = ChartLayout.Orientation.Vertical;
			LayoutOptions placement = new LayoutOptions(ChartLayout.Alignment.Near);
			bool flag = false;
			// Floating applies only when the legend is inside the plot area and smart settings are
			// not in effect; it uses the default legend margin on both axes and a floating
			// alignment mapped from Position.
			bool flag2 = legend != null && legend.InsidePlotArea && !(legend.UseSmartSettings && legend.Visible);
			if (flag2)
			{
				legendContainer = coreLegend;
				placement.IsFloating = true;
				Length legendMargin = ChartStyleDefaults.CDEF_LEGENDMARGIN;
				int twips = (int)legendMargin.ToTwips();
				placement.MarginY = twips;
				placement.MarginX = twips;
				placement.FloatingAlignment = ChartItemFactory.MapFloatingLegendPosition(legend.Position);
			}
			else
			{
				bool flag4 = legend != null;
				if (flag4)
				{
					LegendPosition position = legend.Position;
					// coreLegend is non-null here, because CreateLegend returns a component
					// whenever the model legend exists.
					bool flag5 = coreLegend.Visible;
					bool flag6 = legend.UseSmartSettings && legend.Visible;
					if (flag6)
					{
						LegendDefaultsInfo.LegendDefault legendDefault = LegendDefaultsInfo.Items[this.CurrentChartType];
						// With smart settings, the legend is shown only when there is more than
						// one data-point series (for types whose default uses data-point series)
						// or more than one category (for the other types). The position comes from
						// the type defaults.
						flag5 = ((this.ChartData2.DataPointSeriesCount > 1 && legendDefault.UseDataPointSeries) || (this.ChartData2.DataPointCategoryCount > 1 && !legendDefault.UseDataPointSeries));
						position = legendDefault.Position;
					}
					bool flag7 = position == LegendPosition.TopCenter || position == LegendPosition.TopLeft || position == LegendPosition.TopRight;
					bool flag8 = position == LegendPosition.BottomCenter || position == LegendPosition.BottomLeft || position == LegendPosition.BottomRight;
					bool flag9 = position == LegendPosition.LeftBottom || position == LegendPosition.LeftCenter || position == LegendPosition.LeftTop;
					// Top and bottom legends stack vertically with the grid and lay their items
					// out horizontally; left and right legends sit side by side with the grid.
					orientation = ((flag7 || flag8) ? ChartLayout.Orientation.Vertical : ChartLayout.Orientation.Horizontal);
					// Top and left legends are added before the grid, all others after it.
					flag = (flag7 || flag9);
					coreLegend.IsHorizontal = (flag7 || flag8);
					bool flag10;
					// A flexible spacer before the legend is left out for RightTop, TopLeft,
					// LeftTop and BottomLeft, which pushes the legend to the start.
					switch (position)
					{
					case LegendPosition.RightTop:
					case LegendPosition.TopLeft:
					case LegendPosition.LeftTop:
					case LegendPosition.BottomLeft:
						flag10 = false;
						break;
					default:
						flag10 = true;
						break;
					}
					bool flag11 = flag10;
					bool flag12;
					// A spacer after the legend is left out for TopRight, LeftBottom, RightBottom
					// and BottomRight, which pushes it to the end. Center positions get both
					// spacers and stay centered.
					switch (position)
					{
					case LegendPosition.TopRight:
					case LegendPosition.LeftBottom:
					case LegendPosition.RightBottom:
					case LegendPosition.BottomRight:
						flag12 = false;
						break;
					default:
						flag12 = true;
						break;
					}
					bool flag13 = flag12;
					legendContainer = new ChartElement();
					ChartLayout.CreateLayout(legendContainer, (flag7 || flag8) ? ChartLayout.Orientation.Horizontal : ChartLayout.Orientation.Vertical);
					bool flag14 = flag11;
					if (flag14)
					{
						legendContainer.Layout.AddComponent(new FlexSpacer(50f));
					}
					legendContainer.Layout.AddComponent(coreLegend);
					bool flag15 = flag13;
					if (flag15)
					{
						legendContainer.Layout.AddComponent(new FlexSpacer(50f));
					}
					legendContainer.Visible = flag5;
					// A docked legend may take at most one third of the width.
					placement.MaxWidthRatio = 0.33333334f;
				}
			}
			ChartLayout layout = ChartLayout.CreateLayout(childrenLayout, orientation);
			bool flag16 = legendContainer == null;
			if (flag16)
			{
				layout.AddComponent(coreAxisY);
			}
			else
			{
				bool flag17 = flag;
				if (flag17)
				{
					layout.AddComponent(legendContainer, placement).AddComponent(coreAxisY);
				}
				else
				{
					layout.AddComponent(coreAxisY).AddComponent(legendContainer, placement);
				}
			}
			childrenLayout.Layout.AddComponent(coreAxisY, ChartLayout.Alignment.Near);
		}

		/// <summary>
		/// Maps the model's 3D settings onto the scene projection; when 3D is off, the scene is
		/// drawn flat with the Identical projection.
		/// </summary>
		private void Apply3DSettings(ChartScene3D coreAxisGrid)
		{
			IThreeDProperties threeDProperties = this.ChartModel.ThreeDProperties;
			bool flag = !threeDProperties.Enabled;
			if (flag)
			{
				coreAxisGrid.Projection = ProjectionType.Identical;
			}
			else
			{
				// Unset rotation, inclination and perspective count as 0.
				float num = (float)(threeDProperties.Rotation ?? 0);
				float num2 = (float)(threeDProperties.Inclination ?? 0);
				int num3 = threeDProperties.Perspective ?? 0;
				bool isThisOneFigureChart = this.IsThisOneFigureChart;
				// One-figure charts ignore inclination and perspective, and pie or doughnut charts
				// turn the other way.
				if (isThisOneFigureChart)
				{
					num2 = (float)(num3 = 0);
				}
				bool flag2 = this.IsPieOrDoughnut;
				if (flag2)
				{
					num = -num;
				}
				// In perspective mode, degrees become radians and perspective is a percentage
				// times 2; for example, a perspective of 50 gives a ratio of 1.
				bool flag3 = threeDProperties.ProjectionMode == ThreeDProjectionMode.Perspective || this.IsThisOneFigureChart;
				if (flag3)
				{
					coreAxisGrid.Projection = ProjectionType.Perspective;
					coreAxisGrid.OrthoDX = (coreAxisGrid.OrthoDY = 0f);
					coreAxisGrid.RotationAngleX = num * 0.017453292f;
					coreAxisGrid.RotationAngleY = num2 * 0.017453292f;
					coreAxisGrid.PerspectiveRatio = 2f * (float)num3 / 100f;
				}
				else
				{
					coreAxisGrid.Projection = ProjectionType.Orthogonal;
					coreAxisGrid.RotationAngleX = (coreAxisGrid.RotationAngleY = 0f);
					// In orthogonal mode, inclination/45 is the X shift and rotation/90 is the Y
					// shift; for example, inclination 30 gives 0.667.
					coreAxisGrid.OrthoDX = num2 / 45f;
					coreAxisGrid.OrthoDY = num / 90f;
				}
				bool isThisOneFigureChart2 = this.IsThisOneFigureChart;
				if (isThisOneFigureChart2)
				{
					coreAxisGrid.ZDepthRatio = 1f;
				}
				else
				{
					// Depth grows by 0.25 for each layer (3 layers give 0.75), so CreateLayers
					// must already have run.
					coreAxisGrid.ZDepthRatio = 0.25f * (float)coreAxisGrid.Layers.Count;
				}
				coreAxisGrid.InfiniteLightSource = true;
				// Without shading there is no directional light; otherwise half of the light is
				// directional from (-20, 10, 40), with Y negated for pie and doughnut charts.
				bool flag4 = threeDProperties.Shading == ThreeDShadingType.None;
				if (flag4)
				{
					coreAxisGrid.DirectionalLightRatio = 0f;
					coreAxisGrid.LightSource = Vector3d.OrtX;
				}
				else
				{
					coreAxisGrid.DirectionalLightRatio = 0.5f;
					coreAxisGrid.LightSource = new Vector3d(-20f, this.IsPieOrDoughnut ? -10 : 10, 40f);
				}
			}
		}

		/// <summary>
		/// Fixes the X axis to the index range min to max and then widens it so that the first and
		/// last points are not cut off. Callers pass the category axis Margin setting as
		/// hasOverlaps.
		/// </summary>
		protected void ConfigureAxisScale(ChartAxis coreAxisX, int min, int max, bool hasOverlaps)
		{
			coreAxisX.AutoScale = AutoScaleType.None;
			coreAxisX.ActualMin = (double)min;
			coreAxisX.ActualMax = (double)max;
			bool flag = hasOverlaps;
			if (flag)
			{
				// With margins, each end is widened by 0.99; for example, 0 to 4 becomes -0.99 to
				// 4.99.
				coreAxisX.ActualMin -= 0.9900000095367432;
				coreAxisX.ActualMax += 0.9900000095367432;
			}
			else
			{
				ChartType chartType = this.CurrentChartType;
				if (this.IsColumnLikeChart || chartType == ChartType.Gantt || chartType == ChartType.ThreeLineBreak)
				{
					// Column-like, Gantt and ThreeLineBreak charts widen by half a point width:
					// with the default 0.55, 0 to 4 becomes -0.275 to 4.275. PointAndFigure charts
					// widen by a full width, and other types are not widened.
					float num = this.PointWidthRatio;
					coreAxisX.ActualMin -= (double)(num / 2f);
					coreAxisX.ActualMax += (double)(num / 2f);
				}
				else
				{
					bool flag2 = chartType == ChartType.PointAndFigure;
					if (flag2)
					{
						float num2 = this.PointWidthRatio;
						coreAxisX.ActualMin -= (double)num2;
						coreAxisX.ActualMax += (double)num2;
					}
				}
			}
			// The tick offset is the amount the range was widened, so ticks still fall on whole
			// category indexes.
			coreAxisX.TickOffset = -coreAxisX.ActualMin;
		}

		/// <summary>
		/// Does nothing when the model axis is null, which is the case for a chart without a
		/// category axis.
		/// </summary>
		private void ApplyAxisAppearance(ChartAxis coreAxis, IAxis modelAxis)
		{
			bool flag = modelAxis == null;
			if (!flag)
			{
				IStyle style = modelAxis.Style;
				coreAxis.Line = ChartItemFactory.CreateGraphicsLine(style);
				coreAxis.Visible = true;
				bool flag2 = modelAxis.Title != null;
				if (flag2)
				{
					// A two-character backslash-n sequence in the title becomes a real line break.
					coreAxis.Title = modelAxis.Title.Caption.Replace("\\n", "\n");
					coreAxis.TitleFont = this.CreateGraphicsTextStyle(modelAxis.Title.Style);
					coreAxis.TitleFont.Alignment = ChartItemFactory.MapTitlePosition(modelAxis.Title.Position);
					coreAxis.FontAngle = modelAxis.Title.TextOrientation;
					coreAxis.VerticalTitle = modelAxis.Title.Vertical;
				}
				coreAxis.LabelFont = this.CreateGraphicsTextStyle(style);
				IStyle majorGridStyle = modelAxis.MajorGridStyle;
				coreAxis.MajorTick.Line = ChartItemFactory.CreateGraphicsLine(majorGridStyle);
				coreAxis.MajorTick.ShowGridlines = modelAxis.ShowMajorGridLines;
				coreAxis.MajorTick.TickLength = ChartStyleDefaults.CMAJOR_TICK_LENGTH.ToTwips();
				coreAxis.MajorTick.TickStyle = ChartItemFactory.MapTickmark(modelAxis.MajorTickMarks);
				majorGridStyle = modelAxis.MinorGridStyle;
				coreAxis.MinorTick.Line = ChartItemFactory.CreateGraphicsLine(majorGridStyle);
				coreAxis.MinorTick.ShowGridlines = modelAxis.ShowMinorGridLines;
				coreAxis.MinorTick.TickLength = ChartStyleDefaults.CMINOR_TICK_LENGTH.ToTwips();
				coreAxis.MinorTick.TickStyle = ChartItemFactory.MapTickmark(modelAxis.MinorTickMarks);
				coreAxis.Interlaced = modelAxis.Interlaced;
				coreAxis.Reversed = modelAxis.Reverse;
				// Labels get a gap of 1 unless the axis is explicitly not visible.
				coreAxis.LabelsGap = ((modelAxis.Visible != false) ? 1 : 0);
				// The end cap is compared case-sensitively with the arrow constant; any other
				// value gives no arrow.
				bool flag3 = string.Compare(modelAxis.EndCap, ChartStyleDefaults.AXIS_ENDCAP_ARROW, false, CultureInfo.InvariantCulture) == 0;
				if (flag3)
				{
					coreAxis.ArrowType = ArrowType.Triangle;
				}
				else
				{
					coreAxis.ArrowType = ArrowType.None;
				}
				coreAxis.LabelFormat = style.Format;
				coreAxis.LabelsFontAngle = modelAxis.LabelsTextOrientation;
			}
		}

		/// <summary>
		/// Copies fixed limits and intervals from the model and marks every value that is missing
		/// for automatic scaling; with no model axis, everything is automatic.
		/// </summary>
		private static void ApplyAxisScale(ChartAxis coreAxis, IAxis modelAxis, bool isDateAxis)
		{
			bool flag = modelAxis == null;
			if (flag)
			{
				coreAxis.AutoScale = AutoScaleType.Full;
			}
			else
			{
				double? min = modelAxis.Min;
				double? max = modelAxis.Max;
				double? majorInterval = modelAxis.MajorInterval;
				double? minorInterval = modelAxis.MinorInterval;
				bool flag2;
				// A missing Min, or a Min of 0 on a logarithmic ScaleAxis, where a log scale
				// cannot start, leaves the minimum automatic.
				if (min != null)
				{
					ScaleAxis scaleAxis = coreAxis as ScaleAxis;
					flag2 = (scaleAxis != null && scaleAxis.IsLogarithmic && min.Value == 0.0);
				}
				else
				{
					flag2 = true;
				}
				bool flag3 = flag2;
				bool flag4 = max == null;
				coreAxis.ActualMin = (flag3 ? 0.0 : min.Value);
				coreAxis.ActualMax = (flag4 ? 0.0 : max.Value);
				// Limits that are both set but inverted or equal make both ends automatic; for
				// example, Min 10 and Max 5 are ignored.
				bool flag5 = !flag3 && !flag4 && coreAxis.ActualMin >= coreAxis.ActualMax;
				if (flag5)
				{
					isDateAxis = true;
				}
				// GapFormat is requested only when the axis style has no label format.
				coreAxis.AutoScale = ((string.IsNullOrEmpty(modelAxis.Style.Format) ? AutoScaleType.GapFormat : AutoScaleType.None) | ((isDateAxis || flag3) ? AutoScaleType.Min : AutoScaleType.None) | ((isDateAxis || flag4) ? AutoScaleType.Max : AutoScaleType.None));
				bool flag6 = majorInterval != null;
				if (flag6)
				{
					coreAxis.MajorTick.Step = majorInterval.Value;
				}
				else
				{
					// A missing interval sets the step to 0 and asks the axis to choose its own
					// ticks.
					coreAxis.MajorTick.Step = 0.0;
					coreAxis.AutoScale |= AutoScaleType.MajorTick;
				}
				bool flag7 = minorInterval != null;
				if (flag7)
				{
					coreAxis.MinorTick.Step = minorInterval.Value;
				}
				else
				{
					coreAxis.MinorTick.Step = 0.0;
					coreAxis.AutoScale |= AutoScaleType.MinorTick;
				}
			}
		}

		/// <summary>
		/// A null style leaves the component without a backdrop and border.
		/// </summary>
		private void ApplyBackdropAndBorder(ChartElement component, IStyle style)
		{
			bool flag = style != null;
			if (flag)
			{
				component.Backdrop = this.CreateBackdrop(style);
				component.Border = ChartItemFactory.CreateBorderItem(style);
			}
		}

		/// <summary>
		/// Packs the grouping key for a series layer: type in bits 0-7, subtype in bits 8-15,
		/// value-axis index in bits 16-23 and the order index in bits 24-31. For example, axis
		/// index 1 and order 2 give 0x02010000 plus the type and subtype bits. Without a series,
		/// only the order index is used.
		/// </summary>
		private uint GetLayerKey(IChartSeries seriesModel, int nextTypeOrderIndex)
		{
			bool flag = seriesModel != null;
			if (flag)
			{
				return (uint)seriesModel.Type | (uint)((uint)seriesModel.Subtype << 8) | (uint)((uint)Array.IndexOf<IAxis>(this.ChartModel.ChartValueAxes, seriesModel.ValueAxis) << 16) | (uint)((uint)nextTypeOrderIndex << 24);
			}
			return (uint)((uint)nextTypeOrderIndex << 24);
		}

		/// <summary>
		/// Groups the series into layers, with one renderer per layer, feeds each series its data,
		/// and registers the series with the legend. Nothing is built when there are no categories.
		/// </summary>
		private void CreateLayers(ChartScene3D coreGrid, LegendComponent coreLegend)
		{
			bool flag = this.ChartData2.PlainCategoryMembersCount == 0;
			if (!flag)
			{
				bool flag2 = false;
				Dictionary<uint, ChartLayer> dictionary = new Dictionary<uint, ChartLayer>();
				Dictionary<ChartType, int> dictionary2 = new Dictionary<ChartType, int>();
				List<BarSeriesRendererBase> list = new List<BarSeriesRendererBase>();
				List<ChartAxis> list2 = new List<ChartAxis>();
				// The loop stops after the first series of a ThreeLineBreak, Kagi or
				// PointAndFigure chart, so only one such series is rendered.
				for (int num = 0; num < this.ChartData2.PlainSeriesMembersCount && !flag2; num++)
				{
					int seriesPointMemberIndex = this.ChartData2.GetSeriesPointMemberIndex(num);
					ChartSeries chartSeries = null;
					global::GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition = this.ChartDefinition;
					int definitionSeriesCount = this.ChartModel.DefinitionSeriesCount;
					// Series beyond the definition count are skipped outside design time, and
					// series with no value axis are always skipped.
					bool flag3 = seriesPointMemberIndex >= definitionSeriesCount;
					if (flag3)
					{
						bool isDesignTimeEnvironment = this.ChartData2.IsDesignTimeEnvironment;
						if (!isDesignTimeEnvironment)
						{
							continue;
						}
					}
					else
					{
						bool flag4 = chartDefinition != null;
						if (flag4)
						{
							chartSeries = chartDefinition.ChartData[seriesPointMemberIndex];
						}
					}
					IChartSeries series = this.ChartData2.GetSeries(seriesPointMemberIndex);
					bool flag5 = series != null && series.ValueAxis == null;
					if (!flag5)
					{
						ChartType chartType = (series != null) ? series.Type : this.ChartModel.Type;
						// The lookup uses order 0, so a series joins the first layer of its type,
						// subtype and axis. In 3D clustered column-like charts the lookup is
						// skipped, so every series gets its own layer.
						uint num2 = (uint)((series != null) ? this.GetLayerKey(series, 0) : 0U);
						ChartType chartType2 = (series != null) ? series.Type : this.ChartModel.Type;
						ChartSubtype chartSubtype = (series != null) ? series.Subtype : this.ChartModel.Subtype;
						ChartLayer layer = null;
						bool flag6 = !this.IsColumnLikeType(chartType2) || !this.Is3DChart || !this.ChartModel.ThreeDProperties.Clustered;
						if (flag6)
						{
							bool flag7 = dictionary.ContainsKey(num2);
							if (flag7)
							{
								layer = dictionary[num2];
							}
						}
						bool flag8 = layer == null;
						if (flag8)
						{
							// Counts layers per chart type so that each new layer of a type gets
							// its own order index, and so its own key.
							int num3 = 0;
							bool flag9 = !dictionary2.ContainsKey(chartType);
							if (flag9)
							{
								dictionary2.Add(chartType, 1);
							}
							else
							{
								num3 = dictionary2[chartType];
								dictionary2[chartType] = num3 + 1;
							}
							num2 = this.GetLayerKey(series, num3);
							// The series value axis must be one of the model value axes, or the
							// lookup throws; a layer without a series uses the first value axis.
							ChartAxis valueAxisY = (series != null) ? this.valueAxes[series.ValueAxis] : this.valueAxes.First<KeyValuePair<IAxis, ChartAxis>>().Value;
							layer = new ChartLayer(coreGrid.AxisX, valueAxisY, float.NaN);
							layer.Renderer = ChartSeriesRenderer.CreateDataRenderer(chartType2, chartSubtype, this.ChartModel);
							// 2D column-like layers are numbered by their value axis: each
							// distinct axis gets the next index, which becomes the renderer's
							// starting series slot before the adjustment after the loop.
							bool flag10 = this.IsColumnLikeType(chartType2) && !this.Is3DChart;
							if (flag10)
							{
								bool flag11 = !list2.Contains(valueAxisY);
								if (flag11)
								{
									list2.Add(valueAxisY);
								}
								BarSeriesRendererBase item = layer.Renderer as BarSeriesRendererBase;
								bool flag12 = item != null;
								if (flag12)
								{
									item.InitSeriesNo = list2.IndexOf(valueAxisY);
									list.Add(item);
								}
							}
						}
						ChartSeries2 item2 = new ChartSeries2(num);
						// num4 is how many value columns the renderer needs per point, and num5 is
						// which of them holds the main value.
						int num4 = layer.Renderer.SeriesIndex(global::GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count);
						int num5 = layer.Renderer.SeriesIndex(global::GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value);
						bool flag13;
						// A series is not rendered at all when points in the checked series carry
						// fewer values than the renderer needs.
						bool item3 = this.HasMissingValues(chartSeries, num4, out flag13);
						bool flag14 = !item3;
						if (flag14)
						{
							ChartSeriesRenderer pointStyleProvider = this.CreateSeriesPointStyleProvider(chartType2, chartSubtype, num);
							item2.Point.Default = pointStyleProvider.DefaultStyle;
							bool hasPerPointStyles = pointStyleProvider.HasPerPointStyles;
							if (hasPerPointStyles)
							{
								item2.Point.PerPointStyleOverrides = pointStyleProvider;
							}
							item2.PointLabelProvider = this.CreateDataPointLabelProvider(num, num5);
							item2.SeriesSet.Clear();
							// These types draw a reduced series derived from the raw values and
							// re-scale the X axis to the reduced point count; ThreeLineBreak
							// starts the range at 1 instead of 0. NewLineBreak defaults to 3 when
							// the series style is not a LineBreakStyle.
							bool flag15 = chartType == ChartType.ThreeLineBreak || chartType == ChartType.Kagi || chartType == ChartType.PointAndFigure;
							if (flag15)
							{
								IChartDataSeries sourceData = this.CreateSeriesDataProvider(num, 0);
								IChartDataSeries item4 = null;
								ReducedSeriesBase reducedSeries;
								switch (chartType)
								{
								case ChartType.ThreeLineBreak:
								{
									LineBreakStyle lineBreakStyle = item2.Style as LineBreakStyle;
									reducedSeries = new LineBreakDataProvider((lineBreakStyle != null) ? lineBreakStyle.NewLineBreak : 3, layer.AxisX.LabelProvider, sourceData);
									break;
								}
								case ChartType.Kagi:
									reducedSeries = new KagiDataProvider(item2.Style as ReversalStyle, layer.AxisX.LabelProvider, sourceData);
									break;
								case ChartType.PointAndFigure:
									// PointAndFigure reads value columns 1 and 0; the provider's
									// high series is added before the reduced data.
									reducedSeries = new RenkoDataProvider(item2.Style as KagiStyle, layer.AxisX.LabelProvider, this.CreateSeriesDataProvider(num, 1), sourceData);
									item4 = (reducedSeries as RenkoDataProvider).HighSeriesData;
									break;
								default:
									reducedSeries = null;
									break;
								}
								bool hasMargins = this.ChartModel.CategoryAxis != null && this.ChartModel.CategoryAxis.Margin;
								ChartType chartType3 = chartType;
								if (chartType3 != ChartType.ThreeLineBreak)
								{
									this.ConfigureAxisScale(layer.AxisX, 0, reducedSeries.SeriesData.Count - 1, hasMargins);
								}
								else
								{
									this.ConfigureAxisScale(layer.AxisX, 1, reducedSeries.SeriesData.Count - 1, hasMargins);
								}
								// The axis labels are replaced by the reduced labels only when
								// they are not reduced labels already.
								bool flag16 = !(layer.AxisX.LabelProvider is ReducedSeriesBase);
								if (flag16)
								{
									layer.AxisX.LabelProvider = reducedSeries.LabelData;
								}
								bool flag17 = item4 != null;
								if (flag17)
								{
									item2.SeriesSet.Add(new DataSeriesWrapper(item4));
								}
								item2.SeriesSet.Add(new DataSeriesWrapper(reducedSeries.SeriesData));
								item2.SeriesSet.Add(new DataSeriesWrapper(reducedSeries.SourceDataIndexProvider));
								flag2 = true;
							}
							else
							{
								for (int i = 0; i < num4; i++)
								{
									// A scatter or bubble chart whose checked first values are all
									// empty gets X values built from 0.5 and
									// DataPointCategoryCount - 0.5, which puts points at category
									// centers; for example, 4 categories give 0.5 and 3.5.
									bool flag18 = i == 0 && this.IsScatterOrBubble && flag13;
									if (flag18)
									{
										item2.SeriesSet.Add(new DataSeriesWrapper(new ArithmeticSeries(0.5, (double)this.ChartData2.DataPointCategoryCount - 0.5)));
									}
									else
									{
										IChartDataSeries seriesData = this.CreateSeriesDataProvider(num, i);
										item2.SeriesSet.Add(new DataSeriesWrapper(seriesData));
									}
								}
							}
							// Value axes are always ScaleAxis instances (see CreateValueAxis). The
							// axis switches to date-time once any series has date-time main
							// values, and never switches back.
							ScaleAxis scaleAxisY = (ScaleAxis)layer.AxisY;
							bool flag19 = !scaleAxisY.IsDateTime && item2.SeriesSet[num5].IsDateTime;
							if (flag19)
							{
								scaleAxisY.IsDateTime = true;
							}
							bool flag20 = false;
							// The inner loop stops at the first non-empty point, but the outer
							// loop does not stop, so the result comes from the last wrapper with
							// points: true only when every point in it is empty.
							for (int j = 0; j < item2.SeriesSet.Count; j++)
							{
								for (int k = 0; k < item2.SeriesSet[j].Count; k++)
								{
									flag20 = item2.SeriesSet[j].IsEmpty(k);
									bool flag21 = !flag20;
									if (flag21)
									{
										break;
									}
								}
							}
							bool flag22 = !flag20;
							if (flag22)
							{
								// Empty series are left out of the layer and the legend, but a
								// newly created layer is still registered.
								layer.SeriesViews.Add(item2);
							}
							bool flag23 = coreLegend != null && !flag20;
							if (flag23)
							{
								coreLegend.SeriesViews.Add(item2);
							}
							bool flag24 = flag8;
							if (flag24)
							{
								coreGrid.Layers.Add(layer);
								dictionary.Add(num2, layer);
							}
							// A Renko X axis needs the layer renderer to place its values.
							bool flag25 = chartType == ChartType.Renko;
							if (flag25)
							{
								ValueAxis valueAxisX = layer.AxisX as ValueAxis;
								bool flag26 = valueAxisX != null;
								if (flag26)
								{
									valueAxisX.Renderer = (PointAndFigureSeries)layer.Renderer;
								}
							}
						}
					}
				}
				// Makes 2D bar renderers share slots. Each renderer learns how many series the
				// others draw, and its start slot moves past the extra series of the renderers
				// before it. For example, A with 3 series on axis 0 and B with 2 series on axis 1
				// give B a start of 1 + 2 = 3.
				foreach (BarSeriesRendererBase renderer in list)
				{
					foreach (BarSeriesRendererBase other in (from a in list
					where a != renderer
					select a).ToArray<BarSeriesRendererBase>())
					{
						renderer.AdditionalSeriesCount += other.SeriesCount;
					}
					foreach (BarSeriesRendererBase prevRenderer in list.TakeWhile((BarSeriesRendererBase a) => a != renderer).ToArray<BarSeriesRendererBase>())
					{
						bool flag27 = prevRenderer.SeriesCount > 1;
						if (flag27)
						{
							renderer.InitSeriesNo += prevRenderer.SeriesCount - 1;
						}
					}
				}
				coreGrid.Layers.AutoLayoutZ();
			}
		}

		/// <summary>
		/// Without a definition, nothing counts as missing or empty. One-figure charts check only
		/// their own series; all other charts check every series in the definition, so one short
		/// series blocks them all.
		/// </summary>
		private bool HasMissingValues(ChartSeries seriesModel, int seriesValuesCount, out bool hasEmptyValues)
		{
			hasEmptyValues = false;
			global::GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition = this.ChartDefinition;
			bool flag = chartDefinition == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				ChartSeriesCollection chartSeriesCollection;
				bool flag2 = this.IsThisOneFigureChart && seriesModel != null;
				if (flag2)
				{
					chartSeriesCollection = new ChartSeriesCollection();
					chartSeriesCollection.Add(seriesModel);
				}
				else
				{
					chartSeriesCollection = chartDefinition.ChartData;
				}
				result = ChartRendererBase.CollectionHasMissingValues(chartSeriesCollection, seriesValuesCount, out hasEmptyValues);
			}
			return result;
		}

		/// <summary>
		/// hasEmptyValues starts true and is cleared by the first point whose first value is not an
		/// empty string, so an empty collection reports no missing values and all-empty. A series
		/// stops being scanned at its first short point, but the remaining series are still read.
		/// </summary>
		private static bool CollectionHasMissingValues(ChartSeriesCollection series, int seriesValuesCount, out bool hasEmptyValues)
		{
			bool flag = false;
			hasEmptyValues = true;
			foreach (ChartSeries chartSeries in series)
			{
				foreach (DataPoint dataPoint in chartSeries.DataPoints)
				{
					bool flag2 = dataPoint.DataValues.Count < seriesValuesCount;
					if (flag2)
					{
						flag = true;
						break;
					}
					bool flag3 = hasEmptyValues && !dataPoint.DataValues[0].Value.IsEmptyString;
					if (flag3)
					{
						hasEmptyValues = false;
					}
				}
			}
			return flag;
		}

		public bool Is3DChart
		{
			get
			{
				return this.ChartModel.ThreeDProperties.Enabled;
			}
		}

		private bool IsScatterOrBubble
		{
			get
			{
				ChartType chartType = this.CurrentChartType;
				bool result;
				if (chartType != ChartType.Scatter && chartType != ChartType.Bubble)
				{
					result = false;
				}
				else
				{
					result = true;
				}
				return result;
			}
		}

		private bool IsPieOrDoughnut
		{
			get
			{
				return ChartExtensions.IsPieDoughnutChart(this.CurrentChartType);
			}
		}

		public bool IsThisOneFigureChart
		{
			get
			{
				return ChartExtensions.IsPieFunnelOrPyramid(this.CurrentChartType);
			}
		}

		private bool IsColumnLikeChart
		{
			get
			{
				return this.IsColumnLikeType(this.CurrentChartType);
			}
		}

		/// <summary>
		/// Column, Bar and DotPlot count as column-like.
		/// </summary>
		private bool IsColumnLikeType(ChartType chartType)
		{
			bool result;
			if (chartType != ChartType.Column && chartType != ChartType.Bar)
			{
				result = (chartType == ChartType.DotPlot);
			}
			else
			{
				result = true;
			}
			return result;
		}

		public bool IsPlainScatterChart
		{
			get
			{
				return this.CurrentChartType == ChartType.Scatter && this.ChartModel.Subtype == ChartSubtype.Plain;
			}
		}

		public bool IsDotPlotChart
		{
			get
			{
				return this.CurrentChartType == ChartType.DotPlot;
			}
		}

		private float PointWidthRatio
		{
			get
			{
				return ChartRendererBase.ComputePointWidth(this.ChartModel);
			}
		}

		/// <summary>
		/// PointWidth is a percentage; for example, 80 gives 0.8. An unset or 0 width defaults to
		/// 0.9 for ThreeLineBreak and 0.55 otherwise, and the result is clamped to 0..20, so a
		/// negative width gives 0.
		/// </summary>
		internal static float ComputePointWidth(IChart chart)
		{
			float num = (float)(chart.PointWidth ?? 0) / 100f;
			bool flag = num == 0f;
			if (flag)
			{
				bool flag2 = chart.Type == ChartType.ThreeLineBreak;
				if (flag2)
				{
					num = 0.9f;
				}
				else
				{
					num = 0.55f;
				}
			}
			num = Math.Min(Math.Max(0f, num), 20f);
			return num;
		}

		/// <summary>
		/// Returns null when the factory produces no backdrop, which leaves the element unfilled.
		/// </summary>
		public virtual Backdrop2 CreateBackdrop(IStyle style)
		{
			ChartBackdrop backdrop = ChartItemFactory.CreateBackdrop(this.Services, style, this.canvas);
			bool flag = backdrop == null;
			Backdrop2 result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = new Backdrop2(backdrop);
			}
			return result;
		}

		/// <summary>
		/// The style must not be null. An empty color leaves the text style's default color in
		/// place; the font size is converted to points.
		/// </summary>
		public virtual TextStyle2 CreateGraphicsTextStyle(IStyle styleEvaluator)
		{
			TextStyle2 textStyle = new TextStyle2();
			Color color = styleEvaluator.Color.ToColor();
			bool flag = color != Color.Empty;
			if (flag)
			{
				textStyle.Color = color;
			}
			textStyle.Font = new FontInfo(styleEvaluator.FontFamily, styleEvaluator.FontSize.ToPoints(), styleEvaluator.FontStyle, styleEvaluator.FontWeight, styleEvaluator.TextDecoration);
			textStyle.WritingMode = styleEvaluator.WritingMode;
			textStyle.Direction = styleEvaluator.Direction;
			return textStyle;
		}

		/// <summary>
		/// Maps the horizontal and vertical text alignment onto a 3x3 grid. A vertical value that
		/// is neither Near nor Far gives the middle row, and an unknown horizontal value gives
		/// Auto; for example, Far with Near is TopRight.
		/// </summary>
		protected virtual Alignment AlignmentFromStyle(IStyle style)
		{
			StringAlignmentEx horizontalAlignment = StyleExtensions.GetHorizontalAlignment(style);
			StringLineAlignmentEx verticalAlignment = StyleExtensions.GetVerticalAlignment(style);
			bool flag = horizontalAlignment == StringAlignmentEx.Near;
			Alignment result;
			if (flag)
			{
				bool flag2 = verticalAlignment == StringLineAlignmentEx.Near;
				if (flag2)
				{
					result = Alignment.TopLeft;
				}
				else
				{
					bool flag3 = verticalAlignment == StringLineAlignmentEx.Far;
					if (flag3)
					{
						result = Alignment.BottomLeft;
					}
					else
					{
						result = Alignment.Left;
					}
				}
			}
			else
			{
				bool flag4 = horizontalAlignment == StringAlignmentEx.Center;
				if (flag4)
				{
					bool flag5 = verticalAlignment == StringLineAlignmentEx.Near;
					if (flag5)
					{
						result = Alignment.Top;
					}
					else
					{
						bool flag6 = verticalAlignment == StringLineAlignmentEx.Far;
						if (flag6)
						{
							result = Alignment.Bottom;
						}
						else
						{
							result = Alignment.Center;
						}
					}
				}
				else
				{
					bool flag7 = horizontalAlignment == StringAlignmentEx.Far;
					if (flag7)
					{
						bool flag8 = verticalAlignment == StringLineAlignmentEx.Near;
						if (flag8)
						{
							result = Alignment.TopRight;
						}
						else
						{
							bool flag9 = verticalAlignment == StringLineAlignmentEx.Far;
							if (flag9)
							{
								result = Alignment.BottomRight;
							}
							else
							{
								result = Alignment.Right;
							}
						}
					}
					else
					{
						result = Alignment.Auto;
					}
				}
			}
			return result;
		}
	}
}
