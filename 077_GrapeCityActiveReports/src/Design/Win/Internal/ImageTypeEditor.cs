/*
 * Edits an image report item's value. The data visualizer is always offered, and the open-file
 * action is offered when the edited Image's source is External. After the visualizer, the item's
 * ImageDesigner gets the MIME type and source. Null is returned so that the base class converts
 * the expression.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ImageTypeEditor : ImageValueTypeEditorBase
    {
        protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat)
        {
            // Settings are applied only when the context's container is a designer host and the
            // found item has an ImageDesigner.
            if (context.Container is IDesignerHost host)
            {
                var item = EditorServiceHelper.FindReportItem(context);
                if (item is not null)
                {
                    var designer = host.GetDesigner(item) as ImageDesigner;
                    if (designer != null)
                    {
                        designer.Component.MIMEType = mimeType;
                        designer.Source = source;
                    }
                }
            }
            return null;
        }

        protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return true;
        }

        protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
        {
            var designer = context.Instance as PageReportModel.Image;
            // False for any instance that is not an Image.
            return designer != null && designer.Source == ImageSource.External;
        }
    }
}
