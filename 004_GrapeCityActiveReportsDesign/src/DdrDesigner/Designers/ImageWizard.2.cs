/*
 * Builds the image report item's smart-panel pages. ImagePageBase takes the designer's ReportItem
 * as Image so that derived pages can bind editors to it. GeneralPage binds editors to the image's
 * MIME type, source and value, plus a name and tooltip editor. VisibilityPage edits visibility,
 * and NavigationPage edits the document map label and bookmark. Each page adds its controls inside
 * a SuspendLayoutTransaction scope and reports its own UserContext Guid.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;

#pragma warning disable CS8618
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class ImageWizard
    {
        private partial class ImagePageBase : ReportItemPageBase
        {
            /// <summary>
            /// The public-facing constructor always passes enabled = true to the private overload.
            /// </summary>
            protected ImagePageBase(ImageDesigner designer, string helpKeyword)
                : this(designer, true, helpKeyword) { }

            private ImagePageBase(ImageDesigner designer, bool enabled, string helpKeyword)
                : base(designer, enabled, helpKeyword)
            {
                // This runs in the base constructor chain, so Image is already set when a derived
                // constructor body such as GeneralPage's reads it.
                Image = designer.ReportItem;
            }
        }

        private sealed partial class GeneralPage : ImagePageBase
        {
            public GeneralPage(ImageDesigner designer) : base(designer, "General_Panel")
            {
                // Each ComponentProperty wraps one named property of Image, and the editor created
                // for it below reads and writes through that wrapper.
                var mimeType = ComponentProperty.Create(Image, nameof(Image.MIMEType));
                var image = ComponentProperty.Create(Image, nameof(Image.Source));
                var value = ComponentProperty.Create(Image, nameof(Image.Value));

                _imageMimeTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageMimeType, mimeType);
                _imageSourceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageSource, image);
                _imageValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageValue, value);
                _reportItemNameAndToolTipEditor = new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem);

                // All four controls are added inside one SuspendLayoutTransaction scope, which is
                // disposed when the block ends.
                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Add(_reportItemNameAndToolTipEditor);
                    this.Controls.Add(_imageValueEditor);
                    this.Controls.Add(_imageSourceEditor);
                    this.Controls.Add(_imageMimeTypeEditor);
                }
            }
            public override Guid UserContext => SmartPanelContexts.ImageSPGeneralContext;
        }

        private sealed partial class VisibilityPage : ImagePageBase
        {
            public VisibilityPage(ImageDesigner designer) : base(designer, "Visibility_Panel")
            {
                // The wrapper gets both the Visibility object and the report item that owns it.
                _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));

                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Add(_visibilityEditor);
                }
            }

            public override Guid UserContext => SmartPanelContexts.ImageSPVisibilityContext;
        }
        private sealed partial class NavigationPage : ReportItemPageBase
        {
            /// <summary>
            /// This page derives from ReportItemPageBase rather than ImagePageBase and accepts any
            /// ReportItemDesigner, so it never sets Image.
            /// </summary>
            public NavigationPage(ReportItemDesigner designer) : base(designer, "Navigation_Panel")
            {
                _documentMapLabelBookmarkIdAction = new DocumentMapLabelBookmarkIdAction(ServiceProvider, ReportItem);
                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Add(_documentMapLabelBookmarkIdAction);
                }
            }
            /// <summary>
            /// This page reports the image navigation context even though its constructor accepts
            /// any ReportItemDesigner.
            /// </summary>
            public override Guid UserContext => SmartPanelContexts.ImageSPNavigationContext;
        }
    }
}
