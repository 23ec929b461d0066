/*
 * Enum converter whose drop-down list leaves out members marked Obsolete. The list is built once
 * in the constructor and returned unchanged on every call.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal class FilteredEnumConverter : EnumConverter
	{
		private readonly TypeConverter.StandardValuesCollection _values;

		public FilteredEnumConverter(Type type) : base(type)
		{
			var values = new ArrayList();
			foreach (var item in type.GetEnumValues())
			{
				// Finds the enum field by the value's name and checks that field for
				// ObsoleteAttribute.
				if (type.GetMember(item.ToString())[0].GetCustomAttributes(typeof(ObsoleteAttribute), false).Length == 0)
					values.Add(item);
			}
			_values = new TypeConverter.StandardValuesCollection(values);
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return _values;
		}
	}
}
