/*
 * Builds the smart-panel wizard for a line report item as a group of three steps: general,
 * visibility and navigation, shown in the order they are added. Each step wraps a page that hosts
 * one editor bound to the designer's report item, and takes its titles and 16-pixel icon from
 * LineSmartPanel. The static constructor runs before CreateHomePageWizard's first call, so
 * EmbeddedResourceManager.InjectTo is applied to LineSmartPanel before any of its titles or icons
 * are read.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class LineWizard
	{
		static LineWizard()
		{
			EmbeddedResourceManager.InjectTo(typeof(LineSmartPanel));
		}

		public static IWizardNavigator CreateHomePageWizard(LineDesigner lineDesigner)
		{
			// The report item's Site serves as the service provider for the whole group, so the
			// line must be sited before this is called.
			var serviceProvider = lineDesigner.ReportItem.Site;
			var wizardGroup = new WizardGroup(null, null, serviceProvider);
			// Steps appear in the order they are added here; reordering these calls reorders the
			// wizard.
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup,
					new GeneralPage(lineDesigner),
					LineSmartPanel.LineSmartPanelGeneralPageTitle,
					LineSmartPanel.LineSmartPanelGeneralTitle,
					LineSmartPanel.General_16));
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup,
					new VisibilityPage(lineDesigner),
					LineSmartPanel.LineSmartPanelVisibilityPageTitle,
					LineSmartPanel.LineSmartPanelVisibilityTitle,
					LineSmartPanel.Visibility_16));
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup,
					new NavigationPage(lineDesigner),
					LineSmartPanel.LineSmartPanelNavigationPageTitle,
					LineSmartPanel.LineSmartPanelNavigationTitle,
					LineSmartPanel.Navigation_16));
			return wizardGroup;
		}

		private class LinePageBase : ReportItemPageBase
		{
			/// <summary>
			/// Pages built through this overload always have accessibility enabled.
			/// </summary>
			protected LinePageBase(LineDesigner lineDesigner, string uiElementName)
				: this(lineDesigner, true, uiElementName)
			{
			}

			protected LinePageBase(LineDesigner lineDesigner, bool enableAccessibility, string uiElementName)
				: base(lineDesigner, enableAccessibility, uiElementName)
			{
			}
		}

		private sealed class GeneralPage : LinePageBase
		{
			private readonly ReportItemNameEditor _reportItemNameRepeatWithEditor;

			public GeneralPage(LineDesigner lineDesigner)
				: base(lineDesigner, "General_Panel")
			{
				_reportItemNameRepeatWithEditor = new ReportItemNameEditor(ServiceProvider, ReportItem);
				// Each page adds its editor inside this using block, so the transaction is
				// disposed even if Add throws.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_reportItemNameRepeatWithEditor);
				}
			}

			public override Guid UserContext => SmartPanelContexts.LineSPGeneralContext;
		}

		private class VisibilityPage : LinePageBase
		{
			private VisibilityEditor _visibilityEditor;

			public VisibilityPage(LineDesigner lineDesigner)
				: base(lineDesigner, "Visibility_Panel")
			{
				// The wrapper gets both the Visibility object and its owning report item.
				_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_visibilityEditor);
				}
			}

			public override Guid UserContext => SmartPanelContexts.LineSPVisibilityContext;
		}

		/// <summary>
		/// Unlike the other pages, this derives from ReportItemPageBase directly and accepts any
		/// ReportItemDesigner; here it always receives the line designer.
		/// </summary>
		private class NavigationPage : ReportItemPageBase
		{
			private DocumentMapLabelAndBookmarkId _documentMapLabelAndBookmarkId;

			public NavigationPage(ReportItemDesigner designer)
				: base(designer, true, "Navigation_Panel")
			{
				_documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_documentMapLabelAndBookmarkId);
				}
			}

			/// <summary>
			/// Each page returns its own line-specific context id.
			/// </summary>
			public override Guid UserContext => SmartPanelContexts.LineSPNavigationContext;
		}
	}
}
