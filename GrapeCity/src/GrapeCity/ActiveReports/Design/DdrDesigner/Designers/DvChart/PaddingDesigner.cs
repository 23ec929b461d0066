/*
 * Exposes a report style's four padding sides as one expandable designer object and converts it to
 * and from one line of text. PaddingDesigner registers PaddingLeft, PaddingRight, PaddingTop and
 * PaddingBottom with length converters and editors. It reads each side with null or "Inherit"
 * shown as the designer default, and writes back through Update, which turns default text into
 * "Inherit". PaddingItemDesignerConverter formats the sides in left, right, top, bottom order and
 * parses up to four values back in that order. It then validates constant lengths and calls Update
 * on the existing instance.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// RefreshProperties.All makes a property grid requery every property after any side changes,
    /// so the collapsed text and the four children stay in step.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    internal class PaddingDesigner : ItemDesignerBase<PageReportModel.Style>, IPadding
    {
        /// <summary>
        /// Each side gets the same converter, point default unit, expression editor and refresh
        /// attribute.
        /// </summary>
        public PaddingDesigner(PageReportModel.Style style) : base(style)
        {
            ComponentProperty(x => x.PaddingLeft, Categories.Appearance,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingRight, Categories.Appearance,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingTop, Categories.Appearance,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingBottom, Categories.Appearance,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new RefreshPropertiesAttribute(RefreshProperties.All));
        }

        // https://stackoverflow.com/questions/263400/what-is-the-best-algorithm-for-an-overridden-system-object-gethashcode
        //need to return the same value as long as the four strings do not change
        public override int GetHashCode() =>
            (Left ?? "\"\"").GetHashCode() ^ (Right ?? "\"\"").GetHashCode() ^ (Top ?? "\"\"").GetHashCode() ^ (Bottom ?? "\"\"").GetHashCode();

        /// <summary>
        /// Compares the displayed values, so a side stored as null and one stored as "Inherit"
        /// count as equal because both read as the default.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PaddingDesigner p))
                return false;

            return Left.Equals(p.Left) && Right.Equals(p.Right) && Top.Equals(p.Top) && Bottom.Equals(p.Bottom);
        }

        /// <summary>
        /// Null and "Inherit" both read back as DesignerDefaults.Padding; any other value,
        /// including an expression, is shown as its own text.
        /// </summary>
        public ExpressionInfo Left => InheritValueToString(Component.PaddingLeft, DesignerDefaults.Padding);
        public ExpressionInfo Right => InheritValueToString(Component.PaddingRight, DesignerDefaults.Padding);
        public ExpressionInfo Top => InheritValueToString(Component.PaddingTop, DesignerDefaults.Padding);
        public ExpressionInfo Bottom => InheritValueToString(Component.PaddingBottom, DesignerDefaults.Padding);

        /// <summary>
        /// Inverse of the getters: a side whose text equals the default is stored as "Inherit", so
        /// picking the default keeps the side inheriting rather than fixing a value. A null side
        /// stays null.
        /// </summary>
        public void Update(ExpressionInfo left, ExpressionInfo right, ExpressionInfo top, ExpressionInfo bottom)
        {
            if (left?.ToString() == DesignerDefaults.Padding) left = InheritValue;
            if (right?.ToString() == DesignerDefaults.Padding) right = InheritValue;
            if (top?.ToString() == DesignerDefaults.Padding) top = InheritValue;
            if (bottom?.ToString() == DesignerDefaults.Padding) bottom = InheritValue;
            using (new ComponentUpdate(this))
            {
                // The indexer returns null for an unknown name, so these strings must match the
                // registered property names. All four sets run inside one ComponentUpdate scope.
                var properties = GetProperties();
                properties["PaddingLeft"].SetValue(this, left);
                properties["PaddingRight"].SetValue(this, right);
                properties["PaddingTop"].SetValue(this, top);
                properties["PaddingBottom"].SetValue(this, bottom);
            }
        }

        private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

        private static string InheritValueToString(ExpressionInfo expressionInfo, string defaultValue)
        {
            if (expressionInfo == null) expressionInfo = defaultValue;
            return (expressionInfo.ToString() == "Inherit") ? defaultValue : expressionInfo.ToString();
        }

        /// <summary>
        /// Built over a new Style, so every side reads as the designer default.
        /// </summary>
        public static readonly PaddingDesigner DefaultPadding = new PaddingDesigner(new PageReportModel.Style());
    }

    internal sealed class PaddingItemDesignerConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Numbers are formatted invariantly, but the separator is the culture's list separator,
        /// with CurrentUICulture used when none is given. With "," the sides 1pt, 2pt, 3pt, 4pt
        /// become "1pt, 2pt, 3pt, 4pt", the order ConvertFrom reads back.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is PaddingDesigner padding)
            {
                if (culture == null) culture = CultureInfo.CurrentUICulture;
                return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}", padding.Left, padding.Right, padding.Top, padding.Bottom, culture.TextInfo.ListSeparator);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Handles a string only when the context's property currently holds a PaddingDesigner;
        /// that instance is updated in place and returned.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s && context.PropertyDescriptor?.GetValue(context.Instance) is PaddingDesigner padding)
            {
                var parts = BaseExpandableConverter.GetValuesFromList(s.Trim(), culture);
                // Five or more values are rejected, and fewer than four are filled with the
                // default. For example, "5pt" sets left to 5pt and the other sides to the default,
                // which Update then stores as "Inherit".
                if (parts.Length >= 5)
                    throw new ArgumentException(CommonResources.ParameterCountMismatch);
                var converter = new LengthExpressionInfoConverter();
                //Adapt to 1, 2 to 4 values
                var vs = Enumerable.Range(0, 4)
                    .Select(i => converter.ConvertFrom(context, culture, i < parts.Length ? parts[i] : DesignerDefaults.Padding.ToString()) as ExpressionInfo)
                    .ToArray();

                // All four sides are validated as arguments before Update runs, so one bad value
                // throws and leaves every side unchanged.
                padding.Update(ValidatePadding(vs[0]), ValidatePadding(vs[1]), ValidatePadding(vs[2]), ValidatePadding(vs[3]));
                return padding;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Only constant expressions are checked, and computed ones pass through unchanged. A
        /// constant that evaluates to null becomes an empty string, and an empty constant is
        /// accepted.
        /// </summary>
        private static ExpressionInfo ValidatePadding(ExpressionInfo value)
        {
            if (value.IsConstant)
            {
                var evaluated = value.EvalConst(false);
                if (evaluated == null)
                    return ExpressionInfo.EmptyString;
                var s = evaluated.ToString();
                if (s.Length > 0)
                {
                    var length = new Length(s);
                    if (!length.IsValid)
                        throw new ArgumentException(CommonResources.InvalidExpressionLength);
                    // Bounds are inclusive: 0pt and 1000pt pass, while -1pt or 1001pt throw. An
                    // unparsable length throws ArgumentException and an out-of-range one a plain
                    // Exception.
                    var min = new Length("0pt");
                    var max = new Length("1000pt");
                    if (length < min || length > max)
                        throw new Exception(
                            string.Format(
                                CommonResources.InvalidLengthUnitRange,
                                min.ToString(CultureInfo.InvariantCulture),
                                max.ToString(CultureInfo.InvariantCulture)
                            )
                        );
                }
            }
            return value;
        }

        /// <summary>
        /// Lists the sub-properties in left, right, top, bottom order, matching the text form.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
            Attribute[] attributes)
        {
            return GetProperties(context, value, attributes, new[] { "PaddingLeft", "PaddingRight", "PaddingTop",
                "PaddingBottom" });
        }

        /// <summary>
        /// Sort puts the named properties first in the given order, and any others follow
        /// alphabetically.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
            Attribute[] attributes, string[] sortProps)
        {
            return base.GetProperties(context, value, attributes).Sort(sortProps);
        }
    }
}
