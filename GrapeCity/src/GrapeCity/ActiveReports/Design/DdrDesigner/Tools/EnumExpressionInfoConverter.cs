using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converts an expression property whose constant values are the names of an enum: the enum
    /// given to the constructor, or else the property's <see cref="ExpressionBaseTypeAttribute"/>.
    /// A constant is matched to a name without regard to case; any other constant is rejected.
    /// Written from its callers (declared in no file of the tree).
    /// </summary>
    public class EnumExpressionInfoConverter : ExpressionInfoConverterBase
    {
        private readonly Type _enumType;

        public EnumExpressionInfoConverter()
        {
        }

        protected EnumExpressionInfoConverter(Type enumType)
        {
            _enumType = enumType;
        }

        public static EnumExpressionInfoConverter CreateForEnum(Type enumType)
        {
            return new EnumExpressionInfoConverter(enumType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, false);
        }

        /// <summary>
        /// Converts text to an <see cref="ExpressionInfo"/>; empty text gives an empty expression
        /// when <paramref name="allowEmpty"/> is set and is rejected otherwise.
        /// </summary>
        public object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool allowEmpty)
        {
            if (!(value is string text))
                return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            var enumType = GetEnumType(context);
            if (text.Length == 0)
            {
                if (allowEmpty)
                    return ExpressionInfo.FromString(string.Empty);
                throw new ArgumentException(CommonResources.InvalidExpressionEnumerator + NameList(enumType, culture));
            }
            if (IsValueExpression(text) || enumType == null)
                return base.ConvertFrom(context, culture, text);
            var name = Enum.GetNames(enumType).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw new ArgumentException(CommonResources.InvalidExpressionEnumerator + NameList(enumType, culture));
            return ExpressionInfo.Parse(name, ExpressionResultType.String);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetEnumType(context) != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var enumType = GetEnumType(context);
            if (enumType == null)
                return EmptyValuesCollection;
            return new StandardValuesCollection(Enum.GetNames(enumType).Select(n => (object)ExpressionInfo.Parse(n, ExpressionResultType.String)).ToArray());
        }

        private Type GetEnumType(ITypeDescriptorContext context)
        {
            if (_enumType != null)
                return _enumType;
            var attribute = context?.PropertyDescriptor?.Attributes[typeof(ExpressionBaseTypeAttribute)] as ExpressionBaseTypeAttribute;
            return attribute != null && attribute.BaseType.IsEnum ? attribute.BaseType : null;
        }

        private static string NameList(Type enumType, CultureInfo culture)
        {
            if (enumType == null)
                return string.Empty;
            return string.Join((culture ?? CultureInfo.CurrentCulture).TextInfo.ListSeparator + " ", Enum.GetNames(enumType));
        }
    }
}
