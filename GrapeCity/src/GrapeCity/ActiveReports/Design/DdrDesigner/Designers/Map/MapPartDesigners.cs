/*
 * Wraps report map parts in designer objects that expose their model properties as
 * PropertyDescriptors and build smart-panel wizards for them. Each constructor registers
 * descriptors with AddProperty, either against the model object or against the designer itself.
 * The designer is the target for nested designers such as Title, Labels, Action and Location.
 * Style entries are added through RegisterStyles. Each CreateWizard builds a WizardGroup and adds
 * one step per page, attaching each page to the designer, sub-designer, Style or Action it edits.
 * The dockable base class creates Location, Action and the hidden, z-order and tooltip descriptors
 * before the derived constructors run.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using TitlePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapColorScalePages.TitlePage;
	using LabelsPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapColorScalePages.LabelsPage;
	using AppearancePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.SubitemPages.AppearancePage;
	using FontPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.FontPage;
	using VisibilityPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.VisibilityPage;
	using NavigationPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.NavigationPage;
	/// <summary>
	/// Designer for a map data region that exposes only its data set name as a descriptor.
	/// </summary>
	internal class DataRegionDesigner : ItemDesignerBase, IItemDesigner<MapDataRegion>, IComponent, IDisposable, IComponentInternal
	{
		public DataRegionDesigner(MapDataRegion component)
		{
			Component = component;
			// The attached TypeConverterAttribute makes DataSetNameConverter the converter for
			// this descriptor.
			DataSetNameProperty = this.AddProperty(component, x => x.DataSetName, new TypeConverterAttribute(typeof(DataSetNameConverter)));
		}

		public PropertyDescriptor DataSetNameProperty { get; private set; }

		/// <summary>
		/// Browsable(false) keeps the raw model object out of the property grid, so only the
		/// registered descriptors appear there.
		/// </summary>
		[Browsable(false)]
		public MapDataRegion Component { get; private set; }
	}

	/// <summary>
	/// Designer for a map color scale, with nested designers for its labels and title.
	/// </summary>
	internal sealed class ColorScaleDesigner : DockableSubItemDesigner, IWizardProvider
	{
		public readonly PropertyDescriptor ColorBarBorderColorProperty;
		public readonly PropertyDescriptor RangeGapColorProperty;

		public ColorScaleDesigner(MapColorScale component)
			: base(component)
		{
			// Title and Labels are assigned before being registered as Elements properties on this
			// designer further down.
			Title = new TitleDesigner(component.MapColorScaleTitle);
			// Labels wraps the color scale itself rather than a child object, because the label
			// settings are properties of MapColorScale.
			Labels = new LabelsDesigner(component);
			// Default auto size comes from MapColorScale.Defaults, with the size unit passed as
			// its string form.
			Size.SetAutoSize(MapColorScale.Defaults.Width, MapColorScale.Defaults.HeightDefaultValue, MapColorScale.Defaults.SizeUnitDefaultValue.ToString());
			// NoDataText's descriptor is not kept, unlike the two color descriptors stored in
			// public fields below.
			this.AddProperty(component, m => m.NoDataText, Categories.Appearance);
			ColorBarBorderColorProperty = this.AddProperty(component, m => m.ColorBarBorderColor, Categories.Appearance);
			RangeGapColorProperty = this.AddProperty(component, m => m.RangeGapColor, Categories.Appearance);
			this.AddProperty(this, m => m.Title, Categories.Elements);
			this.AddProperty(this, m => m.Labels, Categories.Elements);
			// Style converters are configured before RegisterStyles turns the listed styles into
			// descriptors.
			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			// Font, Color and TextDecoration are registered alongside the border and background
			// styles, and the FontPage step edits this same Style.
			RegisterStyles(this, Style, new Styles[]
			{
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.BorderColor,
				Styles.BackgroundColor,
				Styles.BackgroundGradientType,
				Styles.BackgroundGradientEndColor,
				Styles.ShadowOffset,
				Styles.Font,
				Styles.Color,
				Styles.TextDecoration,
			});
			// Gives the Action designer the color scale's smart-panel title.
			Action.SmartPanelTitle = MapSmartPanel.MapColorScalePagesTitle;
		}

		public LabelsDesigner Labels { get; private set; }

		public TitleDesigner Title { get; private set; }

		/// <summary>
		/// Builds seven steps in this order: General, Labels, Title, Appearance, Font, Visibility
		/// and Navigation. Every step shares the color scale title, and each page is attached to
		/// the object it edits.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			string wizardTitle = MapSmartPanel.MapColorScalePagesTitle;
			WizardGroup wizardGroup = new WizardGroup(null, null, Site);
			DesignerActionPage page = new SmartPanel.MapColorScalePages.GeneralPage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			page = new LabelsPage(Site).Attach(Labels, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepLabels, MapSmartPanel.Labels_16);
			page = new TitlePage(Site).Attach(Title, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepTitle, MapSmartPanel.Title_16);
			page = new AppearancePage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			page = new FontPage(Site).Attach(Style, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			page = new VisibilityPage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			page = new NavigationPage(Site).Attach(Action, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			return wizardGroup;
		}

		/// <summary>
		/// Label settings of a color scale, held in public fields so LabelsPage can bind to them;
		/// Display maps to LabelBehavior and Interval to LabelInterval.
		/// </summary>
		internal sealed class LabelsDesigner : ItemDesignerBase, IWizardProvider
		{
			public readonly PropertyDescriptor DisplayProperty;
			public readonly PropertyDescriptor HideEndLabelsProperty;
			public readonly PropertyDescriptor FormatProperty;
			public readonly PropertyDescriptor PlacementProperty;
			public readonly PropertyDescriptor TickMarkLengthProperty;
			public readonly PropertyDescriptor IntervalProperty;

			public LabelsDesigner(MapColorScale component)
			{
				DisplayProperty = this.AddProperty(component, m => m.LabelBehavior);
				HideEndLabelsProperty = this.AddProperty(component, m => m.HideEndLabels);
				// LabelFormat is edited through FormatUITypeEditor instead of the default editor.
				FormatProperty = this.AddProperty(component, m => m.LabelFormat, new EditorAttribute(typeof(FormatUITypeEditor), typeof(UITypeEditor)));
				PlacementProperty = this.AddProperty(component, m => m.LabelPlacement);
				TickMarkLengthProperty = this.AddProperty(component, m => m.TickMarkLength);
				IntervalProperty = this.AddProperty(component, m => m.LabelInterval);
			}

			/// <summary>
			/// A single-step wizard that shows only the labels page, under the color scale title.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				WizardGroup wizardGroup = new WizardGroup(null, null, Site);
				DesignerActionPage page = new LabelsPage(Site).Attach(this, true);
				wizardGroup.AddStep(page, MapSmartPanel.MapColorScalePagesTitle, MapSmartPanel.StepLabels, MapSmartPanel.Labels_16);
				return wizardGroup;
			}
		}

		/// <summary>
		/// Designer for the color scale title, exposing its caption and a text-only subset of
		/// styles.
		/// </summary>
		internal sealed class TitleDesigner : ItemDesignerBase, IWizardProvider
		{
			public readonly PropertyDescriptor CaptionProperty;
			public readonly StyleDesigner Style;

			public TitleDesigner(MapColorScaleTitle component)
			{
				CaptionProperty = this.AddProperty(component, m => m.Caption);
				// If the title has no Style, a new one is assigned to the model first. The
				// StyleDesigner therefore always wraps a non-null Style that the model also holds,
				// and building this designer can change the model.
				Style = new StyleDesigner(component.Style ?? (component.Style = new Style()));
				// Text alignment uses TextAlignEnumExpressionInfoConverter so TextAlign is shown
				// with that converter.
				Style.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
				Style.SetRdl2008();
				RegisterStyles(this, Style, new Styles[] { Styles.Font, Styles.Color, Styles.TextDecoration, Styles.TextAlign });
			}

			/// <summary>
			/// A single-step wizard containing only the title page.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				WizardGroup wizardGroup = new WizardGroup(null, null, Site);
				DesignerActionPage page = new TitlePage(Site).Attach(this, true);
				wizardGroup.AddStep(page, MapSmartPanel.MapColorScalePagesTitle, MapSmartPanel.StepTitle, MapSmartPanel.Labels_16);
				return wizardGroup;
			}
		}
	}

	/// <summary>
	/// Designer for a map distance scale. Its steps match the color scale's minus the Labels and
	/// Title steps.
	/// </summary>
	internal sealed class DistanceScaleDesigner : DockableSubItemDesigner, IWizardProvider
	{
		public readonly PropertyDescriptor ScaleColorProperty;
		public readonly PropertyDescriptor ScaleBorderColorProperty;

		/// <summary>
		/// Passes its own SizeDesigner to the base instead of the null the one-argument base
		/// constructor uses.
		/// </summary>
		public DistanceScaleDesigner(MapDistanceScale component)
			: base(component, new SizeDesigner(component, false))
		{
			// The two scale colors are kept in public fields for the pages that edit them.
			ScaleColorProperty = this.AddProperty(component, m => m.ScaleColor, Categories.Appearance);
			ScaleBorderColorProperty = this.AddProperty(component, m => m.ScaleBorderColor, Categories.Appearance);
			Style.SetBordersNotExpandableTypeConverters();
			RegisterStyles(this, Style, new Styles[]
			{
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.BorderColor,
				Styles.BackgroundColor,
				Styles.BackgroundGradientType,
				Styles.BackgroundGradientEndColor,
				Styles.ShadowOffset,
				Styles.Font,
				Styles.TextDecoration,
				Styles.Color,
			});
			Action.SmartPanelTitle = MapSmartPanel.MapDistanceScalePagesTitle;
		}

		/// <summary>
		/// Builds five steps: General, Appearance, Font, Visibility and Navigation, all under the
		/// distance scale title.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			string wizardTitle = MapSmartPanel.MapDistanceScalePagesTitle;
			WizardGroup wizardGroup = new WizardGroup(null, null, Site);
			DesignerActionPage page = new SmartPanel.DistanceScalePages.GeneralPage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			page = new AppearancePage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			page = new FontPage(Site).Attach(Style, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			page = new VisibilityPage(Site).Attach(this, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			page = new NavigationPage(Site).Attach(Action, true);
			wizardGroup.AddStep(page, wizardTitle, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			return wizardGroup;
		}
	}

	/// <summary>
	/// Base for map parts that can be docked; it adds location, action, visibility, z-order and
	/// tooltip descriptors.
	/// </summary>
	internal abstract class DockableSubItemDesigner : SubItemDesigner
	{
		/// <summary>
		/// Chains to the two-argument constructor with a null SizeDesigner.
		/// </summary>
		protected DockableSubItemDesigner(MapDockableSubItem d)
			: this(d, null)
		{
		}

		protected DockableSubItemDesigner(MapDockableSubItem d, SizeDesigner size)
			: base(d, size)
		{
			Location = new MapLocationDesigner(d);
			// Action is bound to the item under the name "ActionInfo". The Navigation steps of
			// both derived wizards attach to it.
			Action = new ActionDesigner(d, "ActionInfo");
			HiddenProperty = this.AddProperty(d, d0 => d0.Hidden, Categories.Appearance);
			ZIndexProperty = this.AddProperty(d, d0 => d0.ZIndex, Categories.Layout);
			TooltipProperty = this.AddProperty(d, d0 => d0.ToolTip, Categories.Misc);
			// The plain TypeConverter attribute overrides the converter for Action on this
			// descriptor, and the base TypeConverter reports no sub-properties.
			ActionProperty = this.AddProperty(this, p => p.Action, Categories.Misc, new TypeConverterAttribute(typeof(TypeConverter)));
			LocationProperty = this.AddProperty(this, d0 => d0.Location, Categories.Layout);
		}

		/// <summary>
		/// Hides the base property with a typed view; the cast throws InvalidCastException if
		/// base.RomObject is not a MapDockableSubItem.
		/// </summary>
		internal new MapDockableSubItem RomObject => (MapDockableSubItem)base.RomObject;

		public MapLocationDesigner Location { get; private set; }

		public ActionDesigner Action { get; private set; }

		public PropertyDescriptor HiddenProperty { get; private set; }

		public PropertyDescriptor ZIndexProperty { get; private set; }

		public PropertyDescriptor TooltipProperty { get; private set; }

		public PropertyDescriptor ActionProperty { get; private set; }

		public PropertyDescriptor LocationProperty { get; private set; }
	}
}
