/*
 * Describes each chart type offered by the chart wizard as a read-only descriptor, and holds the
 * static catalogue of those descriptors. The static constructor builds five shared tables in a
 * fixed order: the empty descriptor, the map from wizard type to series chart type, the image list
 * with a name-to-index lookup, the descriptor array, and the map from wizard type to descriptor.
 * ApplySeriesDefaults pushes a descriptor's chart type and matching custom properties onto a
 * series. FindDescriptor goes the other way, from a series back to a descriptor. GetByGroup,
 * GetFiltered and ToggleFlatVariant pick descriptors for display and return copies, or the empty
 * descriptor when nothing matches.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Wizard;
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	/// <summary>
	/// All fields are readonly and are set only by the constructors, so a descriptor never changes
	/// after creation, and copies handed out by the static methods cannot alter the catalogue.
	/// </summary>
	internal struct WizardChartDesc
	{
        /// <summary>
        /// Hole size written for Doughnut and DoughnutFlat. FindDescriptor reads a Doughnut3D hole
        /// of 0.3 back as Doughnut, because it is non-zero and not above 0.5.
        /// </summary>
        const float CHOLESIZE_DOUGHNUT = 0.3f;
        /// <summary>
        /// Radius written together with the doughnut hole size. FindDescriptor never reads it, so
        /// it plays no part in telling Pie, Ring and Doughnut apart.
        /// </summary>
        const float CRADIUS_DOUGHNUT = 1;
        /// <summary>
        /// Ring hole size. At 0.9 it is above the 0.5 threshold in FindDescriptor, so a Ring series
        /// maps back to Ring.
        /// </summary>
        const float CHOLESIZE_RING = 0.9f;
		/// <summary>
		/// Key used in both mapChartType and wizardTypeToDescMap. Every descriptor in the catalogue
		/// has an entry in both tables.
		/// </summary>
		public readonly WizardChartType WizardType;
		/// <summary>
		/// Display text produced from the wizard type by FormatItemName; ToString returns it.
		/// </summary>
		public readonly string Name;
		public readonly ChartTypeGroup Group;
		/// <summary>
		/// Index into imageListChartTypes, taken from hashChart during static construction. It is
		/// -1 only for the empty descriptor.
		/// </summary>
		public readonly int ImageIndex;
		/// <summary>
		/// GetFiltered matches this exactly. In the catalogue only LineXY, BezierFlatXY, PlotXY and
		/// BubbleXY are non-standard.
		/// </summary>
		public readonly bool IsStandard;
		/// <summary>
		/// Ranges from 1 to 3 in the catalogue. The short constructor sets it to 1.
		/// </summary>
		public readonly int SeriesCount;
		/// <summary>
		/// GetByGroup and GetFiltered require an exact match on this flag, so each descriptor shows
		/// up in either the 3D lists or the flat lists, never both.
		/// </summary>
		public readonly bool Is3D;

		/// <summary>
		/// Sentinel built first in the static constructor. IsEmpty compares against it by value,
		/// and EmptyDescriptor hands out copies of it.
		/// </summary>
		private static WizardChartDesc empty;
		
		/// <summary>
		/// Looks the chart type up in mapChartType. Every catalogue entry has a mapping. A wizard
		/// type without one would unbox null and throw.
		/// </summary>
		public GrapeCity.ActiveReports.Chart.ChartType MappedChartType
		{
			get { return ((GrapeCity.ActiveReports.Chart.ChartType)mapChartType[WizardType]); }
		}

		/// <summary>
		/// True for every group except Doughnut. In the catalogue the Doughnut group also holds
		/// Pie, Ring, Pyramid and Funnel, so these count as doughnut too.
		/// </summary>
		public bool IsNotDoughnutGroup
		{
			get { return (! (Group == GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut)); }
		}
		
		/// <summary>
		/// Full constructor. The display name is derived here rather than passed in, so it always
		/// matches the wizard type.
		/// </summary>
		public WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType wizardType, GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup group, int imageIndex, bool isStandard, int seriesCount, bool is3D)
		{
			this.WizardType = wizardType;
			// Formats the enum member as an item name, using the enum type to resolve it.
			this.Name = UiHelpers.TypedItem.FormatItemName(wizardType, typeof(WizardChartType));
			this.Group = group;
			this.ImageIndex = imageIndex;
			this.IsStandard = isStandard;
			this.SeriesCount = seriesCount;
			this.Is3D = is3D;
		}
		
		/// <summary>
		/// Short form for the common case: standard, one series, flat. BarFlat and Scatter are
		/// built this way, as is the empty descriptor.
		/// </summary>
		public WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType wizardType, GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup group, int imageIndex)
			: this(wizardType, group, imageIndex, true, 1, false)
		{
		}
	
	
		/// <summary>
		/// MemberwiseClone boxes the struct and copies every field. Because all fields are readonly
		/// values or strings, the copy is equal in value to the original.
		/// </summary>
		public WizardChartDesc Clone()
		{
			return ((WizardChartDesc)this.MemberwiseClone());
		}
		
		/// <summary>
		/// Returns a fresh copy on each call, so callers can never replace the shared sentinel.
		/// </summary>
		public static WizardChartDesc EmptyDescriptor
		{
			get { return (empty.Clone()); }
		}
		
		/// <summary>
		/// Uses the struct's value equality, which compares every field. No catalogue entry has
		/// group All and image index -1, so no real descriptor is ever reported as empty.
		/// </summary>
		public bool IsEmpty()
		{
			return empty.Equals(this);
		}
		
		/// <summary>
		/// Returns only the formatted name, so two descriptors with the same wizard type print the
		/// same text.
		/// </summary>
		public override string ToString()
		{
			return (Name);
		}
		
		// Initializes 'series' properties to effectivelly show selected chart type.
		public void ApplySeriesDefaults(GrapeCity.ActiveReports.Chart.Series series)
		{
			// Wizard types with no mapping leave the series completely untouched, including its
			// Type.
			if (mapChartType.Contains(WizardType))
			{
				// The chart type is set before the custom properties. Several wizard types share
				// one chart type and differ only in the properties written below.
				series.Type = (GrapeCity.ActiveReports.Chart.ChartType)mapChartType[WizardType];
				// Each case writes only the properties that tell its wizard type apart from others
				// that share the same chart type, or that the chart needs to be visible.
				switch (WizardType)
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
						// Plain bar types force BarType back to Bar. This overwrites any Cylinder
						// or Pyramid left from an earlier choice, which FindDescriptor would
						// otherwise read back as a different wizard type.
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BarType.ToString()] =GrapeCity.ActiveReports.Chart.BarType.Bar;
						break;
					case WizardChartType.BarCylinder:
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BarType.ToString()] =GrapeCity.ActiveReports.Chart.BarType.Cylinder;
						break;
					case WizardChartType.BarPyramid:
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BarType.ToString()] =GrapeCity.ActiveReports.Chart.BarType.Pyramid;
						break;
					case WizardChartType.Doughnut:
					case WizardChartType.DoughnutFlat:
						// Doughnut hole and radius are written unconditionally, replacing any
						// value the user set. Only HoleSize is read back by FindDescriptor.
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HoleSize.ToString()]= CHOLESIZE_DOUGHNUT;
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.Radius.ToString()] = CRADIUS_DOUGHNUT;
						break;
					case WizardChartType.Pie:
						// A zero hole is what FindDescriptor uses to recognise Pie among
						// Doughnut3D series. It is written as a float so the float cast there
						// succeeds.
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HoleSize.ToString()]= 0f;
						break;
					case WizardChartType.Ring:
						series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HoleSize.ToString()]= CHOLESIZE_RING;
						break;
					case WizardChartType.HiLo:
						// Financial line defaults fill in only missing properties, so a line style
						// the user already chose is kept.
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HiLoLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HiLoLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						break;
					// These three types share the HiLoOpenClose chart type. Their defaults are
					// filled first, and the variant-specific clearing comes last so that it wins.
					case WizardChartType.HiLoOpenClose:
					case WizardChartType.HiLoOpen:
					case WizardChartType.HiLoClose:
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HiLoLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HiLoLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.OpenLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.OpenLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.CloseLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.CloseLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						// Tick length defaults to 5 only when no value is present yet.
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.TickLen.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.TickLen.ToString()] = 5f;
						// For HiLoOpen, CloseLine is cleared after it may just have been created
						// above. The net effect is no close tick, whatever was there before.
						if (WizardType == GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoOpen)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.CloseLine.ToString()] = null;
						// Mirror of the previous step: HiLoClose ends up with no open line.
						if (WizardType == GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoClose)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.OpenLine.ToString()] = null;
						break;
					// Candle defaults are likewise filled only where missing: a body width of 10,
					// green and red bodies for upswing and downswing, and black wick and border
					// lines.
					case WizardChartType.CandleStick:
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyWidth.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyWidth.ToString()] = 10f;
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyUpswingBackdrop.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyUpswingBackdrop.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.Green);
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyDownswingBackdrop.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BodyDownswingBackdrop.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.Red);
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.WickLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.WickLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						if (series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BorderLine.ToString()] == null)
							series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BorderLine.ToString()] = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black);
						break;
					// All other mapped types get only their chart type set.
					default:
						break;
				}
			}
		}
		
		
		// Supplies the view with the current series chart type.
		public static WizardChartDesc FindDescriptor(GrapeCity.ActiveReports.Chart.Series series)
		{
			// Any exception, such as a missing or non-float HoleSize, is swallowed, and the method
			// falls through to return the empty descriptor.
			try
			{
				// Fallback used for Bar3D series whose BarType is missing or is not a BarType
				// value.
				GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType wizardType = GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bar;
				switch (series.Type)
				{
					// Bar3D is shared by Bar, BarCylinder and BarPyramid, so the BarType property
					// decides. Pyramid gives BarPyramid, Cylinder gives BarCylinder, and anything
					// else gives Bar.
					case GrapeCity.ActiveReports.Chart.ChartType.Bar3D:
						object barType = series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.BarType.ToString()];
						if (barType != null && barType is GrapeCity.ActiveReports.Chart.BarType)
							wizardType = ((GrapeCity.ActiveReports.Chart.BarType) barType) == GrapeCity.ActiveReports.Chart.BarType.Pyramid ? GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarPyramid : (((GrapeCity.ActiveReports.Chart.BarType) barType) == GrapeCity.ActiveReports.Chart.BarType.Cylinder ? GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarCylinder : GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bar);
						// The unboxed value from the map is a copy, so the caller cannot affect
						// the stored descriptor.
						return ((WizardChartDesc) wizardTypeToDescMap[wizardType]);
					case GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D :
					case GrapeCity.ActiveReports.Chart.ChartType.Doughnut :
						// Doughnut3D is shared by Pie, Doughnut and Ring, so the hole size decides
						// between them. The flat Doughnut type maps only to DoughnutFlat and uses
						// the loop below.
						if(GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D == series.Type)
						{
							// Unboxing to float throws if the property is null or was stored as
							// another numeric type. The outer catch then turns that into the empty
							// descriptor.
							float chole = (float)series.Properties[GrapeCity.ActiveReports.Chart.CustomPropertyType.HoleSize.ToString()];
							// Worked examples: a hole of 0 gives Pie, 0.3 gives Doughnut, 0.9
							// gives Ring, and exactly 0.5 gives Doughnut, because the test is
							// strictly greater than 0.5.
							wizardType = chole == 0 ? GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Pie : (chole > 0.5 ? GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Ring: GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Doughnut);
							return ((WizardChartDesc) wizardTypeToDescMap[wizardType]);
						}
						// Scans the catalogue in array order and returns the first descriptor
						// whose mapped type matches. For a flat Doughnut series that is
						// DoughnutFlat.
						foreach (WizardChartDesc desc in chartDesc)
							if ((GrapeCity.ActiveReports.Chart.ChartType)mapChartType[desc.WizardType] == series.Type)
								return desc;
						break;
					default:
						// First match in array order wins. A HiLoOpenClose series therefore always
						// comes back as HiLoOpenClose, never as HiLoOpen or HiLoClose, because
						// HiLoOpenClose appears first in the catalogue.
						foreach (WizardChartDesc desc in chartDesc)
							if ((GrapeCity.ActiveReports.Chart.ChartType)mapChartType[desc.WizardType] == series.Type)
								return desc;
						break;
				}
			}
			catch{}
			// Reached when no catalogue entry maps to the series type, or when an exception
			// occurred above.
			return WizardChartDesc.EmptyDescriptor;
		}
		
		/// <summary>
		/// Returns the shared list itself. Each descriptor's ImageIndex is a position in it, so
		/// adding, removing or reordering items would break those indices.
		/// </summary>
		public static ArrayList ImageList
		{
			get { return (imageListChartTypes); }
		}
		
		/// <summary>
		/// ChartTypeGroup.All matches every group, but the 3D flag must still match. The result is
		/// a new list of ChartTypeListItem objects, in catalogue order, each pairing a copy of the
		/// descriptor with its image index.
		/// </summary>
		public static ArrayList GetByGroup(GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup group, bool is3D)
		{
			ArrayList list = new ArrayList();
			foreach (WizardChartDesc desc in chartDesc)
			{
				if (group == ChartTypeGroup.All || desc.Group == group)
				{
					if (desc.Is3D == is3D)
					{
						// The list item receives a copy, so later changes through the item cannot
						// reach the catalogue entry.
						WizardChartDesc copy = desc.Clone();
						list.Add(new ChartTypeListItem(copy, copy.ImageIndex));
					}
				}
			}
			return (list);
		}
		
		/// <summary>
		/// All three conditions are exact matches, and results keep catalogue order. For example,
		/// passing true, false, true returns Pie, Doughnut, Ring, Pyramid and Funnel: the standard
		/// 3D entries of the Doughnut group.
		/// </summary>
		public static ArrayList GetFiltered(bool isStandard, bool notDoughnut, bool is3D)
		{
			ArrayList list = new ArrayList();
			foreach (WizardChartDesc desc in chartDesc)
			{
				if (desc.IsStandard == isStandard)
				{
					if (desc.Is3D == is3D)
						if (notDoughnut == desc.IsNotDoughnutGroup)
							list.Add(desc.Clone());
				}
			}
			return (list);
		}
		
		/// <summary>
		/// Switches between a chart type and its flat counterpart by editing the enum member name.
		/// A name that ends with the resource-supplied suffix has it removed; any other name has it
		/// appended.
		/// </summary>
		public static WizardChartDesc ToggleFlatVariant(WizardChartDesc desc)
		{
			// An empty descriptor is returned as it is, without any lookup.
			if (!desc.IsEmpty())
			{
				// The enum member name is the basis for the suffix edit, so the result can be
				// parsed back with Enum.IsDefined and Enum.Parse.
				string name = desc.WizardType.ToString(CultureInfo.InvariantCulture);
				if (name.EndsWith(ResourceLoader.LookupData(11612)))
					name = name.Substring(0, name.Length - ResourceLoader.LookupData(11612).Length);
				else
					name = name + ResourceLoader.LookupData(11612);
				// The result is reset to empty before the lookup, so if the edited name is not a
				// defined member the caller gets the empty descriptor rather than the input.
				desc = WizardChartDesc.EmptyDescriptor;
				// The check is on the exact member name, so the edited name must match the enum
				// member's spelling and case.
				if (System.Enum.IsDefined(typeof(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType), name))
				{
					GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType parsed = (GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType)System.Enum.Parse(typeof(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType), name);
					// Returns the catalogue descriptor for the parsed type, which is a copy
					// because it is unboxed from the map.
					desc = ((WizardChartDesc)wizardTypeToDescMap[parsed]);
				}
			}
			return (desc);
		}
		
		/// <summary>
		/// Maps wizard type to series chart type. Several wizard types share a target (Bar3D,
		/// Doughnut3D and HiLoOpenClose each have three), which is why ApplySeriesDefaults and
		/// FindDescriptor also use custom properties.
		/// </summary>
		private static Hashtable mapChartType;
		/// <summary>
		/// Order matters here. The empty descriptor comes first; the type map and the image lookup
		/// must exist before the catalogue, which reads hashChart for its image indices; and
		/// wizardTypeToDescMap is filled last from the finished array.
		/// </summary>
		static WizardChartDesc()
		{
			// The sentinel uses the short constructor with group All and image index -1, a
			// combination no catalogue entry has.
			empty = new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bar, GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.All, -1);
			mapChartType = new Hashtable();
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bar] = GrapeCity.ActiveReports.Chart.ChartType.Bar3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarFlat] = GrapeCity.ActiveReports.Chart.ChartType.Bar2D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HorizontalBar2D] = GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HorizontalBar3D] = GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ClusteredBar] = GrapeCity.ActiveReports.Chart.ChartType.ClusteredBar;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar] = GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar100] = GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D100Pct;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBarFlat] = GrapeCity.ActiveReports.Chart.ChartType.StackedBar;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar100Flat] = GrapeCity.ActiveReports.Chart.ChartType.StackedBar100Pct;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarCylinder] = GrapeCity.ActiveReports.Chart.ChartType.Bar3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarPyramid] = GrapeCity.ActiveReports.Chart.ChartType.Bar3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Area] = GrapeCity.ActiveReports.Chart.ChartType.Area3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.AreaFlat] = GrapeCity.ActiveReports.Chart.ChartType.Area;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea] = GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea100] = GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D100Pct;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedAreaFlat] = GrapeCity.ActiveReports.Chart.ChartType.StackedArea;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea100Flat] = GrapeCity.ActiveReports.Chart.ChartType.StackedArea100Pct;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Line] = GrapeCity.ActiveReports.Chart.ChartType.Line3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.LineFlat] = GrapeCity.ActiveReports.Chart.ChartType.Line;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.LineXY] = GrapeCity.ActiveReports.Chart.ChartType.LineXY ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BezierFlat] = GrapeCity.ActiveReports.Chart.ChartType.Bezier;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bezier] = GrapeCity.ActiveReports.Chart.ChartType.Bezier3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BezierFlatXY] = GrapeCity.ActiveReports.Chart.ChartType.BezierXY ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bubble] = GrapeCity.ActiveReports.Chart.ChartType.Bubble ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BubbleXY] = GrapeCity.ActiveReports.Chart.ChartType.BubbleXY ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Scatter] = GrapeCity.ActiveReports.Chart.ChartType.Scatter ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PlotXY] = GrapeCity.ActiveReports.Chart.ChartType.PlotXY ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Doughnut] = GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.DoughnutFlat] = GrapeCity.ActiveReports.Chart.ChartType.Doughnut;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Pie] = GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Ring] = GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Pyramid] = GrapeCity.ActiveReports.Chart.ChartType.Pyramid3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PyramidFlat] = GrapeCity.ActiveReports.Chart.ChartType.Pyramid;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Funnel] = GrapeCity.ActiveReports.Chart.ChartType.Funnel3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.FunnelFlat] = GrapeCity.ActiveReports.Chart.ChartType.Funnel;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.CandleStick] = GrapeCity.ActiveReports.Chart.ChartType.Candle ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLo] = GrapeCity.ActiveReports.Chart.ChartType.HiLo ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoOpenClose] = GrapeCity.ActiveReports.Chart.ChartType.HiLoOpenClose ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoOpen] = GrapeCity.ActiveReports.Chart.ChartType.HiLoOpenClose ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoClose] = GrapeCity.ActiveReports.Chart.ChartType.HiLoOpenClose ;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Gantt] = GrapeCity.ActiveReports.Chart.ChartType.Gantt3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.GanttFlat] = GrapeCity.ActiveReports.Chart.ChartType.Gantt;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Renko] = GrapeCity.ActiveReports.Chart.ChartType.Renko3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.RenkoFlat] = GrapeCity.ActiveReports.Chart.ChartType.Renko;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Kagi] = GrapeCity.ActiveReports.Chart.ChartType.Kagi3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.KagiFlat] = GrapeCity.ActiveReports.Chart.ChartType.Kagi;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ThreeLineBreak] = GrapeCity.ActiveReports.Chart.ChartType.ThreeLineBreak3D;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ThreeLineBreakFlat] = GrapeCity.ActiveReports.Chart.ChartType.ThreeLineBreak;
			mapChartType[GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PointAndFigure] = GrapeCity.ActiveReports.Chart.ChartType.PointAndFigure;
			// Images
			Hashtable hashChart = new Hashtable();
			// The order of this array fixes the image indices. Reordering it changes ImageIndex
			// values but keeps them consistent, because indices are looked up by name rather than
			// hard-coded.
			string[] names = new string[]
			{
				ResourceLoader.LookupData(11758),
				ResourceLoader.LookupData(11716),
				ResourceLoader.LookupData(10814),
				ResourceLoader.LookupData(10774),
				ResourceLoader.LookupData(10866),
				ResourceLoader.LookupData(10834),
				ResourceLoader.LookupData(10827),
				ResourceLoader.LookupData(10915),
				ResourceLoader.LookupData(10886),
				ResourceLoader.LookupData(11003),
				ResourceLoader.LookupData(10949),
				ResourceLoader.LookupData(11040),
				ResourceLoader.LookupData(11009),
				ResourceLoader.LookupData(11105),
				ResourceLoader.LookupData(11078),
				ResourceLoader.LookupData(11174),
				ResourceLoader.LookupData(11162),
				ResourceLoader.LookupData(11255),
				ResourceLoader.LookupData(11246),
				ResourceLoader.LookupData(11221),
				ResourceLoader.LookupData(11229),
				ResourceLoader.LookupData(10288),
				ResourceLoader.LookupData(10280),
				ResourceLoader.LookupData(10243),
				ResourceLoader.LookupData(10348),
				ResourceLoader.LookupData(10328),
				ResourceLoader.LookupData(10404),
				ResourceLoader.LookupData(10391),
				ResourceLoader.LookupData(10376),
				ResourceLoader.LookupData(10494),
				ResourceLoader.LookupData(10466),
				ResourceLoader.LookupData(10453),
				ResourceLoader.LookupData(10460),
				ResourceLoader.LookupData(10436),
				ResourceLoader.LookupData(10442),
				ResourceLoader.LookupData(10550),
				ResourceLoader.LookupData(10546),
				ResourceLoader.LookupData(10534),
				ResourceLoader.LookupData(10515),
				ResourceLoader.LookupData(10613),
				ResourceLoader.LookupData(10606),
				ResourceLoader.LookupData(10561),
				ResourceLoader.LookupData(10682),
				ResourceLoader.LookupData(10646),
				ResourceLoader.LookupData(10631),
				ResourceLoader.LookupData(10736),
				ResourceLoader.LookupData(10734),
				ResourceLoader.LookupData(10692),
				ResourceLoader.LookupData(9783),
				ResourceLoader.LookupData(9772)
			};
			// Filled once here and exposed through ImageList.
			imageListChartTypes = new ArrayList();
			// ArrayList.Add returns the new item's index, and that index is stored under the name.
			// If a name appeared twice, the later index would replace the earlier one.
			foreach (string name in names)
				hashChart[name] = imageListChartTypes.Add(GrapeCity.ActiveReports.Chart.Win.Resources.ResourceManager.GetObject(String.Format(ResourceLoader.LookupData(9750), name)));
			// Array order decides which entry the first-match loops in FindDescriptor return, and
			// the order of lists built by GetByGroup and GetFiltered. Each int cast throws,
			// failing type initialisation, if an image name is absent from hashChart.
			chartDesc = new WizardChartDesc[]{
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bar				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(11716)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10814)]),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HorizontalBar2D	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10774)]),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HorizontalBar3D	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10866)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarCylinder		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10494)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BarPyramid			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10466)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10348)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar100		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10376)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBarFlat		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10404)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedBar100Flat	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10328)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ClusteredBar		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10391)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Gantt				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10561)],true,2,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.GanttFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Bar	,(int)hashChart[ResourceLoader.LookupData(10682)],true,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Line				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(11174)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.LineFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(11162)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.LineXY				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(11255)],false,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BezierFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(10834)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BezierFlatXY		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(10915)],false,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bezier				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Line	,(int)hashChart[ResourceLoader.LookupData(10827)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Area				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(11758)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.AreaFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(10453)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(11229)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea100		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(10288)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedAreaFlat	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(10243)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.StackedArea100Flat	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Area	,(int)hashChart[ResourceLoader.LookupData(10280)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Scatter			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.PointBubble	,(int)hashChart[ResourceLoader.LookupData(11221)]),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PlotXY				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.PointBubble	,(int)hashChart[ResourceLoader.LookupData(11246)],false,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Bubble				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.PointBubble	,(int)hashChart[ResourceLoader.LookupData(10886)],true,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.BubbleXY			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.PointBubble	,(int)hashChart[ResourceLoader.LookupData(11003)],false,3,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Pie				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10460)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Doughnut			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(11040)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.DoughnutFlat		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(11009)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Ring				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10436)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Pyramid			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10534)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PyramidFlat		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10515)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Funnel				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10613)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.FunnelFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Doughnut	,(int)hashChart[ResourceLoader.LookupData(10606)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLo				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(11105)],true,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoOpenClose		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(11078)],true,3,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoOpen			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10442)],true,3,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.HiLoClose			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10550)],true,3,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.CandleStick		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10949)],true,2,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Kagi				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10736)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.KagiFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10734)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.Renko				,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10646)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.RenkoFlat			,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10631)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ThreeLineBreak	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(10692)],true,1,true),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.ThreeLineBreakFlat	,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(9783)],true,1,false),
				new WizardChartDesc(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardChartType.PointAndFigure		,GrapeCity.ActiveReports.Chart.Win.Wizard.ChartTypeGroup.Financial	,(int)hashChart[ResourceLoader.LookupData(9772)],true,2,false),
			};
			// Defining hashtable...
			wizardTypeToDescMap = new Hashtable();
			// Built from the finished array, so each catalogue descriptor can be found by wizard
			// type. A duplicate wizard type would keep only its last entry.
			foreach (WizardChartDesc chart in chartDesc)
				wizardTypeToDescMap[chart.WizardType] = chart;
		}
		
		/// <summary>
		/// Used by FindDescriptor and ToggleFlatVariant for direct lookups. A type missing from it
		/// yields null, and unboxing that null throws.
		/// </summary>
		static Hashtable wizardTypeToDescMap;
		/// <summary>
		/// The catalogue that all the listing and search methods iterate over.
		/// </summary>
		static WizardChartDesc[] chartDesc;
		private const string FlatSuffix = "Flat";
		/// <summary>
		/// Images in the order of the names array, indexed by each descriptor's ImageIndex.
		/// </summary>
		private static ArrayList imageListChartTypes;
	}
}
