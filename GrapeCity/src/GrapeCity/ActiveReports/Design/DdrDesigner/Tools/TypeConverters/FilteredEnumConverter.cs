/*
 * Enum converter whose drop-down lists only the members that lack the Obsolete attribute. The
 * constructor filters the enum's values once by reading each member's attributes.
 * GetStandardValues then returns that cached collection for every context.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal class FilteredEnumConverter : EnumConverter
    {
        private readonly StandardValuesCollection _values;

        public FilteredEnumConverter(Type type) : base(type)
        {
            var goodValues = new ArrayList();
            foreach (var val in type.GetEnumValues())
            {
                if (type.GetMember(val.ToString())[0].GetCustomAttributes(typeof(ObsoleteAttribute), false).Length == 0)
                {
                    goodValues.Add(val);
                }
            }          
            _values = new StandardValuesCollection(goodValues);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return _values;
        }
    }
}
