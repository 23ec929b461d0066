using System;
using System.Resources;
using System.Collections;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Wizard;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	/// <summary>
	/// Immutable value describing one wizard chart type. Instances are built once in the static
	/// constructor and copied out.
	/// </summary>
	internal struct ChartTypeDescriptor
	{
		#region constants

		/// <summary>
		/// Hole size for Doughnut. It must stay at or below 0.5 to match the thresholds in
		/// IdentifySeriesChartTypeDesc.
		/// </summary>
		private const float CHOLESIZE_DOUGHNUT = 0.3f;
		private const float CRADIUS_DOUGHNUT = 1.0f;
		/// <summary>
		/// Hole size for Ring. It must stay above 0.5 to match the thresholds in
		/// IdentifySeriesChartTypeDesc.
		/// </summary>
		private const float CHOLESIZE_RING = 0.9f;

		#endregion

		#region public fields

		public readonly WizardChartType Type;
		public readonly string Name;
		public readonly ChartTypeGroup Group;
		public readonly int ImageIndex;
		public readonly bool CatgAxis;
		public readonly int NumSeries;
		public readonly bool Is3D;

		#endregion

		/// <summary>
		/// Sentinel value with ImageIndex -1, compared field by field in IsEmpty. Because it uses
		/// the Bar type, it relies on the image index to differ from a real Bar descriptor.
		/// </summary>
		private static ChartTypeDescriptor empty = new ChartTypeDescriptor(WizardChartType.Bar, ChartTypeGroup.All, -1);

		/// <summary>
		/// Returns an empty <see cref="ChartTypeDescriptor"/> object.
		/// </summary>
		/// <value>返回: An empty <see cref="ChartTypeDescriptor"/> object.</value>
		public static ChartTypeDescriptor Empty
		{
			// Returns a copy so callers cannot change the shared sentinel. The struct's readonly
			// fields already prevent that, but the copy keeps the contract explicit.
			get { return empty.Clone(); }
		}

		private static Hashtable mapChartType = new Hashtable();// <chart type, ChartType>

		/// <summary>
		///Gets type of the ActiveReports chart.
		/// </summary>
		public ChartType ChartType
		{
			// Indexing a Hashtable with a missing key gives null, and unboxing null throws. So
			// this property only works for types registered in the static constructor.
			get { return (ChartType)mapChartType[Type]; }
		}

		/// <summary>
		/// Returns True if chart requires axis; False otherwise.
		/// </summary>
		/// <value>返回: True if chart requires axis; False otherwise.</value>
		/// <remarks>Doughnutish series are ones with series data spread in a donut way, without a need of an axis. The polar chart devices incorporate the stuff that is intrisic to polar charts like pies, donuts, pyramids, and alike. Since polar charts do not actually require any separate axes to be displayed, their IsAxisRequired is set to false.</remarks>
		public bool IsAxisRequired
		{
			// Every type in the Doughnut group, including pyramids and funnels, counts as
			// axis-less.
			get { return Group != ChartTypeGroup.Doughnut; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartTypeDescriptor"/> structure using the specified chart type and settings.
		/// </summary>
		/// <param name="type">The value of the chart type.</param>
		/// <param name="group">The value of the chart type group.</param>
		/// <param name="imageIndex">The value of the index of the image.</param>
		/// <param name="catgAxis">Boolean flag indicating whether the category axis is required.<see langword="true"/> if the category axis is required; otherwise, <see langword="false"/>.</param>
		/// <param name="numSeries">The value of the maximum number of the series required for this chart type.</param>
		/// <param name="is3D">The property shows whether chart is 3d .</param>
		public ChartTypeDescriptor(WizardChartType type, ChartTypeGroup group, int imageIndex, bool catgAxis, int numSeries, bool is3D)
		{
			Type = type;
			Name = GridSelection.ChartCollectionHelper.LocalizableListItem.GetLocalizedEnumName(type, typeof(WizardChartType));
			Group = group;
			ImageIndex = imageIndex;
			CatgAxis = catgAxis;
			NumSeries = numSeries;
			Is3D = is3D;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartTypeDescriptor"/> structure for a 2D chart type with a category axis and one series.
		/// </summary>
		/// <param name="type">The value of the chart type.</param>
		/// <param name="group">The value of the chart type group.</param>
		/// <param name="imageIndex">The value of the index of the image.</param>
		public ChartTypeDescriptor(WizardChartType type, ChartTypeGroup group, int imageIndex)
			: this(type, group, imageIndex, true, 1, false)
		{
		}

		/// <summary>
		/// Makes an editable copy of the current instance of the <see cref="ChartTypeDescriptor"/> structure.
		/// </summary>
		/// <returns>An editable copy of the current instance of the <see cref="ChartTypeDescriptor"/> structure.</returns>
		public ChartTypeDescriptor Clone()
		{
			return (ChartTypeDescriptor)MemberwiseClone();
		}

		#region public methods

		/// <summary>
		/// Returns <see langword="true"/> if current instance equals the empty descriptor.
		/// </summary>
		/// <returns><see langword="true"/> if current instance equals the empty descriptor; otherwise, <see langword="false"/>.</returns>
		public bool IsEmpty()
		{
			// ValueType.Equals compares every field, including the localized Name. A descriptor
			// counts as empty only when all fields match the sentinel.
			return empty.Equals(this);
		}

		/// <summary>
		/// Returns the string representing localized name of the current chart type.
		/// </summary>
		/// <returns>The value of localized name (<see cref="Name"/>) of the current  chart type.</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Fix up a <see cref="Series"/> by setting initial values of series properties depending on the current chart type.
		/// </summary>
		/// <param name="series">The instance of the <see cref="Series"/>.</param>
		public void ApplyToSeries(Series series)
		{
			// Types with no mapChartType entry leave series.Type unchanged rather than writing
			// null.
			if (mapChartType.Contains(Type)) series.Type = (ChartType)mapChartType[Type];
			switch (Type)
			{
				case WizardChartType.Bar:
				case WizardChartType.BarFlat:
				case WizardChartType.HorizontalBar3D:
				case WizardChartType.ClusteredBar:
				case WizardChartType.StackedBar:
				case WizardChartType.StackedBar100:
				case WizardChartType.StackedBarFlat:
				case WizardChartType.StackedBar100Flat:
				case WizardChartType.Gantt:
					series.Properties[CustomPropertyType.BarType.ToString()] = BarType.Bar;
					break;
				case WizardChartType.BarCylinder:
					series.Properties[CustomPropertyType.BarType.ToString()] = BarType.Cylinder;
					break;
				case WizardChartType.BarPyramid:
					series.Properties[CustomPropertyType.BarType.ToString()] = BarType.Pyramid;
					break;
				case WizardChartType.Doughnut:
				case WizardChartType.DoughnutFlat:
					series.Properties[CustomPropertyType.HoleSize.ToString()] = CHOLESIZE_DOUGHNUT;
					series.Properties[CustomPropertyType.Radius.ToString()] = CRADIUS_DOUGHNUT;
					break;
				case WizardChartType.Pie:
					series.Properties[CustomPropertyType.HoleSize.ToString()] = 0f;
					break;
				case WizardChartType.Ring:
					series.Properties[CustomPropertyType.HoleSize.ToString()] = CHOLESIZE_RING;
					break;
				case WizardChartType.HiLo:
					// Defaults are only written where the property is null, so values the user has
					// already set survive reapplying the type.
					if (series.Properties[CustomPropertyType.HiLoLine.ToString()] == null)
						series.Properties[CustomPropertyType.HiLoLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					break;
				case WizardChartType.HiLoOpenClose:
				case WizardChartType.HiLoOpen:
				case WizardChartType.HiLoClose:
					if (series.Properties[CustomPropertyType.HiLoLine.ToString()] == null)
						series.Properties[CustomPropertyType.HiLoLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					if (series.Properties[CustomPropertyType.OpenLine.ToString()] == null)
						series.Properties[CustomPropertyType.OpenLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					if (series.Properties[CustomPropertyType.CloseLine.ToString()] == null)
						series.Properties[CustomPropertyType.CloseLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					if (series.Properties[CustomPropertyType.TickLen.ToString()] == null)
						series.Properties[CustomPropertyType.TickLen.ToString()] = 5f;
					// HiLoOpen and HiLoClose share the HiLoOpenClose ChartType. Clearing the
					// unused line after the defaults are filled is what sets them apart, so this
					// must stay after the null checks above.
					if (Type == WizardChartType.HiLoOpen)
						series.Properties[CustomPropertyType.CloseLine.ToString()] = null;
					if (Type == WizardChartType.HiLoClose)
						series.Properties[CustomPropertyType.OpenLine.ToString()] = null;
					break;
				case WizardChartType.CandleStick:
					if (series.Properties[CustomPropertyType.BodyWidth.ToString()] == null)
						series.Properties[CustomPropertyType.BodyWidth.ToString()] = 10f;
					if (series.Properties[CustomPropertyType.BodyUpswingBackdrop.ToString()] == null)
						series.Properties[CustomPropertyType.BodyUpswingBackdrop.ToString()] = new Graphics.Backdrop(System.Drawing.Color.Green);
					if (series.Properties[CustomPropertyType.BodyDownswingBackdrop.ToString()] == null)
						series.Properties[CustomPropertyType.BodyDownswingBackdrop.ToString()] = new Graphics.Backdrop(System.Drawing.Color.Red);
					if (series.Properties[CustomPropertyType.WickLine.ToString()] == null)
						series.Properties[CustomPropertyType.WickLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					if (series.Properties[CustomPropertyType.BorderLine.ToString()] == null)
						series.Properties[CustomPropertyType.BorderLine.ToString()] = new Graphics.Line(System.Drawing.Color.Black);
					break;
				case WizardChartType.HorizontalBar2D:
				case WizardChartType.Pyramid:
				case WizardChartType.PyramidFlat:
				case WizardChartType.Funnel:
				case WizardChartType.FunnelFlat:
				default:
					break;
			}
		}

		/// <summary>
		/// Identifies a usual chart type by analyzing <paramref name="series"/> instance and returns the description of the type.
		/// </summary>
		/// <param name="series">The instance of the <see cref="Series"/> to identify.</param>
		/// <returns>The description of the chart type, if it's a usual one; otherwise, <see cref="Empty"/>.</returns>
		public static ChartTypeDescriptor IdentifySeriesChartTypeDesc(Series series)
		{
			try
			{
				// Bar, BarCylinder and BarPyramid all map to Bar3D, so only the BarType property
				// tells them apart. A missing or non-BarType value falls back to plain Bar.
				if (ChartType.Bar3D == series.Type)
				{
					WizardChartType barChartType = WizardChartType.Bar;
					object barType = series.Properties[CustomPropertyType.BarType.ToString()];
					if (barType is BarType)
					{
						switch ((BarType)barType)
						{
							case BarType.Pyramid:
								barChartType = WizardChartType.BarPyramid;
								break;
							case BarType.Cylinder:
								barChartType = WizardChartType.BarCylinder;
								break;
						}
					}
					return (ChartTypeDescriptor)wizardTypeToDescMap[barChartType];
				}
				if (ChartType.Doughnut3D == series.Type)
				{
					// Throws if HoleSize is missing or not a boxed float; the catch below turns
					// that into Empty. Mapping: exactly 0 gives Pie, above 0.5 gives Ring, and
					// anything else gives Doughnut. With the defaults here, 0f reads back as Pie,
					// 0.3 as Doughnut, and 0.9 as Ring.
					float holeSize = (float)series.Properties[CustomPropertyType.HoleSize.ToString()];
					WizardChartType wcType=WizardChartType.Doughnut;

					// The thresholds must agree with the hole sizes ApplyToSeries writes. Changing
					// CHOLESIZE_DOUGHNUT or CHOLESIZE_RING without moving them changes which
					// wizard type an existing series is recognised as.
					if (holeSize == 0) wcType = WizardChartType.Pie;
					else if (holeSize > 0.5) wcType = WizardChartType.Ring;

					return (ChartTypeDescriptor)wizardTypeToDescMap[wcType];
				}

				// Several wizard types share one ChartType, such as HiLo, HiLoOpen and HiLoClose.
				// The first matching entry in chartDesc order wins, so reordering the table
				// changes what gets identified.
				foreach (ChartTypeDescriptor gb in chartDesc)
					if ((ChartType)mapChartType[gb.Type] == series.Type) return gb;
			}
			catch { }
			return ChartTypeDescriptor.Empty;
		}

		/// <summary>
		/// Returns an instance of <see cref="ArrayList"/> containing the images of the chart types shown in the Chart Wizard.
		/// </summary>
		/// <value>返回: An instance of <see cref="ArrayList"/> containing the chart type images; <see cref="ImageIndex"/> is an index into this list.</value>
		public static ArrayList ImageList
		{
			get { return imageListChartTypes; }
		}

		/// <summary>
		/// Returns an instance of <see cref="ArrayList"/> containing <see cref="ChartTypeItem"/> elements available for the specified chart types group and for the 3D charts.
		/// </summary>
		/// <param name="group">The <see cref="ChartTypeGroup"/> value specifies the group of <see cref="Series"/> chart types displayed.</param>
		/// <param name="is3D">The value indicates whether to include 3D chart types.</param>
		/// <returns>An instance of <see cref="ArrayList"/> containing <see cref="ChartTypeItem"/> elements available for the specified chart types group <paramref name="group"/> whose <see cref="Is3D"/> equals <paramref name="is3D"/>.</returns>
		/// <remarks><see cref="ChartTypeGroup.All"/> value results all types in the chart group are included.</remarks>
		public static ArrayList GetTypes(ChartTypeGroup group, bool is3D)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			foreach (ChartTypeDescriptor cd in ChartTypeDescriptor.chartDesc)
			{
				// ChartTypeGroup.All matches every group. The 3D flag is always filtered, so one
				// call never mixes flat and 3D types.
				if (((cd.Group == group) || (group == ChartTypeGroup.All)) && cd.Is3D == is3D)
				{
					// Clones are handed out so the static table entries are never shared with
					// callers.
					ChartTypeDescriptor _cd = cd.Clone();
					list.Add(new ChartTypeItem(_cd, _cd.ImageIndex));
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the instance of <see cref="ArrayList"/> containing  <see cref="ChartTypeDescriptor"/> elements available depending on the value of the parameter.
		/// </summary>
		/// <param name="isAxisCatg">True if the axis X is category, false if the axis X is value.</param>
		/// <param name="isAxisVisible">True if the chart axes should be visible in the current chart; False otherwise.</param>
		/// <param name="is3D">True if the chart is three dimentional.</param>
		/// <returns>An instance of <see cref="ArrayList"/> containing  <see cref="ChartTypeDescriptor"/> elements which possess the property <see cref="ChartTypeDescriptor.CatgAxis"/> equals to the value of <paramref name="isAxisCatg"/> and property <see cref="ChartTypeDescriptor.IsAxisRequired"/> equals to the value of <paramref name="isAxisVisible"/>.</returns>
		public static ArrayList GetTypes(bool isAxisCatg, bool isAxisVisible, bool is3D)
		{
			ArrayList list = new ArrayList();
			foreach (ChartTypeDescriptor cd in ChartTypeDescriptor.chartDesc)
				if (cd.CatgAxis == isAxisCatg && cd.Is3D == is3D && isAxisVisible == cd.IsAxisRequired)
					list.Add(cd.Clone());
			return list;
		}

		/// <summary>
		/// Get the complementary chart type description for a "flat"/"non-flat" type.
		/// </summary>
		/// <param name="desc">The chart type.</param>
		/// <returns>Complementary chart type for a "flat"/"non-flat" type.</returns>
		/// <remarks>
		/// For example, if the specified type is "flat" 3D bar chart type (i.e. 2D bar),
		/// then the complementary chart type would be a 3D bar chart type. That is, the complementary
		/// chart type is either a 2D or a 3D type, opposite to the specified <paramref name="desc"/>.
		/// </remarks>
		public static ChartTypeDescriptor GetComplementaryType(ChartTypeDescriptor desc)
		{
			if (!desc.IsEmpty())
			{
				// Builds the complementary name by adding or removing the "Flat" suffix, for
				// example Bar to BarFlat and StackedBarFlat to StackedBar. If that name does not
				// exist in the enum, or has no table entry, the result is Empty.
				string typeName = desc.Type.ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (typeName.EndsWith(FlatSuffix))
				{
					typeName = typeName.Substring(0, typeName.Length - FlatSuffix.Length);
				}
				else
				{
					typeName += FlatSuffix;
				}
				// Reset first so every path that finds no counterpart returns Empty.
				desc = ChartTypeDescriptor.Empty;
				if (Enum.IsDefined(typeof(WizardChartType), typeName))
				{
					WizardChartType type = (WizardChartType)Enum.Parse(typeof(WizardChartType), typeName);
					// Unboxing a null from the map would throw if the enum name exists but has no
					// chartDesc entry. In that case the static table must contain every enum value
					// reachable through the suffix.
					desc = (ChartTypeDescriptor)wizardTypeToDescMap[type];
				}
			}
			return desc;
		} 

		#endregion

		private static Hashtable wizardTypeToDescMap;
		private const string FlatSuffix = "Flat";
		private static ChartTypeDescriptor[] chartDesc;

		/// <summary>
		/// The order is fixed. Images must be loaded before chartDesc reads their indexes, and
		/// wizardTypeToDescMap is built from chartDesc last.
		/// </summary>
		static ChartTypeDescriptor()
		{
			#region initialize static fields

			#region mapChartType
			mapChartType[WizardChartType.Bar] = ChartType.Bar3D;
			mapChartType[WizardChartType.BarFlat] = ChartType.Bar2D;
			mapChartType[WizardChartType.HorizontalBar2D] = ChartType.HorizontalBar;
			mapChartType[WizardChartType.HorizontalBar3D] = ChartType.HorizontalBar3D;
			mapChartType[WizardChartType.ClusteredBar] = ChartType.ClusteredBar;
			mapChartType[WizardChartType.StackedBar] = ChartType.StackedBar3D;
			mapChartType[WizardChartType.StackedBar100] = ChartType.StackedBar3D100Pct;
			mapChartType[WizardChartType.StackedBarFlat] = ChartType.StackedBar;
			mapChartType[WizardChartType.StackedBar100Flat] = ChartType.StackedBar100Pct;
			mapChartType[WizardChartType.BarCylinder] = ChartType.Bar3D;
			mapChartType[WizardChartType.BarPyramid] = ChartType.Bar3D;
			mapChartType[WizardChartType.Area] = ChartType.Area3D;
			mapChartType[WizardChartType.AreaFlat] = ChartType.Area;
			mapChartType[WizardChartType.StackedArea] = ChartType.StackedArea3D;
			mapChartType[WizardChartType.StackedArea100] = ChartType.StackedArea3D100Pct;
			mapChartType[WizardChartType.StackedAreaFlat] = ChartType.StackedArea;
			mapChartType[WizardChartType.StackedArea100Flat] = ChartType.StackedArea100Pct;
			mapChartType[WizardChartType.Line] = ChartType.Line3D;
			mapChartType[WizardChartType.LineFlat] = ChartType.Line;
			mapChartType[WizardChartType.LineXY] = ChartType.LineXY;
			mapChartType[WizardChartType.BezierFlat] = ChartType.Bezier;
			mapChartType[WizardChartType.Bezier] = ChartType.Bezier3D;
			mapChartType[WizardChartType.BezierFlatXY] = ChartType.BezierXY;
			mapChartType[WizardChartType.Bubble] = ChartType.Bubble;
			mapChartType[WizardChartType.BubbleXY] = ChartType.BubbleXY;
			mapChartType[WizardChartType.Scatter] = ChartType.Scatter;
			mapChartType[WizardChartType.PlotXY] = ChartType.PlotXY;
			mapChartType[WizardChartType.Doughnut] = ChartType.Doughnut3D;
			mapChartType[WizardChartType.DoughnutFlat] = ChartType.Doughnut;
			mapChartType[WizardChartType.Pie] = ChartType.Doughnut3D;
			mapChartType[WizardChartType.Ring] = ChartType.Doughnut3D;
			mapChartType[WizardChartType.Pyramid] = ChartType.Pyramid3D;
			mapChartType[WizardChartType.PyramidFlat] = ChartType.Pyramid;
			mapChartType[WizardChartType.Funnel] = ChartType.Funnel3D;
			mapChartType[WizardChartType.FunnelFlat] = ChartType.Funnel;
			mapChartType[WizardChartType.CandleStick] = ChartType.Candle;
			mapChartType[WizardChartType.HiLo] = ChartType.HiLo;
			mapChartType[WizardChartType.HiLoOpenClose] = ChartType.HiLoOpenClose;
			mapChartType[WizardChartType.HiLoOpen]=ChartType.HiLoOpenClose;
			mapChartType[WizardChartType.HiLoClose] = ChartType.HiLoOpenClose;
			mapChartType[WizardChartType.Gantt] = ChartType.Gantt3D;
			mapChartType[WizardChartType.GanttFlat] = ChartType.Gantt;
			mapChartType[WizardChartType.Renko] = ChartType.Renko3D;
			mapChartType[WizardChartType.RenkoFlat] = ChartType.Renko;
			mapChartType[WizardChartType.Kagi] = ChartType.Kagi3D;
			mapChartType[WizardChartType.KagiFlat] = ChartType.Kagi;
			mapChartType[WizardChartType.ThreeLineBreak] = ChartType.ThreeLineBreak3D;
			mapChartType[WizardChartType.ThreeLineBreakFlat] = ChartType.ThreeLineBreak;
			mapChartType[WizardChartType.PointAndFigure] = ChartType.PointAndFigure;
			#endregion

			#region imageList initialization
			Hashtable imageListChartTypes_indexOf = new Hashtable();//names of images - indexes in the image list
			string[] sz = {"Area", "Bar", "Bar2D", "HorizontalBar2D", "HorizontalBar3D", "Bezier", "Bezier3D", "BezierXY", "Bubble", "BubbleXY",
							"Candle", "Doughnut", "Doughnut2D", "HiLo", "HLOC", "Line", "Line2D", "LineXY", "PlotXY", "Scatter", 
							"StackedArea", "StackedArea100", "StackedArea100_2D", "StackedArea2D", "StackedBar", "StackedBar100_2D", "StackedBar2D", "Clustered", 
							"StackedBar100",  "BarCylinder", "BarPyramid", "Area2D", "Pie", "Ring", "HLO", "HLC", "PriceVolume",
							"Pyramid", "Pyramid2D", "Funnel", "Funnel2D", "Gantt", "Gantt2D", "Renko", "Renko2D", "Kagi", "Kagi2D", 
							"TLB", "TLB2D", "PAF"};
			imageListChartTypes = new ArrayList();

			foreach (string s in sz)
			{
				// ArrayList.Add returns the new element's position, so each name maps to its index
				// in imageListChartTypes. That index becomes the descriptor's ImageIndex.
				imageListChartTypes_indexOf[s] = imageListChartTypes.Add(Resources.ResourceManager.GetObject(string.Format("chartType_{0}", s)));
			}
			#endregion

			#region chartDesc
			// The 3-argument constructor means a flat type with a category axis and one series.
			// Any other combination must be spelled out in full. This table's order sets the order
			// of wizard listings and the first-match order in IdentifySeriesChartTypeDesc.
			chartDesc = new ChartTypeDescriptor[]
			{
				new ChartTypeDescriptor(WizardChartType.Bar, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["Bar"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.BarFlat, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["Bar2D"]),
				new ChartTypeDescriptor(WizardChartType.HorizontalBar2D, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["HorizontalBar2D"]),
				new ChartTypeDescriptor(WizardChartType.HorizontalBar3D, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["HorizontalBar3D"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.BarCylinder, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["BarCylinder"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.BarPyramid, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["BarPyramid"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.StackedBar, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["StackedBar"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.StackedBar100, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["StackedBar100"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.StackedBarFlat, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["StackedBar2D"]),
				new ChartTypeDescriptor(WizardChartType.StackedBar100Flat, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["StackedBar100_2D"]),
				new ChartTypeDescriptor(WizardChartType.ClusteredBar, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["Clustered"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.Gantt, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["Gantt"], true, 2, true),
				new ChartTypeDescriptor(WizardChartType.GanttFlat, ChartTypeGroup.Bar, (int)imageListChartTypes_indexOf["Gantt2D"], true, 2, false),

				new ChartTypeDescriptor(WizardChartType.Line, ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["Line"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.LineFlat, ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["Line2D"]),
				new ChartTypeDescriptor(WizardChartType.LineXY, ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["LineXY"], false, 2, false),
				new ChartTypeDescriptor(WizardChartType.BezierFlat, ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["Bezier"]),
				new ChartTypeDescriptor(WizardChartType.BezierFlatXY,ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["BezierXY"], false, 2, false),
				new ChartTypeDescriptor(WizardChartType.Bezier, ChartTypeGroup.Line, (int)imageListChartTypes_indexOf["Bezier3D"], true, 1, true),

				new ChartTypeDescriptor(WizardChartType.Area, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["Area"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.AreaFlat, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["Area2D"]),
				new ChartTypeDescriptor(WizardChartType.StackedArea, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["StackedArea"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.StackedArea100, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["StackedArea100"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.StackedAreaFlat, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["StackedArea2D"]),
				new ChartTypeDescriptor(WizardChartType.StackedArea100Flat, ChartTypeGroup.Area, (int)imageListChartTypes_indexOf["StackedArea100_2D"]),

				new ChartTypeDescriptor(WizardChartType.Scatter, ChartTypeGroup.PointBubble, (int)imageListChartTypes_indexOf["Scatter"]),
				new ChartTypeDescriptor(WizardChartType.PlotXY, ChartTypeGroup.PointBubble, (int)imageListChartTypes_indexOf["PlotXY"], false, 2, false),
				new ChartTypeDescriptor(WizardChartType.Bubble, ChartTypeGroup.PointBubble, (int)imageListChartTypes_indexOf["Bubble"], true, 2, false),
				new ChartTypeDescriptor(WizardChartType.BubbleXY, ChartTypeGroup.PointBubble, (int)imageListChartTypes_indexOf["BubbleXY"], false, 3, false),

				new ChartTypeDescriptor(WizardChartType.Pie, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Pie"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.Doughnut, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Doughnut"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.DoughnutFlat, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Doughnut2D"]),
				new ChartTypeDescriptor(WizardChartType.Ring, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Ring"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.Pyramid, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Pyramid"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.PyramidFlat, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Pyramid2D"]),
				new ChartTypeDescriptor(WizardChartType.Funnel, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Funnel"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.FunnelFlat, ChartTypeGroup.Doughnut, (int)imageListChartTypes_indexOf["Funnel2D"]),

				new ChartTypeDescriptor(WizardChartType.HiLo, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["HiLo"], true, 2, false),
				new ChartTypeDescriptor(WizardChartType.HiLoOpenClose, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["HLOC"], true, 3, false),
				new ChartTypeDescriptor(WizardChartType.HiLoOpen, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["HLO"],  true, 3, false),
				new ChartTypeDescriptor(WizardChartType.HiLoClose, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["HLC"], true, 3, false),
				new ChartTypeDescriptor(WizardChartType.CandleStick, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["Candle"], true, 2, false),
				new ChartTypeDescriptor(WizardChartType.Kagi, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["Kagi"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.KagiFlat, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["Kagi2D"],true, 1, false),
				new ChartTypeDescriptor(WizardChartType.Renko, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["Renko"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.RenkoFlat, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["Renko2D"], true, 1, false),
				new ChartTypeDescriptor(WizardChartType.ThreeLineBreak, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["TLB"], true, 1, true),
				new ChartTypeDescriptor(WizardChartType.ThreeLineBreakFlat, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["TLB2D"], true, 1, false),
				new ChartTypeDescriptor(WizardChartType.PointAndFigure, ChartTypeGroup.Financial, (int)imageListChartTypes_indexOf["PAF"], true, 2, false)
			};
			#endregion
			
			#region  wizardTypeToDescMap
			// If a wizard type appeared twice in chartDesc, the later entry would win here.
			wizardTypeToDescMap=new Hashtable();
			foreach(ChartTypeDescriptor cd in chartDesc)
				wizardTypeToDescMap[cd.Type]=cd;
			#endregion
			#endregion
		}

		private static ArrayList imageListChartTypes;//the image list for images in Chart Wizard
	}
}
