/*
 * Works out which image source the background-image property should show, resolving Inherited
 * through the external style.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BackgroundImageSourceConverter : GrapeCity.ActiveReports.Design.ImageValueExpressionInfoConverterBase
    {
        /// <summary>
        /// Resolution order: the designer's own source unless it is Inherited, then the external
        /// style's background source. The designer default is used when there is no designer or no
        /// external style, and a null context lands on the default too.
        /// </summary>
        protected override ImageSource? GetSource(ITypeDescriptorContext a)
        {
            var designer = a is null ? null : a.Instance as BackgroundImageDesigner;
            if (designer == null)
            {
                return DesignerDefaults.BackgroundSource;
            }

            if (designer.Source != ImageSource.Inherited)
            {
                return designer.Source;
            }

            Style parentStyle = StyleConverterExtensions.GetExternalStyle(this, a, a.Instance);
            if (parentStyle == null)
            {
                return DesignerDefaults.BackgroundSource;
            }

            return parentStyle.BackgroundImage.Source;
        }
    }
}
