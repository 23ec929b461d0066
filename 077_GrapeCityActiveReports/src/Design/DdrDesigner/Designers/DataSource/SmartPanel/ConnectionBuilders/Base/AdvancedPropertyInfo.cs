/*
 * Immutable value holding a property's name, initial value, description and type.
 * BaseCustomTypeDescriptor.LoadAdvancedProperties turns each one into an editable property
 * descriptor.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	internal struct AdvancedPropertyInfo
	{
		private readonly string _name;
		private readonly object _value;
		private readonly string _description;
		private readonly Type _type;

		internal AdvancedPropertyInfo(string name, object value, string description, Type type)
		{
			_name = name;
			_value = value;
			_description = description;
			_type = type;
		}

		internal string Name => _name;
		internal object Value => _value;
		internal string Description => _description;
		internal Type Type => _type;
	}
}
