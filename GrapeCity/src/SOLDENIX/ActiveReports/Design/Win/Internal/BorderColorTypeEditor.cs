/*
 * Lets the shared color drop-down edit a border color made of default, left, top, right and bottom
 * parts. Only the default part is read as the current color, and any pick becomes a new
 * BorderColorDesigner built from one expression.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// An editor for <see cref="IBorderColor"/> provides access to it's default/left/top/right/bottom ExpressionInfo.
    /// </summary>
    internal sealed class BorderColorTypeEditor : ColorTypeEditor2
    {
        /// <inheritdoc/>
        protected override ExpressionInfo GetExpressionInfo(ITypeDescriptorContext context, object value)
        {
            // Values that are not border colors have no expression, so the drop-down opens with no
            // current color.
            if (!(value is IBorderColor))
            {
                return null;
            }

            if (context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.Converter == null)
            {
                return null;
            }

            // Round-trips the value through the property's converter, to text and back, and hands
            // back the Default expression of the resulting BorderColorDesigner.
            string str = context.PropertyDescriptor.Converter.ConvertToString(context, value);
            var pv = (BorderColorDesigner)context.PropertyDescriptor.Converter.ConvertFromString(context, str);
            return pv?.Default;
        }

        /// <inheritdoc/>
        protected override object CreateInstance(ITypeDescriptorContext context, ExpressionInfo expInfo)
        {
            return new BorderColorDesigner(expInfo);
        }

        /// <inheritdoc/>
        protected override bool IsInheritedValue(object value)
        {
            // A border color counts as inherited only when all five parts are inherited.
            var o = value as IBorderColor;
            if (o != null)
            {
                return o.Default.IsInheritedValue()
                       && o.Left.IsInheritedValue()
                       && o.Right.IsInheritedValue()
                       && o.Top.IsInheritedValue()
                       && o.Bottom.IsInheritedValue();
            }

            return false;
        }
    }
}
