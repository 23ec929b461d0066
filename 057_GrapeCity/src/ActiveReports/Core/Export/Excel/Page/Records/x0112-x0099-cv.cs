/*
 * Holds an in-memory model of one chart sheet: chart-level settings, lazily created parts (title,
 * legend, walls, floor, plot area, line and bar formats) and a series collection whose series each
 * own a collection of data points. Most part objects keep a Workbook3 and build their border, font
 * or interior only on first read, so untouched parts stay null. Assigning ChartSheet.ChartType has
 * the widest effects: it may create the series axis, change view angles, overlap, bubble scale or
 * hole size, rewrite formatting on existing series, and then copy the type onto each series.
 * Deletion runs upward, from point to series to ChartSeriesCollectionImpl.RemoveSeries. Colors on
 * interiors, points and series are stored as palette indexes and converted through
 * workbook.Pictures on each get and set.
 */
using GrapeCity.SharpCells;
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	// Chart格式
	internal class ChartSheet : Worksheet3
	{
		internal bool AllowChanges = true;

		internal bool VaryByCategoriesFlag;

		internal int OverlapValue;

		internal GrapeCity.SharpCells.SizeRepresents SizeRepresentsValue = GrapeCity.SharpCells.SizeRepresents.SizeIsArea;

		internal bool ShowNegativeBubblesValue = true;

		private bool autoScaling = true;

		internal int BubbleScaleValue;

		internal int DoughnutHoleSizeValue;

		private ChartArea chartArea;

		internal short ScaleOne = 1;

		internal short ScaleTwo = 1;

		internal short ScaleThree = 1;

		private UpDownBarsModel downBars;

		private DropLinesModel dropLines;

		private int firstSliceAngle;

		/// <summary>
		/// A new chart reports these starting values until a setter or the ChartType setter changes
		/// them: gap width and gap depth 150, depth and height percent 100, elevation 15, rotation
		/// 20.
		/// </summary>
		private int gapWidth = 150;

		private bool hasDropLines;

		private bool hasHiLoLines;

		private bool hasRadarAxisLabels;

		private bool hasSeriesLines;

		private bool hasUpDownBars;

		private HiLoLinesModel hiLoLines;

		internal DefinedNameImpl SeriesLinesFormatValue;

		private long depthPercent = 100;

		private UpBarsFormat upBars;

		private ChartTitleModel chartTitle;

		private GrapeCity.SharpCells.ChartType chartType;

		private FloorModel floor;

		private GrapeCity.SharpCells.Common.DisplayBlanksAs displayBlanksAs = GrapeCity.SharpCells.Common.DisplayBlanksAs.Zero;

		private long elevation = 15;

		private long gapDepth = 150;

		private LegendModel legend;

		private long perspective;

		private bool hasAxis = true;

		private StyleImpl plotArea;

		/// <summary>
		/// Both flags start true, but the constructor turns them off. A new chart therefore has no
		/// legend or title until HasLegend or HasTitle is set, or Legend is read.
		/// </summary>
		private bool hasLegend = true;

		private bool hasTitle = true;

		private long heightPercent = 100;

		private bool rightAngleAxes;

		private float rotation = 20;

		private WallsFormat walls;

		private AxisCollection2 axes;

		internal bool ExtraFlag = false;

		/// <summary>
		/// Stays null until SeriesCollection() or SeriesCollection(int) is called, or until a
		/// ChartType branch that loops over series runs.
		/// </summary>
		private ChartSeriesCollectionImpl seriesCollection;
		/// <summary>
		/// Assigning ChartType goes through the setter, so a new chart already has axes. The
		/// ColumnClustered branch calls Axes(), which creates the primary category and value axes,
		/// and then adds a primary series axis if the lookup returns null. Name and codeName both
		/// take the codeName argument.
		/// </summary>
		public ChartSheet(Workbook3 workbook, int index, string codeName)
		: base(workbook)
		{
			sheetIndex = index;
			Name = codeName;
			this.codeName = codeName;

			ChartType = GrapeCity.SharpCells.ChartType.ColumnClustered;
			hasLegend = false;
			hasTitle = false;
			sheetType = GrapeCity.SharpCells.SheetType.Chart;
		}

		public int BubbleScale
		{
			get
			{
				return BubbleScaleValue;
			}
			set
			{
				BubbleScaleValue = value;
			}
		}

		public int DoughnutHoleSize
		{
			get
			{
				return DoughnutHoleSizeValue;
			}
			set
			{
				DoughnutHoleSizeValue = value;
			}
		}

		/// <summary>
		/// Like the other part getters in this class, it creates the object on first read and
		/// returns the same instance afterwards. There is no setter, so callers change the returned
		/// object in place.
		/// </summary>
		public UpDownBarsModel DownBars
		{
			get
			{
				if (downBars == null)
				{
					downBars = new UpDownBarsModel(workbook);
				}
				return downBars;
			}
		}

		public DropLinesModel DropLines
		{
			get
			{
				if (dropLines == null)
				{
					dropLines = new DropLinesModel(workbook);
				}
				return dropLines;
			}
		}

		public int FirstSliceAngle
		{
			get
			{
				return firstSliceAngle;
			}
			set
			{
				firstSliceAngle = value;
			}
		}

		public int GapWidth
		{
			get
			{
				return gapWidth;
			}
			set
			{
				gapWidth = value;
			}
		}

		public bool HasDropLines
		{
			get
			{
				return hasDropLines;
			}
			set
			{
				hasDropLines = value;
			}
		}

		public bool HasHiLoLines
		{
			get
			{
				return hasHiLoLines;
			}
			set
			{
				hasHiLoLines = value;
			}
		}

		public bool HasRadarAxisLabels
		{
			get
			{
				return hasRadarAxisLabels;
			}
			set
			{
				hasRadarAxisLabels = value;
			}
		}

		public bool HasSeriesLines
		{
			get
			{
				return hasSeriesLines;
			}
			set
			{
				hasSeriesLines = value;
			}
		}

		public bool HasUpDownBars
		{
			get
			{
				return hasUpDownBars;
			}
			set
			{
				hasUpDownBars = value;
			}
		}

		public HiLoLinesModel HiLoLines
		{
			get
			{
				if (hiLoLines == null)
				{
					hiLoLines = new HiLoLinesModel(workbook);
				}
				return hiLoLines;
			}
		}

		public int Overlap
		{
			get
			{
				return OverlapValue;
			}
			set
			{
				OverlapValue = value;
			}
		}

		/// <summary>
		/// Created on first read with a back-reference to this chart. DefinedNameImpl.Delete sets
		/// SeriesLinesFormatValue to null, so the next read builds a fresh object with a default
		/// border.
		/// </summary>
		public DefinedNameImpl SeriesLines
		{
			get
			{
				if (SeriesLinesFormatValue == null)
				{
					SeriesLinesFormatValue = new DefinedNameImpl(workbook, this);
				}
				return SeriesLinesFormatValue;
			}
		}

		public bool ShowNegativeBubbles
		{
			get
			{
				return ShowNegativeBubblesValue;
			}
			set
			{
				ShowNegativeBubblesValue = value;
			}
		}

		public GrapeCity.SharpCells.SizeRepresents SizeRepresents
		{
			get
			{
				return SizeRepresentsValue;
			}
			set
			{
				SizeRepresentsValue = value;
			}
		}

		public UpBarsFormat UpBars
		{
			get
			{
				if (upBars == null)
				{
					upBars = new UpBarsFormat(workbook);
				}
				return upBars;
			}
		}

		public bool VaryByCategories
		{
			get
			{
				return VaryByCategoriesFlag;
			}
			set
			{
				VaryByCategoriesFlag = value;
			}
		}

		public bool AutoScaling
		{
			get
			{
				return autoScaling;
			}
			set
			{
				autoScaling = value;
			}
		}

		public ChartArea ChartArea
		{
			get
			{
				if (chartArea == null)
				{
					chartArea = new ChartArea(workbook);
				}
				return chartArea;
			}
		}

		public ChartTitleModel ChartTitle
		{
			get
			{
				if (chartTitle == null)
				{
					chartTitle = new ChartTitleModel(workbook);
				}
				return chartTitle;
			}
		}

		/// <summary>
		/// The setter stores the type, applies type-specific defaults and then pushes the type onto
		/// every existing series. Values set by one branch are not reset when a different type is
		/// assigned later; for example, going from Pie to Line leaves VaryByCategoriesFlag true.
		/// </summary>
		public GrapeCity.SharpCells.ChartType ChartType
		{
			get
			{
				return chartType;
			}
			set
			{
				chartType = value;
				// Types with no case here, such as BarClustered or Area, only store the type and
				// then reach the series loop after the switch.
				switch (chartType)
				{
					case GrapeCity.SharpCells.ChartType.Surface:
					case GrapeCity.SharpCells.ChartType.SurfaceTopView:
					case GrapeCity.SharpCells.ChartType.SurfaceTopViewWireframe:
					case GrapeCity.SharpCells.ChartType.SurfaceWireframe:
					case GrapeCity.SharpCells.ChartType.Area3D:
					case GrapeCity.SharpCells.ChartType.Column3D:
					case GrapeCity.SharpCells.ChartType.Line3D:
					case GrapeCity.SharpCells.ChartType.ColumnClustered:
						// For 3-D, surface and clustered-column types, Axes() first makes sure the
						// category and value axes exist. A primary series axis is then added only
						// when the lookup returns null.
						if (Axes(GrapeCity.SharpCells.AxisType.SeriesAxis) == null)
						{
							Axes().CreateAxis(GrapeCity.SharpCells.AxisType.SeriesAxis, GrapeCity.SharpCells.AxisGroup.Primary);
						}
						// Only the two top-view surface types set these values: rotation 0,
						// elevation 90, perspective 0 and height 100 percent.
						if (chartType == GrapeCity.SharpCells.ChartType.SurfaceTopView || chartType == GrapeCity.SharpCells.ChartType.SurfaceTopViewWireframe)
						{
							rotation = 0;
							elevation = 90;
							perspective = 0;
							heightPercent = 100;
						}
						break;
					case GrapeCity.SharpCells.ChartType.Pie:
					case GrapeCity.SharpCells.ChartType.Pie3D:
					case GrapeCity.SharpCells.ChartType.Pie3DExploded:
					case GrapeCity.SharpCells.ChartType.Doughnut:
					case GrapeCity.SharpCells.ChartType.DoughnutExploded:
					case GrapeCity.SharpCells.ChartType.PieExploded:
						// Every pie and doughnut type sets VaryByCategoriesFlag. Only the two
						// doughnut types also set the hole size to 50.
						VaryByCategoriesFlag = true;
						if (chartType == GrapeCity.SharpCells.ChartType.Doughnut || chartType == GrapeCity.SharpCells.ChartType.DoughnutExploded)
						{
							DoughnutHoleSizeValue = 50;
						}
						// The exploded variants set Explosion 50 on each series. The
						// ChartSeries.Explosion setter then copies 50 to each of its points whose
						// own explosion is still 0. If no collection exists, SeriesCollection()
						// creates an empty one and the loop does nothing.
						if (chartType == GrapeCity.SharpCells.ChartType.Pie3DExploded || chartType == GrapeCity.SharpCells.ChartType.DoughnutExploded || chartType == GrapeCity.SharpCells.ChartType.PieExploded)
						{
							foreach (ChartSeries series in SeriesCollection())
							{
								series.Explosion = 50;
							}
						}
						break;
					case GrapeCity.SharpCells.ChartType.BarStacked:
					case GrapeCity.SharpCells.ChartType.BarStacked100:
					case GrapeCity.SharpCells.ChartType.ColumnStacked:
					case GrapeCity.SharpCells.ChartType.ColumnStacked100:
						if (Axes(GrapeCity.SharpCells.AxisType.SeriesAxis) == null)
						{
							Axes().CreateAxis(GrapeCity.SharpCells.AxisType.SeriesAxis, GrapeCity.SharpCells.AxisGroup.Primary);
						}
						// Stacked bar and column types get an overlap of -100, after the same
						// series-axis guard as the first group.
						OverlapValue = -100;
						break;
					case GrapeCity.SharpCells.ChartType.XYScatterLinesNoMarkers:
						// Marker changes apply only to series that exist now. Series added after
						// this setter runs keep their own default MarkerStyle of Automatic.
						foreach (ChartSeries series in SeriesCollection())
						{
							series.MarkerStyle = GrapeCity.SharpCells.Common.MarkerStyle.None;
						}
						break;
					case GrapeCity.SharpCells.ChartType.Line:
					case GrapeCity.SharpCells.ChartType.LineStacked:
					case GrapeCity.SharpCells.ChartType.LineStacked100:
						foreach (ChartSeries series in SeriesCollection())
						{
							series.MarkerStyle = GrapeCity.SharpCells.Common.MarkerStyle.None;
						}
						break;
					case GrapeCity.SharpCells.ChartType.XYScatterSmoothNoMarkers:
						foreach (ChartSeries series in SeriesCollection())
						{
							series.MarkerStyle = GrapeCity.SharpCells.Common.MarkerStyle.None;
							// Both settings go on each current series: markers off and smoothing
							// on.
							series.Smooth = true;
						}
						break;
					case GrapeCity.SharpCells.ChartType.XYScatter:
						foreach (ChartSeries series in SeriesCollection())
						{
							// Setting the line style reads each series' Border getter, so this
							// creates an AxisBorder on any series whose border was still null.
							series.Border.LineStyle = GrapeCity.SharpCells.BorderLineStyle.None;
						}
						break;
					case GrapeCity.SharpCells.ChartType.Bubble:
						// Both bubble types set a scale of 100. The 3-D variant also sets
						// Has3DEffect on each current series.
						BubbleScaleValue = 100;
						break;
					case GrapeCity.SharpCells.ChartType.Bubble3DEffect:
						BubbleScaleValue = 100;
						foreach (ChartSeries series in SeriesCollection())
						{
							series.Has3DEffect = true;
						}
						break;
					case GrapeCity.SharpCells.ChartType.PyramidBarClustered:
					case GrapeCity.SharpCells.ChartType.PyramidBarStacked100:
					case GrapeCity.SharpCells.ChartType.PyramidBarStacked:
					case GrapeCity.SharpCells.ChartType.PyramidCol:
					case GrapeCity.SharpCells.ChartType.PyramidColClustered:
					case GrapeCity.SharpCells.ChartType.PyramidColStacked:
					case GrapeCity.SharpCells.ChartType.PyramidColStacked100:
						// Pyramid, cone and cylinder types all go through ApplyBarShape. The cone
						// types split by stacking: the two 100-percent stacked cones use ConeToMax
						// and the rest use ConeToPoint.
						ApplyBarShape(GrapeCity.SharpCells.BarShape.PyramidToPoint);
						break;
					case GrapeCity.SharpCells.ChartType.ConeBarClustered:
					case GrapeCity.SharpCells.ChartType.ConeBarStacked:
					case GrapeCity.SharpCells.ChartType.ConeCol:
					case GrapeCity.SharpCells.ChartType.ConeColClustered:
					case GrapeCity.SharpCells.ChartType.ConeColStacked:
						ApplyBarShape(GrapeCity.SharpCells.BarShape.ConeToPoint);
						break;
					case GrapeCity.SharpCells.ChartType.ConeBarStacked100:
					case GrapeCity.SharpCells.ChartType.ConeColStacked100:
						ApplyBarShape(GrapeCity.SharpCells.BarShape.ConeToMax);
						break;
					case GrapeCity.SharpCells.ChartType.CylinderBarClustered:
					case GrapeCity.SharpCells.ChartType.CylinderBarStacked:
					case GrapeCity.SharpCells.ChartType.CylinderBarStacked100:
					case GrapeCity.SharpCells.ChartType.CylinderCol:
					case GrapeCity.SharpCells.ChartType.CylinderColClustered:
					case GrapeCity.SharpCells.ChartType.CylinderColStacked:
					case GrapeCity.SharpCells.ChartType.CylinderColStacked100:
						ApplyBarShape(GrapeCity.SharpCells.BarShape.Cylinder);
						break;
				}
				// Runs after every branch, including types with no case. It checks the field
				// instead of calling SeriesCollection(), so it creates nothing and is skipped when
				// no collection was ever built.
				if (seriesCollection != null)
				{
					for (int i = 0; i < seriesCollection.Count; i++)
					{
						seriesCollection[i].ChartType = chartType;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same series-axis guard as the ChartType branches, then writes the shape to each
		/// current series. The ChartType setter's final loop afterwards copies the chart type onto
		/// those same series.
		/// </summary>
		private void ApplyBarShape(GrapeCity.SharpCells.BarShape shape)
		{
			if (Axes(GrapeCity.SharpCells.AxisType.SeriesAxis) == null)
			{
				Axes().CreateAxis(GrapeCity.SharpCells.AxisType.SeriesAxis, GrapeCity.SharpCells.AxisGroup.Primary);
			}
			foreach (ChartSeries series in SeriesCollection())
			{
				series.BarShape = shape;
			}
		}

		public long DepthPercent
		{
			get
			{
				return depthPercent;
			}
			set
			{
				depthPercent = value;
			}
		}

		public GrapeCity.SharpCells.Common.DisplayBlanksAs DisplayBlanksAs
		{
			get
			{
				return displayBlanksAs;
			}
			set
			{
				displayBlanksAs = value;
			}
		}

		public long Elevation
		{
			get
			{
				return elevation;
			}
			set
			{
				elevation = value;
			}
		}

		public FloorModel Floor
		{
			get
			{
				if (floor == null)
				{
					floor = new FloorModel(workbook);
				}
				return floor;
			}
		}

		public long GapDepth
		{
			get
			{
				return gapDepth;
			}
			set
			{
				gapDepth = value;
			}
		}

		public bool HasAxis
		{
			get
			{
				return hasAxis;
			}
			set
			{
				hasAxis = value;
			}
		}

		public bool HasLegend
		{
			get
			{
				return hasLegend;
			}
			set
			{
				hasLegend = value;
			}
		}

		public bool HasTitle
		{
			get
			{
				return hasTitle;
			}
			set
			{
				hasTitle = value;
			}
		}

		public long HeightPercent
		{
			get
			{
				return heightPercent;
			}
			set
			{
				heightPercent = value;
			}
		}

		/// <summary>
		/// Reading this property also sets HasLegend to true, so code that only inspects the
		/// legend's settings turns the legend on. The first read creates a LegendModel tied to this
		/// chart.
		/// </summary>
		public LegendModel Legend
		{
			get
			{
				if (legend == null)
				{
					legend = new LegendModel(workbook, this);
				}
				HasLegend = true;
				return legend;
			}
		}

		public long Perspective
		{
			get
			{
				return perspective;
			}
			set
			{
				perspective = value;
			}
		}

		public StyleImpl PlotArea
		{
			get
			{
				if (plotArea == null)
				{
					plotArea = new StyleImpl(workbook);
				}
				return plotArea;
			}
		}

		public bool RightAngleAxes
		{
			get
			{
				return rightAngleAxes;
			}
			set
			{
				rightAngleAxes = value;
			}
		}

		public float Rotation
		{
			get
			{
				return rotation;
			}
			set
			{
				rotation = value;
			}
		}

		public WallsFormat Walls
		{
			get
			{
				if (walls == null)
				{
					walls = new WallsFormat(workbook);
				}
				return walls;
			}
		}

		/// <summary>
		/// Every axis lookup goes through Axes(), so calling any overload on a fresh chart first
		/// creates the primary category and value axes. The indexer's result is returned as is.
		/// </summary>
		public ChartAxis Axes(GrapeCity.SharpCells.AxisType type, GrapeCity.SharpCells.AxisGroup axisGroup)
		{
			return Axes()[type, axisGroup];
		}

		public ChartAxis Axes(GrapeCity.SharpCells.AxisType type)
		{
			return Axes()[type];
		}

		public ChartAxis Axes(GrapeCity.SharpCells.AxisGroup axisGroup)
		{
			return Axes()[axisGroup];
		}

		/// <summary>
		/// Built on first call with a primary category axis and a primary value axis. Within this
		/// class, a series axis is added by the ChartType setter and by ApplyBarShape.
		/// </summary>
		public AxisCollection2 Axes()
		{
			if (axes == null)
			{
				axes = new AxisCollection2(workbook, this);
				axes.CreateAxis(GrapeCity.SharpCells.AxisType.Category, GrapeCity.SharpCells.AxisGroup.Primary);
				axes.CreateAxis(GrapeCity.SharpCells.AxisType.Value, GrapeCity.SharpCells.AxisGroup.Primary);
			}
			return axes;
		}

		/// <summary>
		/// Creates the collection on first call and returns the same instance after that. The
		/// ChartType branches use this method for their loops, which is why they can create the
		/// collection.
		/// </summary>
		public ChartSeriesCollectionImpl SeriesCollection()
		{
			if (seriesCollection == null)
			{
				seriesCollection = new ChartSeriesCollectionImpl(workbook, this);
			}
			return seriesCollection;
		}

		/// <summary>
		/// Uses the same lazy creation as SeriesCollection(). The index goes straight to the
		/// ArrayList-backed indexer, so an index outside 0 to Count-1 throws
		/// ArgumentOutOfRangeException, including on a freshly created empty collection.
		/// </summary>
		public ChartSeries SeriesCollection(int index)
		{
			if (seriesCollection == null)
			{
				seriesCollection = new ChartSeriesCollectionImpl(workbook, this);
			}
			return seriesCollection[index];
		}

		/// <summary>
		/// Compares the stored sheetCode with Worksheet3.ComputeNameHash of the given password. On
		/// a match it clears the code and both protection flags and returns true; otherwise nothing
		/// changes and it returns false.
		/// </summary>
		public bool Unprotect(string password)
		{
			if (sheetCode == Worksheet3.ComputeNameHash(password))
			{
				sheetCode = 0;
				protectDrawingObjects = false;
				protectContents = false;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Holds title settings with a lazily created border, font and interior. Name is fixed to
	/// ChartTitle and has no setter, and vertical alignment starts at Center.
	/// </summary>
	internal class ChartTitleModel
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;

		private string caption;

		private GrapeCity.SharpCells.HAlign horizontalAlignment;

		internal Font2 FontValue;

		private int orientation;

		private string name = "ChartTitle";

		private bool shadow;

		private string text;

		private Formula2 linkedFormat;

		private GrapeCity.SharpCells.VAlign verticalAlignment = GrapeCity.SharpCells.VAlign.Center;

		internal IInteriorFormat InteriorValue;
		public ChartTitleModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		/// <summary>
		/// The first read stores whatever workbook.FontTable.GetDefault() returns in FontValue.
		/// Later reads return that stored object, so edits made through Font act on that object.
		/// </summary>
		public IFontFormat Font
		{
			get
			{
				if (FontValue == null)
				{
					FontValue = workbook.FontTable.GetDefault();
				}
				return FontValue;
			}
		}

		public GrapeCity.SharpCells.HAlign HorizontalAlignment
		{
			get
			{
				return horizontalAlignment;
			}
			set
			{
				horizontalAlignment = value;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public int Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				orientation = value;
			}
		}

		public bool Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				shadow = value;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		internal Formula2 LinkedFormat
		{
			get
			{
				return linkedFormat;
			}
			set
			{
				linkedFormat = value;
			}
		}

		public GrapeCity.SharpCells.VAlign VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}
			set
			{
				verticalAlignment = value;
			}
		}

		public Workbook3 Workbook
		{
			get
			{
				return workbook;
			}
		}
	}

	/// <summary>
	/// Holds only a lazily created border and interior, and its Name is always DownBars. ChartSheet
	/// uses this type for DownBars, while UpBars uses the separate UpBarsFormat type.
	/// </summary>
	internal class UpDownBarsModel
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;

		internal IInteriorFormat InteriorValue;
		public UpDownBarsModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public string Name
		{
			get
			{
				return "DownBars";
			}
		}
	}

	/// <summary>
	/// This line part, like the gridlines and high-low line models below, carries just a lazily
	/// created border and a fixed name.
	/// </summary>
	internal class DropLinesModel
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;
		public DropLinesModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public string Name
		{
			get
			{
				return "DropLines";
			}
		}
	}

	internal class FloorModel
	{
		internal IBorders BorderValue;

		internal IInteriorFormat InteriorValue;

		private Workbook3 workbook;
		internal FloorModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public string Name
		{
			get
			{
				return "Floor";
			}
		}

		/// <summary>
		/// Resets by replacing both objects with fresh ones instead of clearing them. References a
		/// caller obtained earlier from Border or Interior are no longer the floor's.
		/// </summary>
		public void ClearFormats()
		{
			BorderValue = new AxisBorder(workbook);
			InteriorValue = new InteriorFormat(workbook);
		}
	}

	internal class GridlinesModel
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;
		internal GridlinesModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public string Name
		{
			get
			{
				return "Gridlines";
			}
		}
	}

	internal class HiLoLinesModel
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;
		public HiLoLinesModel(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public string Name
		{
			get
			{
				return "HiLoLines";
			}
		}
	}

	/// <summary>
	/// Stores colors as palette indexes. The Color setters convert through
	/// workbook.Pictures.GetColorIndex, and the getters read workbook.Pictures at the stored index,
	/// so a color reads back as the palette entry chosen for it. Both indexes start at 0 and the
	/// pattern starts at Automatic.
	/// </summary>
	internal class InteriorFormat : IInteriorFormat
	{
		private int colorIndex;

		private Workbook3 workbook;

		private bool invertIfNegative;

		private int patternColorIndex;

		private GrapeCity.SharpCells.Pattern pattern = GrapeCity.SharpCells.Pattern.Automatic;
		public InteriorFormat(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public System.Drawing.Color Color
		{
			get
			{
				return workbook.Pictures[ColorIndex];
			}
			set
			{
				colorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int ColorIndex
		{
			get
			{
				return colorIndex;
			}
			set
			{
				colorIndex = value;
			}
		}

		public GrapeCity.SharpCells.Pattern Pattern
		{
			get
			{
				return pattern;
			}
			set
			{
				pattern = value;
			}
		}

		public NullableBool InvertIfNegative
		{
			get
			{
				return (NullableBool)invertIfNegative;
			}
			set
			{
				invertIfNegative = (bool)value;
			}
		}

		public System.Drawing.Color PatternColor
		{
			get
			{
				return workbook.Pictures[patternColorIndex];
			}
			set
			{
				patternColorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int PatternColorIndex
		{
			get
			{
				return patternColorIndex;
			}
			set
			{
				patternColorIndex = value;
			}
		}
	}

	/// <summary>
	/// Holds the legend's position (Right by default), shadow and lazily created border, font and
	/// interior, plus a back-reference to its ChartSheet.
	/// </summary>
	internal class LegendModel
	{
		internal IBorders BorderValue;

		public ChartSheet Chart;

		private Workbook3 workbook;

		private GrapeCity.SharpCells.LegendPosition position = GrapeCity.SharpCells.LegendPosition.Right;

		internal Font2 FontValue;

		internal IInteriorFormat InteriorValue;

		internal bool shadow = false;
		public LegendModel(Workbook3 workbook, ChartSheet chart)
		{
			this.workbook = workbook;
			Chart = chart;
		}

		/// <summary>
		/// The thin-weight border settings are applied only when this getter creates the border.
		/// After Clear, BorderValue is no longer null, so they are not applied again.
		/// </summary>
		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
					BorderValue.Weight = GrapeCity.SharpCells.BorderWeight.Thin;
					BorderValue.LineStyle = GrapeCity.SharpCells.BorderLineStyle.Count;
				}
				return BorderValue;
			}
		}

		public IFontFormat Font
		{
			get
			{
				if (FontValue == null)
				{
					FontValue = workbook.FontTable.GetDefault();
				}
				return FontValue;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public string Name
		{
			get
			{
				return "Legend";
			}
		}

		public GrapeCity.SharpCells.LegendPosition Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public bool Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				shadow = value;
			}
		}

		/// <summary>
		/// Replaces the border and interior with new plain objects. Position, shadow and font are
		/// left as they are.
		/// </summary>
		public void Clear()
		{
			BorderValue = new AxisBorder(workbook);
			InteriorValue = new InteriorFormat(workbook);
		}
	}

	/// <summary>
	/// On first read, the plot-area border gets color index 16, thin weight and the line style
	/// shown, and the interior gets pattern color index 15. ClearFormats installs plain objects, so
	/// those starting values are not restored.
	/// </summary>
	internal class StyleImpl
	{
		internal IBorders BorderValue;

		private Workbook3 workbook;

		internal IInteriorFormat InteriorValue;
		public StyleImpl(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
					BorderValue.ColorIndex = 16;
					BorderValue.Weight = GrapeCity.SharpCells.BorderWeight.Thin;
					BorderValue.LineStyle = GrapeCity.SharpCells.BorderLineStyle.Count;
				}
				return BorderValue;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
					InteriorValue.PatternColorIndex = 15;
				}
				return InteriorValue;
			}
		}

		public string Name
		{
			get
			{
				return "Plot Area";
			}
		}

		public void ClearFormats()
		{
			BorderValue = new AxisBorder(workbook);
			InteriorValue = new InteriorFormat(workbook);
		}
	}

	/// <summary>
	/// Per-point formatting whose defaults match ChartSeries: marker size 5, marker style Automatic
	/// and explosion 0. It keeps a reference to the series it belongs to.
	/// </summary>
	internal class DataPointImpl
	{
		private long markerSize = 5L;

		private Workbook3 workbook;

		private long explosion;

		private GrapeCity.SharpCells.Common.MarkerStyle markerStyle = GrapeCity.SharpCells.Common.MarkerStyle.Automatic;

		private ChartSeries series;

		internal IBorders BorderValue;

		internal IInteriorFormat InteriorValue;

		internal bool HasExtraFlag;

		private bool invertIfNegative;

		private int markerBackgroundColorIndex;

		private int markerForegroundColorIndex;

		private bool shadow;
		public DataPointImpl(Workbook3 workbook, ChartSeries series)
		{
			this.workbook = workbook;
			this.series = series;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public long Explosion
		{
			get
			{
				return explosion;
			}
			set
			{
				explosion = value;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public bool InvertIfNegative
		{
			get
			{
				return invertIfNegative;
			}
			set
			{
				invertIfNegative = value;
			}
		}

		public System.Drawing.Color MarkerBackgroundColor
		{
			get
			{
				return workbook.Pictures[markerBackgroundColorIndex];
			}
			set
			{
				markerBackgroundColorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int MarkerBackgroundColorIndex
		{
			get
			{
				return markerBackgroundColorIndex;
			}
			set
			{
				markerBackgroundColorIndex = value;
			}
		}

		public System.Drawing.Color MarkerForegroundColor
		{
			get
			{
				return workbook.Pictures[markerForegroundColorIndex];
			}
			set
			{
				markerForegroundColorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int MarkerForegroundColorIndex
		{
			get
			{
				return markerForegroundColorIndex;
			}
			set
			{
				markerForegroundColorIndex = value;
			}
		}

		public long MarkerSize
		{
			get
			{
				return markerSize;
			}
			set
			{
				markerSize = value;
			}
		}

		public GrapeCity.SharpCells.Common.MarkerStyle MarkerStyle
		{
			get
			{
				return markerStyle;
			}
			set
			{
				markerStyle = value;
			}
		}

		public bool Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				shadow = value;
			}
		}

		/// <summary>
		/// Restores the field defaults from the top of the class and swaps in new border and
		/// interior objects. Shadow is not reset.
		/// </summary>
		public void ClearFormats()
		{
			BorderValue = new AxisBorder(workbook);
			InteriorValue = new InteriorFormat(workbook);
			explosion = 0;
			invertIfNegative = false;
			markerBackgroundColorIndex = 0;
			markerForegroundColorIndex = 0;
			markerSize = 5;
			markerStyle = GrapeCity.SharpCells.Common.MarkerStyle.Automatic;
		}

		public void Delete()
		{
			series.Delete();
		}
	}

	/// <summary>
	/// A fixed-size list of points. Both constructors create only default points, taking nothing
	/// from the values but their number.
	/// </summary>
	internal class DataPointCollectionImpl : System.Collections.IEnumerable
	{
		private System.Collections.ArrayList points = new System.Collections.ArrayList();

		private Workbook3 workbook;

		private ChartSeries series;
		/// <summary>
		/// values must be non-null. For example, a list of 4 numbers gives 4 default DataPointImpl
		/// objects, all pointing at the same series.
		/// </summary>
		internal DataPointCollectionImpl(System.Collections.ArrayList values, Workbook3 workbook, ChartSeries series)
		{
			this.series = series;
			for (int i = 0; i < values.Count; ++i)
			{
				points.Add(new DataPointImpl(workbook, series));
			}
			this.workbook = workbook;
		}

		internal DataPointCollectionImpl(int count, Workbook3 workbook, ChartSeries series)
		{
			this.series = series;
			for (int i = 0; i < count; ++i)
			{
				points.Add(new DataPointImpl(workbook, series));
			}
			this.workbook = workbook;
		}

		/// <summary>
		/// Count is the number of points made at construction. The class has no add or remove
		/// members, so the count changes only when the series builds a new collection.
		/// </summary>
		public long Count
		{
			get
			{
				return points.Count;
			}
		}

		/// <summary>
		/// The index goes to the ArrayList indexer, so values outside 0 to Count-1 throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DataPointImpl this[int index]
		{
			get
			{
				return points[index] as DataPointImpl;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.points.GetEnumerator();
		}
	}

	/// <summary>
	/// Represents one data series: value, x-value and bubble-size lists with optional Formula2
	/// links, marker and fill settings, a lazily built point collection, trendlines, and a
	/// ParentGroup back-reference used by Delete and Index. Enumerating a series yields its
	/// DataPointImpl objects.
	/// </summary>
	internal class ChartSeries : System.Collections.IEnumerable
	{
		private long explosion;

		/// <summary>
		/// Starts as BarClustered. The ChartSheet.ChartType setter overwrites it on every series in
		/// an already built collection.
		/// </summary>
		private GrapeCity.SharpCells.ChartType chartType = GrapeCity.SharpCells.ChartType.BarClustered;

		private Workbook3 workbook;

		private GrapeCity.SharpCells.AxisGroup axisGroup;

		private GrapeCity.SharpCells.BarShape barShape;

		internal IBorders BorderValue;

		internal IInteriorFormat InteriorValue;

		/// <summary>
		/// Starts true, and ClearFormats sets it to true again. No member of this class sets it to
		/// false.
		/// </summary>
		internal bool IsFormatCleared = true;

		private bool has3DEffect;

		private bool hasLeaderLines;

		private bool invertIfNegative;

		private int markerBackgroundColorIndex;

		private int markerForegroundColorIndex;

		private long markerSize = 5L;

		private GrapeCity.SharpCells.Common.MarkerStyle markerStyle = GrapeCity.SharpCells.Common.MarkerStyle.Automatic;

		private string name;

		private Formula2 linkedFormat;

		private bool shadow;

		private bool smooth;

		private long type;

		private System.Collections.ArrayList valuesNumbers;

		private Formula2 valuesLink;

		private System.Collections.ArrayList xValuesNumbers;

		private Formula2 xValuesLink;

		private System.Collections.IList bubbleSizeValues;

		private Formula2 bubbleSizeLink;

		private DataPointCollectionImpl points;

		private TrendlineCollection trendlines;

		internal ChartSeriesCollectionImpl ParentGroup;

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)this.Points).GetEnumerator();
		}
		/// <summary>
		/// Copies values with ArrayList.Clone, a shallow copy, so later adds or removes on the
		/// caller's list don't change ValuesNumbers. It builds one point per value and x values
		/// counting up from 0.0; for example, three values give x values 0, 1 and 2.
		/// </summary>
		public ChartSeries(System.Collections.ArrayList values, Workbook3 workbook, ChartSeriesCollectionImpl seriesCollection)
		{
			valuesNumbers = (System.Collections.ArrayList)values.Clone();
			points = new DataPointCollectionImpl(values, workbook, this);
			xValuesNumbers = new System.Collections.ArrayList();
			for (int i = 0; i < values.Count; i++)
			{
				xValuesNumbers.Add((double)i);
			}
			this.workbook = workbook;
			ParentGroup = seriesCollection;
		}

		/// <summary>
		/// A series made here starts with a single value of 1.0, null x values and no points.
		/// Points builds one default point from that single value on first read.
		/// </summary>
		public ChartSeries(Workbook3 workbook, ChartSeriesCollectionImpl seriesCollection)
		{
			ParentGroup = seriesCollection;
			this.workbook = workbook;
			if (valuesNumbers == null)
			{
				valuesNumbers = new System.Collections.ArrayList();
			}
			valuesNumbers.Add((double)1);
		}

		public GrapeCity.SharpCells.AxisGroup AxisGroup
		{
			get
			{
				return axisGroup;
			}
			set
			{
				axisGroup = value;
			}
		}

		public GrapeCity.SharpCells.BarShape BarShape
		{
			get
			{
				return barShape;
			}
			set
			{
				barShape = value;
			}
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public GrapeCity.SharpCells.ChartType ChartType
		{
			get
			{
				return chartType;
			}
			set
			{
				chartType = value;
			}
		}

		/// <summary>
		/// The series value goes down only to points still at 0, so a point's own explosion
		/// survives. Example: points at 0, 20, 0 become 50, 20, 50 after setting 50. Setting 30
		/// afterwards changes none of them, because all are now non-zero.
		/// </summary>
		public long Explosion
		{
			get
			{
				return explosion;
			}
			set
			{
				explosion = value;
				foreach (DataPointImpl point in Points)
				{
					if (point.Explosion == 0L)
					{
						point.Explosion = value;
					}
				}
			}
		}

		public bool Has3DEffect
		{
			get
			{
				return has3DEffect;
			}
			set
			{
				has3DEffect = value;
			}
		}

		public bool HasLeaderLines
		{
			get
			{
				return hasLeaderLines;
			}
			set
			{
				hasLeaderLines = value;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (InteriorValue == null)
				{
					InteriorValue = new InteriorFormat(workbook);
				}
				return InteriorValue;
			}
		}

		public bool InvertIfNegative
		{
			get
			{
				return invertIfNegative;
			}
			set
			{
				invertIfNegative = value;
			}
		}

		public System.Drawing.Color MarkerBackgroundColor
		{
			get
			{
				return workbook.Pictures[markerBackgroundColorIndex];
			}
			set
			{
				markerBackgroundColorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int MarkerBackgroundColorIndex
		{
			get
			{
				return markerBackgroundColorIndex;
			}
			set
			{
				markerBackgroundColorIndex = value;
			}
		}

		public System.Drawing.Color MarkerForegroundColor
		{
			get
			{
				return workbook.Pictures[markerForegroundColorIndex];
			}
			set
			{
				markerForegroundColorIndex = workbook.Pictures.GetColorIndex(value);
			}
		}

		public int MarkerForegroundColorIndex
		{
			get
			{
				return markerForegroundColorIndex;
			}
			set
			{
				markerForegroundColorIndex = value;
			}
		}

		public long MarkerSize
		{
			get
			{
				return markerSize;
			}
			set
			{
				markerSize = value;
			}
		}

		public GrapeCity.SharpCells.Common.MarkerStyle MarkerStyle
		{
			get
			{
				return markerStyle;
			}
			set
			{
				markerStyle = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		internal Formula2 LinkedFormat
		{
			get
			{
				return linkedFormat;
			}
			set
			{
				linkedFormat = value;
			}
		}

		public bool Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				shadow = value;
			}
		}

		public bool Smooth
		{
			get
			{
				return smooth;
			}
			set
			{
				smooth = value;
			}
		}

		public long Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Assigning stores the list as given, with null becoming an empty list. It then rebuilds
		/// Points with one default point per value, so per-point formatting set earlier is
		/// discarded. XValuesNumbers keeps its old length.
		/// </summary>
		public System.Collections.ArrayList ValuesNumbers
		{
			get
			{
				return valuesNumbers;
			}
			set
			{
				valuesNumbers = value ?? new System.Collections.ArrayList();
				points = new DataPointCollectionImpl(valuesNumbers, workbook, this);
			}
		}

		internal Formula2 ValuesLink
		{
			get
			{
				return valuesLink;
			}
			set
			{
				valuesLink = value;
			}
		}

		/// <summary>
		/// Plain assignment: null stays null, and Points is not rebuilt.
		/// </summary>
		public System.Collections.ArrayList XValuesNumbers
		{
			get
			{
				return xValuesNumbers;
			}
			set
			{
				xValuesNumbers = value;
			}
		}

		internal Formula2 XValuesLink
		{
			get
			{
				return xValuesLink;
			}
			set
			{
				xValuesLink = value;
			}
		}

		/// <summary>
		/// Stored as given, without a copy. Unlike ValuesNumbers, assigning it rebuilds nothing.
		/// </summary>
		public System.Collections.IList BubbleSizeValues
		{
			get
			{
				return bubbleSizeValues;
			}
			set
			{
				bubbleSizeValues = value;
			}
		}

		internal Formula2 BubbleSizeLink
		{
			get
			{
				return bubbleSizeLink;
			}
			set
			{
				bubbleSizeLink = value;
			}
		}

		/// <summary>
		/// Only replaces the trendline collection and marks the series as cleared. Border, interior
		/// and marker settings are left untouched.
		/// </summary>
		public void ClearFormats()
		{
			trendlines = new TrendlineCollection(workbook);
			IsFormatCleared = true;
		}

		/// <summary>
		/// Removes this series from ParentGroup's list and, if it has a name, from the name table.
		/// Both constructors set ParentGroup from their collection argument.
		/// </summary>
		public void Delete()
		{
			ParentGroup.RemoveSeries(this);
		}

		/// <summary>
		/// Points are normally built by the values constructor or by the ValuesNumbers setter. This
		/// lazy path serves the other constructor and sizes the collection from the current value
		/// count.
		/// </summary>
		public DataPointCollectionImpl Points
		{
			get
			{
				if (points == null)
				{
					points = new DataPointCollectionImpl(valuesNumbers.Count, workbook, this);
				}
				return points;
			}
		}

		public TrendlineCollection Trendlines
		{
			get
			{
				if (trendlines == null)
				{
					trendlines = new TrendlineCollection(workbook);
				}
				return trendlines;
			}
		}

		/// <summary>
		/// The position in the parent list comes from ArrayList.IndexOf, which gives -1 once the
		/// series has been removed.
		/// </summary>
		public int Index
		{
			get => this.ParentGroup.IndexOfSeries(this);
		}
	}

	/// <summary>
	/// Keeps series in insertion order in seriesList and, for series made by NewSeries, also by
	/// name in seriesByName. Add and AddSeries put series only in the list, so the string indexer
	/// returns null for them.
	/// </summary>
	internal class ChartSeriesCollectionImpl : System.Collections.IEnumerable
	{
		private System.Collections.Hashtable seriesByName = new System.Collections.Hashtable();

		private Workbook3 workbook;

		internal ChartSheet ParentChart;

		internal short ShortOne;

		internal short ShortTwo;

		private System.Collections.ArrayList seriesList = new System.Collections.ArrayList();
		internal ChartSeriesCollectionImpl(Workbook3 workbook, ChartSheet chart)
		{
			this.workbook = workbook;
			ParentChart = chart;
		}

		public long Count
		{
			get
			{
				return seriesList.Count;
			}
		}

		/// <summary>
		/// Only source is used; rowCol, seriesLabels, categoryLabels and replace are ignored.
		/// source must be an ArrayList, because anything else becomes null through the as cast and
		/// the ChartSeries constructor then dereferences it. The new series has no name.
		/// </summary>
		public void Add(object source, GrapeCity.SharpCells.RowCol rowCol, object seriesLabels, object categoryLabels, object replace)
		{
			ChartSeries s = new ChartSeries(source as System.Collections.ArrayList, workbook, this);
			seriesList.Add(s);
		}

		/// <summary>
		/// ArrayList.Remove does nothing if the series is not in the list. The name entry is looked
		/// up by the series' current Name.
		/// </summary>
		internal void RemoveSeries(ChartSeries series)
		{
			seriesList.Remove(series);
			if (series.Name != null)
			{
				seriesByName.Remove(series.Name);
			}
		}

		/// <summary>
		/// Appends the series without naming it, registering it by name or changing its
		/// ParentGroup.
		/// </summary>
		internal void AddSeries(ChartSeries series)
		{
			seriesList.Add(series);
		}

		public ChartSeries this[int n]
		{
			get
			{
				return seriesList[n] as ChartSeries;
			}
		}

		/// <summary>
		/// The Hashtable lookup returns null for an unknown name. A null name throws
		/// ArgumentNullException.
		/// </summary>
		public ChartSeries this[string name]
		{
			get
			{
				return seriesByName[name] as ChartSeries;
			}
		}

		/// <summary>
		/// Names the new series from the current list size plus one; with two series present, the
		/// new one is Series3. It then registers the series in both the list and the name table,
		/// and Hashtable.Add throws ArgumentException if that name is already a key.
		/// </summary>
		public ChartSeries NewSeries()
		{
			ChartSeries s = new ChartSeries(workbook, this);
			s.Name = string.Format(CultureInfo.CurrentCulture, "Series{0}", seriesList.Count + 1);
			seriesList.Add(s);
			seriesByName.Add(s.Name, s);
			return s;
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.seriesList.GetEnumerator();
		}
		internal int IndexOfSeries(ChartSeries series)
		{
			return seriesList.IndexOf(series);
		}
	}

	/// <summary>
	/// Holds the series-lines format of a ChartSheet: a lazily created border, the fixed name
	/// SeriesLines, and Delete, which detaches it by clearing the chart's SeriesLinesFormatValue.
	/// </summary>
	internal class DefinedNameImpl
	{
		private ChartSheet chart;

		private Workbook3 workbook;

		internal IBorders BorderValue;
		public DefinedNameImpl(Workbook3 workbook, ChartSheet chart)
		{
			this.workbook = workbook;
			this.chart = chart;
		}

		public IBorders Border
		{
			get
			{
				if (BorderValue == null)
				{
					BorderValue = new AxisBorder(workbook);
				}
				return BorderValue;
			}
		}

		public string Name
		{
			get
			{
				return "SeriesLines";
			}
		}

		/// <summary>
		/// After this the object no longer belongs to the chart, and the next
		/// ChartSheet.SeriesLines read builds a new one.
		/// </summary>
		public void Delete()
		{
			chart.SeriesLinesFormatValue = null;
		}
	}
}
