/*
 * Exposes a map title to the report designer. The constructor registers the title's name, shadow
 * offset, text and angle as grid properties, plus its text style attributes, and keeps most
 * returned descriptors in public properties. CreateWizard builds a smart-panel page for each setup
 * step and adds them to one wizard group.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using GeneralPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapTitlePages.GeneralPage;
	using AppearancePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapTitlePages.AppearancePage;
	using FontPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapTitlePages.FontPage;
	using VisibilityPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.VisibilityPage;
	using NavigationPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.NavigationPage;
	/// <summary>
	/// The Editor attribute makes SmartPanelComponentEditor the component editor used for this
	/// designer's item.
	/// </summary>
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	internal sealed class MapTitleDesigner : DockableSubItemDesigner, IItemDesigner<MapTitle>, IWizardProvider
	{
		public PropertyDescriptor TextShadowOffsetProperty { get; private set; }

		public PropertyDescriptor TextProperty { get; private set; }

		public PropertyDescriptor AngleProperty { get; private set; }

		public PropertyDescriptor TextAlignProperty { get; private set; }

		/// <summary>
		/// Hides the base Component so callers get the typed MapTitle.
		/// </summary>
		public new MapTitle Component { get; set; }

		public MapTitleDesigner(MapTitle item)
			: base(item)
		{
			// The typed title goes into the hiding Component property, apart from whatever
			// base(item) stores.
			Component = item;
			// Name is registered without a category, and its descriptor is not kept.
			AddProperty(item, (MapTitle t) => t.Name);
			// Shadow offset, text and angle go under Appearance, and their descriptors are stored
			// for later lookup.
			TextShadowOffsetProperty = AddProperty(item, (MapTitle t) => t.TextShadowOffset, Categories.Appearance);
			TextProperty = AddProperty(item, (MapTitle t) => t.Text, Categories.Appearance);
			AngleProperty = AddProperty(item, (MapTitle t) => t.Angle, Categories.Appearance);
			// Registers only the text-related style attributes that a title shows in the property
			// grid.
			RegisterStyles(this, base.Style, Styles.VerticalAlign, Styles.TextJustify, Styles.Font, Styles.Color, Styles.TextDecoration, Styles.TextAlign);
		}

		/// <summary>
		/// Builds the title setup wizard with General, Appearance, Font, Visibility and Navigation
		/// steps, in that order. Navigation is attached to the action rather than to this designer.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			// Every step shares this caption and differs only in its page, step label and 16-pixel
			// icon.
			string mapTitlePanelCaption = MapSmartPanel.MapTitlePanelCaption;
			DesignerActionPage general = new GeneralPage(base.Site).Attach(this, true);
			DesignerActionPage appearance = new AppearancePage(base.Site).Attach(this, true);
			DesignerActionPage font = new FontPage(base.Site).Attach(this, true);
			DesignerActionPage visibility = new VisibilityPage(base.Site).Attach(this, true);
			DesignerActionPage navigation = new NavigationPage(base.Site).Attach(base.Action, true);
			WizardGroup result = new WizardGroup(null, null, base.Site);
			result.AddStep(general, mapTitlePanelCaption, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			result.AddStep(appearance, mapTitlePanelCaption, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			result.AddStep(font, mapTitlePanelCaption, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			result.AddStep(visibility, mapTitlePanelCaption, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			result.AddStep(navigation, mapTitlePanelCaption, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			// Steps run in the order AddStep was called, so reordering these calls reorders the
			// wizard.
			return result;
		}
	}
}
