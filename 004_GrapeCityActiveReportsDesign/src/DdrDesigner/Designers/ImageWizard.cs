/*
 * Builds the smart-panel wizards for an image report item: a home wizard with general, visibility
 * and navigation pages, and an action wizard with only the navigation page. Each factory takes the
 * site of the designer's report item as the service provider for a WizardGroup and adds one
 * WizardStep per page, with titles and icons taken from the image resource class. The pages are
 * nested types. Each builds its editors in its constructor and adds them to Controls while layout
 * is suspended.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ImageResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ImageWizard
	{
		/// <summary>
		/// Runs once, before the first use of the type, so the InjectTo call on the image resource
		/// type happens before either factory reads titles or icons from it.
		/// </summary>
		static ImageWizard()
		{
			EmbeddedResourceManager.InjectTo(typeof (ImageResources));
		}

		public ImageWizard()
		{
		}

		public static IWizardNavigator CreateHomePageWizard(ImageDesigner designer)
		{
			// The report item must be a Component, or the cast throws. Its Site, which is null
			// when the component is not sited, becomes the services for the group.
			var serviceProvider = ((Component) designer.ReportItem).Site;

			var wizards = new WizardGroup(null, null, serviceProvider);
			// The order of these Add calls sets the step order: general, then visibility, then
			// navigation.
			wizards.Steps.Add(new WizardStep(wizards, new GeneralPage(designer), ImageResources.ImageSmartPanelGeneralPageTitle, ImageResources.ImageSmartPanelGeneralTitle, ImageResources.ImageGeneral_16));
			wizards.Steps.Add(new WizardStep(wizards, new VisibilityPage(designer), ImageResources.ImageSmartPanelVisibilityPageTitle, ImageResources.ImageSmartPanelVisibilityTitle, ImageResources.Visibility_16));
			wizards.Steps.Add(new WizardStep(wizards, new NavigationPage(designer), ImageResources.ImageSmartPanelNavigationPageTitle, ImageResources.ImageSmartPanelNavigationTitle, ImageResources.Navigation_16));

			return wizards;
		}

		/// <summary>
		/// Reuses the same NavigationPage as the last step of the home wizard, so the action wizard
		/// holds that single step.
		/// </summary>
		public static IWizardNavigator CreateActionPageWizard(ImageDesigner designer)
		{
			var serviceProvider = ((Component) designer.ReportItem).Site;

			var wizards = new WizardGroup(null, null, serviceProvider);
			wizards.Steps.Add(new WizardStep(wizards, new NavigationPage(designer), ImageResources.ImageSmartPanelNavigationPageTitle, ImageResources.ImageSmartPanelNavigationTitle, ImageResources.Navigation_16));

			return wizards;
		}

		/// <summary>
		/// Base for the general and visibility pages. Its public constructor always passes true for
		/// the stack layout flag, so derived pages cannot turn it off.
		/// </summary>
		private class ImagePageBase : ReportItemPageBase
		{
			protected Image Image { get; private set; }

			protected ImagePageBase(ImageDesigner designer, string panelName) : this(designer, true, panelName)
			{
			}

			private ImagePageBase(ImageDesigner designer, bool useStackLayoutManager, string panelName) : base(designer, useStackLayoutManager, panelName)
			{
				// Set after the base constructor has run, so the base constructor cannot use
				// Image.
				Image = designer.ReportItem;
			}
		}

		private sealed class GeneralPage : ImagePageBase
		{
			private ReportItemNameAndToolTipEditor _reportItemNameAndToolTipEditor;
			private TypedValueEditor _imageMimeTypeEditor;
			private TypedValueEditor _imageSourceEditor;
			private TypedValueEditor _imageValueEditor;

			public GeneralPage(ImageDesigner designer) : base(designer, "General_Panel")
			{
				// Property names are given as strings and must match properties on the Image item
				// for the editors to bind.
				var pMimeType = ComponentProperty.Create(Image, "MIMEType");
				var pSource = ComponentProperty.Create(Image, "Source");
				var pValues = ComponentProperty.Create(Image, "Value");
				_imageMimeTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageResources.ImageMimeType, pMimeType);
				_imageSourceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageResources.ImageSource, pSource);
				_imageValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageResources.ImageValue, pValues);
				_reportItemNameAndToolTipEditor = new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem);
				// Editors are created first but added only inside the transaction. They are added
				// in name and tooltip, value, source, MIME type order, which is not their creation
				// order.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_reportItemNameAndToolTipEditor);
					Controls.Add(_imageValueEditor);
					Controls.Add(_imageSourceEditor);
					Controls.Add(_imageMimeTypeEditor);
				}
			}
			public override Guid UserContext => SmartPanelContexts.ImageSPGeneralContext;
		}

		private sealed class VisibilityPage : ImagePageBase
		{
			private VisibilityEditor _visibilityEditor;

			public VisibilityPage(ImageDesigner designer) : base(designer, "Visibility_Panel")
			{
				// The editor gets a wrapper pairing the item's Visibility with the item itself,
				// not the bare Visibility object.
				_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_visibilityEditor);
				}
			}

			public override Guid UserContext => SmartPanelContexts.ImageSPVisibilityContext;
		}

		/// <summary>
		/// Derives straight from ReportItemPageBase and takes any ReportItemDesigner, so it holds
		/// no Image. Even so, it reports the image navigation context.
		/// </summary>
		private sealed class NavigationPage : ReportItemPageBase
		{
			private DocumentMapLabelBookmarkIdAction _documentMapLabelBookmarkIdAction;

			public NavigationPage(ReportItemDesigner designer) : base(designer, "Navigation_Panel")
			{
				_documentMapLabelBookmarkIdAction = new DocumentMapLabelBookmarkIdAction(ServiceProvider, ReportItem);
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_documentMapLabelBookmarkIdAction);
				}
			}

			public override Guid UserContext => SmartPanelContexts.ImageSPNavigationContext;
		}
	}
}
