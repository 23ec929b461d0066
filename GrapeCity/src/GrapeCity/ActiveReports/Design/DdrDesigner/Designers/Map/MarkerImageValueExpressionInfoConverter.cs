/*
 * Works out which ImageSource applies to a map marker image, for use by the base image converter.
 * GetSource finds the MapMarkerImage behind the property grid context, evaluates its Source
 * expression to a string and parses it as an ImageSource. It falls back to
 * DesignerDefaults.ImageSource whenever the context, the image or a matching name is missing.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// <see cref="ExpressionInfoConverter"/> as <see cref="ImageValueExpressionInfoConverterBase"/> descendant for <see cref="MapMarkerImage.Source"/> property.
    /// </summary>
    internal sealed class MarkerImageValueExpressionInfoConverter : ImageValueExpressionInfoConverterBase
    {
        /// <inheritdoc/>
        protected override ImageSource? GetSource(ITypeDescriptorContext a)
        {
            if (a == null)
                return DesignerDefaults.ImageSource;

            MapMarkerImage image = ResolveImage(a);
            if (image == null)
                return DesignerDefaults.ImageSource;

            ExpressionEvaluator manger = new ExpressionEvaluator(a);
            string value = manger.EvaluateAsString(image.Source);
            // IsDefined compares names case-sensitively, so only an exact member name reaches
            // Parse. A value that matches only when case is ignored, or a numeric string, falls
            // back to the default.
            if (Enum.IsDefined(typeof(ImageSource), value))
                return (ImageSource)Enum.Parse(typeof(ImageSource), value, true);

            return DesignerDefaults.ImageSource;
        }

        private static MapMarkerImage ResolveImage(ITypeDescriptorContext a)
        {
            if (a.Instance is MapMarkerImage marker)
            {
                return marker;
            }

            // When the grid shows a wrapping descriptor, this asks for the owner of the property
            // with the same name as the edited one. An owner that is not a MapMarkerImage yields
            // null.
            if (a.Instance is ICustomTypeDescriptor typeDescriptor)
                return typeDescriptor.GetPropertyOwner(typeDescriptor.GetProperties()[a.PropertyDescriptor.Name]) as MapMarkerImage;
            return null;
        }
    }
}
