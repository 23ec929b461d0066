/*
 * Converts text to an enum like EnumConverter but rejects results that aren't defined members. A
 * numeric string such as "99" that parses to an undefined value throws with a localized message
 * instead of passing through.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EnumNumericConverter : EnumConverter
    {
        public EnumNumericConverter(Type type) : base(type)
        { }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object result = base.ConvertFrom(context, culture, value);

            if (result == null || !Enum.IsDefined(this.EnumType, result))
            {
                throw new System.Exception(string.Format(CommonResources.EnumConverterException, result, this.EnumType.Name));
            }

            return result;
        }
    }
}
