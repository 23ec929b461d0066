/*
 * Builds the smart-panel wizards for an image report item. Each public factory creates a
 * WizardGroup on the item's Site and adds steps, each wrapping a freshly built page: the home
 * wizard gets General, Visibility and Navigation in that order, and the action wizard gets only
 * Navigation. The General and Visibility pages share ImagePageBase, which exposes the designer's
 * item typed as an image, while the Navigation page works from any report item designer. The
 * static constructor passes the ImageSmartPanel resource type to EmbeddedResourceManager.InjectTo
 * before either factory runs.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class ImageWizard
    {
        /// <summary>
        /// Runs once, before the first call to either factory, so InjectTo has been applied to
        /// ImageSmartPanel before any page or step reads its texts and icons.
        /// </summary>
        static ImageWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(ImageSmartPanel));
        }

        /// <summary>
        /// Shared base for the image-specific pages; it keeps the designer's report item typed as
        /// an image so pages can build property editors against it.
        /// </summary>
        private class ImagePageBase : ReportItemPageBase
        {
            protected PageReportModel.Image Image { get; private set; }
            /// <summary>
            /// Pages built through this constructor always get undo support, because it passes true
            /// to the private constructor.
            /// </summary>
            protected ImagePageBase(ImageDesigner designer, string helpTopic) : this(designer, true, helpTopic)
            {
            }

            private ImagePageBase(ImageDesigner designer, bool supportsUndo, string helpTopic) : base(designer, supportsUndo, helpTopic)
            {
                // Read once at construction, so the page stays tied to the image its designer held
                // at that moment.
                Image = designer.ReportItem;
            }
        }

        private sealed class GeneralPage : ImagePageBase
        {
            private ReportItemNameAndToolTipEditor _reportItemNameAndToolTipEditor;
            private TypedValueEditor _imageMimeTypeEditor;
            private TypedValueEditor _imageSourceEditor;
            private TypedValueEditor _imageValueEditor;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="designer">The designer.</param>
            public GeneralPage(ImageDesigner designer) : base(designer, "General_Panel")
            {
                // Each wrapper binds one named property of the image, and the three editors below
                // show and edit those properties with the label placed above the field.
                var mimeTypeProperty = ComponentProperty.Create(Image, "MIMEType");
                var imageSourceProperty = ComponentProperty.Create(Image, "Source");
                var imageValueProperty = ComponentProperty.Create(Image, "Value");

                _imageMimeTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageMimeType, mimeTypeProperty);
                _imageSourceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageSource, imageSourceProperty);
                _imageValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageValue, imageValueProperty);
                _reportItemNameAndToolTipEditor = new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem);
                // Layout is suspended while the four controls are added and resumed when the
                // transaction is disposed, so the page does not lay out after every single add.
                using (new Design.Controls.SuspendLayoutTransaction(this))
                {
                    Controls.Add(_reportItemNameAndToolTipEditor);
                    Controls.Add(_imageValueEditor);
                    Controls.Add(_imageSourceEditor);
                    Controls.Add(_imageMimeTypeEditor);
                }
            }
            /// <summary>
            /// Identifies this page to the smart panel; each of the three image pages returns a
            /// different context GUID.
            /// </summary>
            public override Guid UserContext { get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ImageSPGeneralContext; } }
        }

        private sealed class VisibilityPage : ImagePageBase
        {
            private VisibilityEditor _visibilityEditor;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="designer">The designer.</param>
            public VisibilityPage(ImageDesigner designer) : base(designer, "Visibility_Panel")
            {
                // The visibility settings are wrapped together with the item that owns them, so
                // the editor receives both.
                _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
                using (new Design.Controls.SuspendLayoutTransaction(this))
                {
                    Controls.Add(_visibilityEditor);
                }
            }
            public override Guid UserContext { get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ImageSPVisibilityContext; } }
        }

        /// <summary>
        /// Derives from ReportItemPageBase rather than ImagePageBase and accepts any
        /// ReportItemDesigner; its only control is built from the generic report item, so it needs
        /// no image-typed access.
        /// </summary>
        private sealed class NavigationPage : ReportItemPageBase
        {
            private DocumentMapLabelBookmarkIdAction _documentMapLabelBookmarkIdAction;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="designer">The designer.</param>
            public NavigationPage(ReportItemDesigner designer) : base(designer, "Navigation_Panel")
            {
                _documentMapLabelBookmarkIdAction = new DocumentMapLabelBookmarkIdAction(ServiceProvider, ReportItem);
                using (new Design.Controls.SuspendLayoutTransaction(this))
                {
                    Controls.Add(_documentMapLabelBookmarkIdAction);
                }
            }
            public override Guid UserContext { get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ImageSPNavigationContext; } }
        }

        /// <summary>
        /// Builds the full wizard for the item's home panel, with steps in the order they are
        /// added: General, Visibility, Navigation. The item's Site, read here, is the service
        /// provider for the whole group.
        /// </summary>
        public static IWizardNavigator CreateHomePageWizard(ImageDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            var wizard = new WizardGroup(serviceProvider: serviceProvider);

            wizard.Steps.Add(new WizardStep(
                wizard,
                new GeneralPage(designer),
                ImageSmartPanel.ImageSmartPanelGeneralPageTitle,
                ImageSmartPanel.ImageSmartPanelGeneralTitle,
                GrapeCity.ActiveReports.Design.Resources.ImageSmartPanel.General_16));

            wizard.Steps.Add(new WizardStep(
                wizard,
                new VisibilityPage(designer),
                ImageSmartPanel.ImageSmartPanelVisibilityPageTitle,
                ImageSmartPanel.ImageSmartPanelVisibilityTitle,
                GrapeCity.ActiveReports.Design.Resources.ImageSmartPanel.Visibility_16));           
            wizard.Steps.Add(new WizardStep(
                wizard,
                new NavigationPage(designer),
                ImageSmartPanel.ImageSmartPanelNavigationPageTitle,
                ImageSmartPanel.ImageSmartPanelNavigationTitle,
                GrapeCity.ActiveReports.Design.Resources.ImageSmartPanel.Navigation_16));
            return wizard;
        }

        /// <summary>
        /// Builds a one-step wizard holding only a Navigation page; it creates its own page
        /// instance, so it never shares a page with a wizard from CreateHomePageWizard.
        /// </summary>
        public static IWizardNavigator CreateActionPageWizard(ImageDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            var wizard = new WizardGroup(serviceProvider: serviceProvider);

            wizard.Steps.Add(new WizardStep(
                wizard,
                new NavigationPage(designer),
                ImageSmartPanel.ImageSmartPanelNavigationPageTitle,
                ImageSmartPanel.ImageSmartPanelNavigationTitle,
                GrapeCity.ActiveReports.Design.Resources.ImageSmartPanel.Navigation_16));
            return wizard;
        }
    }
}
