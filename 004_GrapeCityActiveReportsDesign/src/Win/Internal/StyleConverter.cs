/*
 * Supplies type converters for color and background-image source properties in the designer's
 * property grid. StandardValuesColorConverter offers the color list as standard values when the
 * property's editor is a ColorPickerEditor. Its subclasses differ only in the boolean flag they
 * pass to the base ConvertFrom and ConvertTo overloads, plus a literal "transparent" shortcut.
 * BackgroundImageSourceConverter picks the image source from the edited designer, from an external
 * style, or from a default.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class StandardValuesColorConverter : ColorExpressionInfoConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Properties whose editor is not a ColorPickerEditor keep the base list. Transparent
            // is included only when the editor is also a ColorDialogMode.
            if (!(context.PropertyDescriptor.GetEditor(typeof(UITypeEditor)) is ColorPickerEditor editor))
                return base.GetStandardValues(context);
            var hasTransparent = editor is ColorDialogMode;
            return new TypeConverter.StandardValuesCollection(
                ConvertToExpressionInfo(ColorListBox.GetColors(hasTransparent)));
        }
    }

    internal sealed class ExpressionColorConverter : StandardValuesColorConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Passes true to both base overloads, whereas NonStandardColorConverter passes false
            // when converting to another type.
            return ConvertTo(context, culture, value, destinationType, true);
        }
    }

    internal class NonStandardColorConverter : StandardValuesColorConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ConvertTo(context, culture, value, destinationType, false);
        }
    }

    internal sealed class TransparentColorConverter : NonStandardColorConverter
    {

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            // Any casing, such as "TRANSPARENT", matches because the text is lowercased with the
            // invariant culture; other text goes to the base overload.
            if (s != null && s.ToLower(CultureInfo.InvariantCulture) == "transparent")
            {
                return ExpressionInfo.FromString("Transparent");
            }
            return ConvertFrom(context, culture, value, true);
        }
    }

    internal sealed class BackgroundImageSourceConverter : ImageValueExpressionInfoConverterBase
    {
        protected override ImageSource? GetSource(ITypeDescriptorContext context)
        {
            // A null context, or one whose instance is not a BackgroundImageDesigner, gets the
            // designer default. Only an External source is resolved through the style, and it
            // falls back to the default when no style is found.
            var designer = context?.Instance as BackgroundImageDesigner;
            if (designer == null) return DesignerDefaults.BackgroundSource;
            if (designer.Source != ImageSource.External)
                return designer.Source;
            var style = ExternalStyleResolver.GetExternalStyle(this, context, context.Instance);
            if (style == null) return DesignerDefaults.BackgroundSource;
            return style.BackgroundImage.Source;
        }
    }
}
