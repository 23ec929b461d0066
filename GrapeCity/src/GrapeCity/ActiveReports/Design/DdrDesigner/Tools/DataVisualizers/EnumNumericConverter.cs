/*
 * Enum converter that rejects converted values which are not defined members of the enum, instead
 * of passing them through.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using System.Globalization;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    public class EnumNumericConverter : EnumConverter
    {
        public EnumNumericConverter(Type type) : base(type)
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The base conversion goes through Enum.Parse, which accepts numeric strings. Without
            // this check, "99" would become an undefined value of an enum that has no member 99.
            var result = base.ConvertFrom(context, culture, value);
            if (result == null || !Enum.IsDefined(EnumType, result))
            {
                throw new Exception(string.Format(CommonResources.EnumConverterException, result, EnumType.Name));
            }

            return result;
        }
    }
}
