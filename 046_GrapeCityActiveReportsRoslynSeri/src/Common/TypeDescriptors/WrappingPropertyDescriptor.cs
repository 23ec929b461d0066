/*
 * Wraps an existing property descriptor to replace its attributes. Value access, type information
 * and serialization decisions are forwarded unchanged to the wrapped descriptor.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	/// <summary>
	/// Used to add/override specific attributes on an existing property descriptor
	/// </summary>
	internal class WrappingPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor _prop;
		/// <summary>
		/// Reported as-is by Attributes, so the wrapped descriptor's own attributes appear only if
		/// the caller included them. ChildComponentTypeConverter does include them when it copies
		/// Name's attributes with the category swapped.
		/// </summary>
		private Attribute[] _attribs;

		public WrappingPropertyDescriptor(PropertyDescriptor prop, Attribute[] attribs)
			: base(prop, attribs)
		{
			_prop = prop;
			_attribs = attribs;
		}

		/// <summary>
		/// A new collection is built from the stored array on each read.
		/// </summary>
		public override AttributeCollection Attributes => new AttributeCollection(_attribs);

		public override Type ComponentType => _prop.ComponentType;

		public override bool IsReadOnly => _prop.IsReadOnly;

		public override Type PropertyType => _prop.PropertyType;

		public override bool CanResetValue(object component)
		{
			return _prop.CanResetValue(component);
		}

		public override object GetValue(object component)
		{
			// Reads and writes go to the wrapped descriptor, so its behavior for the component
			// stays in force.
			return _prop.GetValue(component);
		}

		public override void ResetValue(object component)
		{
			_prop.ResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			_prop.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return _prop.ShouldSerializeValue(component);
		}
	}
}
