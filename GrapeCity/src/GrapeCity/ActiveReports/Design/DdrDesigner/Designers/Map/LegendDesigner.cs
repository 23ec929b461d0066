/*
 * Exposes a map legend to the report designer as editable properties and a guided settings panel,
 * and supplies the collection that adds and names new legends on a map. LegendDesigner registers
 * the legend's own properties, then builds a nested TitleDesigner and registers it too. That
 * nested designer makes sure the legend has a title and a title style before anything edits them.
 * CreateWizard then attaches each page to whichever designer or style owns the values that page
 * edits. LegendCollection is built from the map's existing legends and gives each new legend a
 * name no other legend on the map already uses.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using SmartPanelCommonPages = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages;
using SmartPanelLayerPages = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	internal sealed class LegendDesigner : DockableSubItemDesigner, IItemDesigner<MapLegend>, IWizardProvider
	{
		/// <summary>
		/// Descriptors returned by AddProperty, kept so callers can reach individual legend
		/// properties; the Name property is registered without keeping its descriptor.
		/// </summary>
		public readonly PropertyDescriptor LayoutProperty;
		public readonly PropertyDescriptor InterlacedRowsProperty;
		public readonly PropertyDescriptor InterlacedRowsColorProperty;
		public readonly PropertyDescriptor AutoFitTextDisabledProperty;
		public readonly PropertyDescriptor MinFontSizeProperty;
		public readonly PropertyDescriptor EquallySpacedItemsProperty;
		public readonly PropertyDescriptor TextWrapThresholdProperty;

		public LegendDesigner(MapLegend legend) : base(legend)
		{
			// The title designer below reads and writes legend.MapLegendTitle, so a null legend
			// would fail there anyway; it is rejected here with a clearer exception.
			if (legend == null)
				throw new ArgumentNullException(nameof(legend));

			Component = legend;

			AddProperty(legend, l => l.Name, Categories.General);
			AutoFitTextDisabledProperty = AddProperty(legend, l => l.AutoFitTextDisabled, Categories.Appearance);
			MinFontSizeProperty = AddProperty(legend, l => l.MinFontSize, Categories.Appearance, new TypeConverterAttribute(typeof(FontSizeExpressionInfoConverter)));
			InterlacedRowsProperty = AddProperty(legend, l => l.InterlacedRows, Categories.Appearance);
			InterlacedRowsColorProperty = AddProperty(legend, l => l.InterlacedRowsColor, Categories.Appearance);
			EquallySpacedItemsProperty = AddProperty(legend, l => l.EquallySpacedItems, Categories.Appearance);
			TextWrapThresholdProperty = AddProperty(legend, l => l.TextWrapThreshold, Categories.Appearance);
			LayoutProperty = AddProperty(legend, l => l.Layout, Categories.Layout);

			// Built after the legend's own properties and then registered as a single General
			// property, so the title's settings appear as one nested entry.
			Title = new TitleDesigner(legend);
			AddProperty(this, d => d.Title, Categories.General);
			Style.SetRdl2008();

			RegisterStyles(this, Style, Styles.Font, Styles.Color, Styles.TextDecoration);
		}

		[Browsable(false)]
		public MapLegend Component { get; private set; }

		public TitleDesigner Title { get; private set; }

		/// <summary>
		/// Adds six pages, all under the legend category, in the order the AddStep calls run. The
		/// title page binds to the Title designer, the font page to Style and the navigation page
		/// to Action, so each page edits the object that owns its values.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			string generalCategory = MapSmartPanel.LegendPagesTitle;
			var wizard = new WizardGroup(null, null, Site);
			var generalStep = new SmartPanel.LegendPages.GeneralPage(Site).Attach(this, true);
			wizard.AddStep(generalStep, generalCategory, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			var titleStep = new SmartPanel.LegendPages.TitlePage(Site).Attach(Title, true);
			wizard.AddStep(titleStep, generalCategory, MapSmartPanel.StepTitle, MapSmartPanel.Title_16);
			var appearanceStep = new SmartPanel.SubitemPages.AppearancePage(Site).Attach(this, true);
			wizard.AddStep(appearanceStep, generalCategory, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			var fontStep = new SmartPanel.CommonPages.FontPage(Site).Attach(Style, true);
			wizard.AddStep(fontStep, generalCategory, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			var visibilityStep = new SmartPanelCommonPages.VisibilityPage(Site).Attach(this, true);
			wizard.AddStep(visibilityStep, generalCategory, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			var navigationStep = new SmartPanelCommonPages.NavigationPage(Site).Attach(Action, true);
			wizard.AddStep(navigationStep, generalCategory, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);

			return wizard;
		}

		internal sealed class TitleDesigner : ItemDesignerBase, IWizardProvider
		{
			public readonly PropertyDescriptor CaptionProperty;
			public readonly PropertyDescriptor TitleSeparatorProperty;
			public readonly PropertyDescriptor TitleSeparatorColorProperty;

			/// <summary>
			/// Building this designer changes the model: a legend with no title gets a new
			/// MapLegendTitle stored on it, so the properties below always point at a title that
			/// belongs to the legend.
			/// </summary>
			public TitleDesigner(MapLegend legend)
			{
				var component = legend.MapLegendTitle ?? new MapLegendTitle();
				legend.MapLegendTitle = component;
				CaptionProperty = AddProperty(component, t => t.Caption);
				TitleSeparatorProperty = AddProperty(component, t => t.TitleSeparator);
				TitleSeparatorColorProperty = AddProperty(component, t => t.TitleSeparatorColor);
				// A missing title style is created and assigned the same way, so StyleDesigner
				// wraps the style the title actually uses.
				var style = component.Style ?? (component.Style = new Style());
				Style = new StyleDesigner(style);
				Style.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
				Style.SetRdl2008();
				RegisterStyles(this, Style, Styles.Font, Styles.Color, Styles.TextDecoration, Styles.BackgroundColor, Styles.TextAlign);
			}

			public StyleDesigner Style { get; private set; }

			/// <summary>
			/// Offers only the title page, for editing the title on its own apart from the full
			/// legend panel.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				var wizard = new WizardGroup(null, null, Site);
				var titleStep = new SmartPanel.LegendPages.TitlePage(Site).Attach(this, true);
				wizard.AddStep(titleStep, MapSmartPanel.LegendPagesTitle, MapSmartPanel.StepTitle, MapSmartPanel.Title_16);

				return wizard;
			}
		}
	}

	internal sealed class LegendCollection : DesignCollection<MapLegend, LegendDesigner>
	{
		private LegendCollection(Map map)
		{
			Map = map;
		}

		/// <summary>
		/// The private constructor leaves the map set, and Initialize is then given that same map's
		/// MapLegends, so the collection and CreateItem's name check both work on one list.
		/// </summary>
		public static LegendCollection New(Map map)
		{
			var result = new LegendCollection(map);
			result.Initialize(map.MapLegends);

			return result;
		}

		Map Map { get; set; }

		/// <summary>
		/// Looks for the lowest free number starting at 1, ignoring the type argument. Example:
		/// with Legend1 and Legend3 present, index 1 is taken, 2 is free, so the result is Legend2.
		/// </summary>
		protected override MapLegend CreateItem(Type type)
		{
			var index = 1;
			while (Map.MapLegends.Any(l => l.Name == "Legend" + index.ToString()))
				index++;

			return new MapLegend {Name = "Legend" + index.ToString()};
		}

		public override LegendDesigner CreateDesigner(MapLegend item)
		{
			return new LegendDesigner(item);
		}
	}
}
