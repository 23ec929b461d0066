/*
 * Presents a Map report item in the designer's property grid. The constructor first gives the map
 * any missing color scale, distance scale, viewport and page break, then wraps each one in a
 * sub-designer. It builds the title, legend and layer collections, registers the map's own
 * properties and style entries under categories, and exposes the sub-designers as grid entries.
 * Setting a sub-designer property also writes its wrapped object back onto the map, so the
 * designer and the map stay in step. A default style sends each map element type to its own
 * Stylize overload and sets a gradient background on the map itself.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Core.Exceptions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = global::GrapeCity.ActiveReports.PageReportModel.Map;

	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
	{
		private sealed partial class DesignerImpl : ItemDesignerBase
		{
			/// <summary>
			/// Exposes only the break location, disabled flag and page-number reset of a PageBreak;
			/// it registers no category.
			/// </summary>
			private sealed class PageBreakDesigner : ItemDesignerBase
			{
				public PageBreakDesigner(PageBreak component)
				{
					AddProperty(component, (PageBreak x) => x.BreakLocation);
					AddProperty(component, (PageBreak x) => x.Disabled);
					AddProperty(component, (PageBreak x) => x.ResetPageNumber);
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ColorScaleDesigner ColorScale
			{
				get
				{
					return _colorScale;
				}
				// Private, so only this class can swap the sub-designer, and the map's color scale
				// is replaced in the same step.
				private set
				{
					_colorScale = value;
					_map.MapColorScale = (MapColorScale)(object)value.RomObject;
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public DistanceScaleDesigner DistanceScale
			{
				get
				{
					return _distanceScale;
				}
				private set
				{
					_distanceScale = value;
					_map.MapDistanceScale = (MapDistanceScale)(object)value.RomObject;
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ViewportDesigner Viewport
			{
				get
				{
					return _viewport;
				}
				private set
				{
					_viewport = value;
					_map.MapViewport = (MapViewport)(object)value.RomObject;
				}
			}

			public DesignerImpl(Map map, MapDesigner designer)
			{
				_map = map;
				base.Site = map.Site;
				// If the map has no color scale, a new one is stored on the map before it is
				// wrapped. The sub-designer therefore never holds null, and the map keeps the
				// created element even if it is never edited.
				_colorScale = new ColorScaleDesigner(map.MapColorScale ?? (map.MapColorScale = new MapColorScale()));
				_distanceScale = new DistanceScaleDesigner(map.MapDistanceScale ?? (map.MapDistanceScale = new MapDistanceScale()));
				_viewport = new ViewportDesigner(map.MapViewport ?? (map.MapViewport = new MapViewport()));
				// The page break is created and wrapped for every map, including dashboard
				// reports; only its grid entry is conditional below.
				PageBreak = new PageBreakDesigner(map.PageBreak ?? (map.PageBreak = new PageBreak()));
				Titles = MapTitleCollection.New(map);
				Legends = LegendCollection.New(map);
				Layers = LayerCollection.New(map, designer, base.Site);
				AntiAliasingProperty = AddProperty(map, (Map x) => x.AntiAliasing, Appearance);
				TextAntiAliasingQualityProperty = AddProperty(map, (Map x) => x.TextAntiAliasingQuality, Appearance);
				AddProperty(map, (Map x) => x.ShadowIntensity, Appearance);
				AddProperty(map, (Map x) => x.MaximumSpatialElementCount, Spatial);
				AddProperty(map, (Map x) => x.MaximumTotalPointCount, Spatial);
				AddProperty(map, (Map x) => x.TileLanguage, International, new TypeConverterAttribute(typeof(LanguageExpressionInfoConverter)));
				AddProperty(map, (Map x) => x.AccessibleDescription, Misc, new DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyAccessibleDescriptionDescription));
				// Registered on this designer rather than on the map, so the grid shows the
				// sub-designer's own properties as a nested entry.
				ColorScaleProperty = AddProperty(this, (DesignerImpl x) => x.ColorScale, Elements);
				DistanceScaleProperty = AddProperty(this, (DesignerImpl x) => x.DistanceScale, Elements);
				ViewportProperty = AddProperty(this, (DesignerImpl x) => x.Viewport, Elements);
				// Dashboard reports get no PageBreak entry, so page breaks can't be edited there.
				if (!DesignerHelper.IsDashboardReport(map))
				{
					AddProperty(this, (DesignerImpl x) => x.PageBreak, General);
				}
				TitlesProperty = AddProperty(this, (DesignerImpl x) => x.Titles, Elements);
				LegendsProperty = AddProperty(this, (DesignerImpl x) => x.Legends, Elements);
				LayersProperty = AddProperty(this, (DesignerImpl x) => x.Layers, Elements);
				base.Style = new StyleDesigner(map.Style, map);
				// Called before RegisterStyles, so the style mode is set before the style entries
				// are exposed.
				base.Style.SetRdl2008();
				// Only these eleven style entries appear for the map; other StyleDesigner styles
				// stay hidden.
				RegisterStyles(this, base.Style, new Styles[]
				{
					Styles.BorderStyle,
					Styles.BorderWidth,
					Styles.BorderColor,
					Styles.BackgroundColor,
					Styles.BackgroundGradientType,
					Styles.BackgroundGradientEndColor,
					Styles.Calendar,
					Styles.Language,
					Styles.NumeralLanguage,
					Styles.Direction,
					Styles.NumeralVariant
				});
			}
		}

		private static class StyleFactory
		{
			/// <summary>
			/// Each call returns a new DefaultStyle instance.
			/// </summary>
			public static IMapStyle Create()
			{
				return new DefaultStyle();
			}
		}

		private partial class DefaultStyle
		{
			/// <summary>
			/// Each Apply runs its overload only when the component is of that type. A component of
			/// none of these types is returned unchanged, so callers can always chain on the
			/// result.
			/// </summary>
			public TElement Stylize<TElement>(TElement component)
			{
				Apply<Map>(component, delegate(Map x)
				{
					Stylize(x);
				});
				Apply<MapTitle>(component, delegate(MapTitle x)
				{
					Stylize(x);
				});
				Apply<MapLegend>(component, delegate(MapLegend x)
				{
					Stylize(x);
				});
				Apply<MapViewport>(component, delegate(MapViewport x)
				{
					Stylize(x);
				});
				Apply<MapColorScale>(component, delegate(MapColorScale x)
				{
					Stylize(x);
				});
				Apply<MapDistanceScale>(component, delegate(MapDistanceScale x)
				{
					Stylize(x);
				});
				return component;
			}

			/// <summary>
			/// Uses an `as` cast, so a null target or a target of another type is skipped without
			/// an exception.
			/// </summary>
			private static void Apply<TValue>(object target, Action<TValue> action) where TValue : class
			{
				TValue val = target as TValue;
				if (val != null)
				{
					action(val);
				}
			}

			private static void Stylize(Map map)
			{
				// Each entry pairs a style property path with a string value. Together they give
				// the map a top-to-bottom gradient from the background color to the end color.
				StylizeComponent(map, new Settings<Map>
				{
					{
						(Map x) => x.Style.BackgroundColor,
						"#9FB7C1"
					},
					{
						(Map x) => x.Style.BackgroundGradientType,
						"TopBottom"
					},
					{
						(Map x) => x.Style.BackgroundGradientEndColor,
						"#61818C"
					}
				});
			}
		}
	}
}
