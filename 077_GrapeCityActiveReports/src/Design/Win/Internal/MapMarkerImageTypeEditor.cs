/*
 * Edits a map marker image. It decides only whether to offer file opening, by comparing the owning
 * MapMarkerImage's Source expression with the External name. The visualizer stays off through the
 * base default.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class MapMarkerImageTypeEditor : ImageValueTypeEditorBase
    {
        protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
        {
            if (context.Instance is ICustomTypeDescriptor descriptor)
            {
                if (GetPropertyOwner(descriptor, context.PropertyDescriptor) is MapMarkerImage imageOwner)
                    return imageOwner.Source == ExpressionInfo.FromString(ImageSource.External.ToString());
            }
            return false;
        }

        private static object GetPropertyOwner(ICustomTypeDescriptor descriptor, PropertyDescriptor propertyDescriptor)
        {
            // When the descriptor is a PropertyDescriptorEx whose Member is a PropertyDescriptor,
            // that inner descriptor is used for the owner lookup.
            if (propertyDescriptor is PropertyDescriptorEx pdx) propertyDescriptor = pdx.Member as PropertyDescriptor ?? propertyDescriptor;
            return descriptor.GetPropertyOwner(propertyDescriptor);
        }
    }
}
