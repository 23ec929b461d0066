/*
 * Builds the step-by-step smart-panel wizard for editing the center points of a polygon map layer.
 * The constructor takes three designers and keeps them: the polygon layer designer, the marker
 * template designer and the point rules designer. CreateWizard adds eight pages in a fixed order:
 * general, marker rule, size rule, color rule, navigation, appearance, font and data output. Each
 * page is attached to one of those designers or to a part of one (its marker, marker rule, color
 * rule, action or style), so edits made in a page go to that object. Every step is shown under the
 * same center-point page title.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using SizeRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.SizeRulePage;
	using MarkerRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.MarkerRulePage;
	using ColorRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.ColorRulePage;
	using DataOutputPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.DataOutputPage;
	using DataOutputOptions = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.DataOutputOptions;
	using NavigationPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.NavigationPage;
	using AppearancePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.AppearancePage;
	using FontPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.FontPage;
	internal sealed class CenterPointDesigner : ItemDesignerBase, IWizardProvider
	{
		public CenterPointDesigner(PolygonLayerDesigner polygonLayerDesigner, MarkerTemplateDesigner centerPointTemplate, PointRulesDesigner centerPointRules)
		{
			// Each of the three designers is required because CreateWizard reads them and their
			// members without null checks.
			if (polygonLayerDesigner == null) throw new ArgumentNullException(nameof(polygonLayerDesigner));
			if (centerPointTemplate == null) throw new ArgumentNullException(nameof(centerPointTemplate));
			if (centerPointRules == null) throw new ArgumentNullException(nameof(centerPointRules));
			LayerDesigner = polygonLayerDesigner;
			TemplateDesigner = centerPointTemplate;
			Rules = centerPointRules;
		}

		private PolygonLayerDesigner LayerDesigner { get; set; }
		private MarkerTemplateDesigner TemplateDesigner { get; set; }
		private PointRulesDesigner Rules { get; set; }

		public IWizardNavigator CreateWizard()
		{
			var title = MapSmartPanel.MapPolygonLayerCenterPointPageTitle;
			var wizard = new WizardGroup(null, null, Site);

			// The general page comes from the point-layer page set and edits the marker template,
			// not the polygon layer itself.
			var generalPage = new SmartPanel.PointLayerPages.GeneralPage(Site).Attach(TemplateDesigner);
			wizard.AddStep(generalPage, title, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			wizard.AddStep(new MarkerRulePage(Site, TemplateDesigner.Marker, Rules.MarkerRule), title, MapSmartPanel.StepMarkerRule, MapSmartPanel.MarkerRule_16);
			// Unlike most steps, the size rule page is attached to the layer designer rather than
			// to the template or rules, and it receives the point-layer wording for its default,
			// custom, start and end size labels.
			wizard.AddStep(
				new SizeRulePage(
					Site,
					MapSmartPanel.PointLayerSizeRuleUseDefaultLabel,
					MapSmartPanel.PointLayerSizeRuleUseCustomLabel,
					MapSmartPanel.PointLayerSizeRuleStartSizeLabel,
					MapSmartPanel.PointLayerSizeRuleEndSizeLabel)
				.Attach(LayerDesigner),
				title, MapSmartPanel.StepSizeRule, MapSmartPanel.SizeRule_16
			);
			wizard.AddStep(new ColorRulePage(Site).Attach(Rules.ColorRule), title, MapSmartPanel.StepColorRule, MapSmartPanel.ColorRule_16);
			wizard.AddStep(new NavigationPage(Site).Attach(TemplateDesigner.Action), title, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			wizard.AddStep(new AppearancePage(Site).Attach(TemplateDesigner), title, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			wizard.AddStep(new FontPage(Site).Attach(TemplateDesigner.Style), title, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			// The data output page is built with two option flags combined, auto output and an
			// element label, and its step reuses the General_16 icon.
			var dataOutput = new DataOutputPage(Site, DataOutputOptions.HasAuto | DataOutputOptions.HasElementLabel).Attach(TemplateDesigner);
			wizard.AddStep(dataOutput, title, MapSmartPanel.StepDataOutput, MapSmartPanel.General_16);
			return wizard;
		}
	}
}
