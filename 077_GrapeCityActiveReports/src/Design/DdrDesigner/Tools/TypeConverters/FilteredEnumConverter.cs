/*
 * Enum converter whose drop-down values leave out every member marked Obsolete. The list is built
 * once in the constructor and returned on every call.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal class FilteredEnumConverter : EnumConverter
	{
		readonly StandardValuesCollection _values;

		public FilteredEnumConverter(Type type) : base(type)
		{
			var list = new ArrayList();
			foreach (var value in type.GetEnumValues())
			{
				// Each value's ToString name picks the member whose Obsolete attribute is checked,
				// so for aliased values that one name decides whether the value is kept.
				if (type.GetMember(value.ToString())[0].GetCustomAttributes(typeof(ObsoleteAttribute), false).Length == 0)
				{
					list.Add(value);
				}
			}
			_values = new StandardValuesCollection(list);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => _values;
	}
}
