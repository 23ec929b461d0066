/*
 * Builds the property list the designer shows when a child component is expanded.
 * ChildComponentTypeDescriptor wraps an existing descriptor and hands out a
 * ChildComponentTypeConverter that holds the converter it was given. That converter starts from
 * the base converter's properties. It adds a Modifiers entry when the context container is the
 * standard designer host, and adds a Name entry moved into the Design category when the list lacks
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	/// <summary>
	/// Type descriptor to represent an ActiveReports object with restricted design-time options.
	/// </summary>
	internal class ChildComponentTypeDescriptor : CustomTypeDescriptor
	{
		/// <summary>
		/// Converter captured by the provider and passed to each new converter, so the property
		/// lookup always starts from it.
		/// </summary>
		private TypeConverter _baseConverter;

		public ChildComponentTypeDescriptor(ICustomTypeDescriptor baseDescriptor, TypeConverter baseConverter)
			: base(baseDescriptor)
		{
			_baseConverter = baseConverter;
		}

		/// <summary>
		/// Gets the type converter for this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.ComponentModel.TypeConverter"/> for this instance.
		/// </returns>
		public override TypeConverter GetConverter()
		{
			// A new converter is made on each call; it holds no state beyond the base converter.
			return new ChildComponentTypeConverter(_baseConverter);
		}
	}

	internal class ChildComponentTypeConverter : ExpandableObjectConverter
	{
		private TypeConverter _baseConverter;

		public ChildComponentTypeConverter(TypeConverter baseConverter)
		{
			_baseConverter = baseConverter;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Properties come from the base converter rather than from ExpandableObjectConverter's
			// own reflection, so the base list is the starting point.
			var properties = _baseConverter.GetProperties(context, value, attributes);

			// if value is null just use default converter to handle it
			if (value == null)
				return properties;

			var props = (properties?.Cast<PropertyDescriptor>()) ?? Enumerable.Empty<PropertyDescriptor>();
			var propertyDescriptors = new List<PropertyDescriptor>(props);

			// The container type is matched by its full name as a string. For any other container,
			// or a null context, no Modifiers entry is added.
			if (context?.Container?.GetType().FullName == "System.ComponentModel.Design.DesignerHost")
			{
				var type = value.GetType();
				// Bound to the value's exact runtime type, so the descriptor returns null for
				// components of any other type.
				var accessModifiersDescriptor = new ModifiersPropertyDescriptor(type);
				propertyDescriptors.Add(accessModifiersDescriptor);
			}

			// Name is looked up on the value itself with ignoreCase true, while the check below
			// compares case-sensitively against "Name".
			var nameProperty = TypeDescriptor.GetProperties(value).Find("Name", true);
			if (nameProperty != null)
			{
				if (propertyDescriptors.All(p => p.Name != "Name"))
				{
					var nameAttributes = nameProperty.Attributes.Cast<Attribute>().ToList();
					nameAttributes.RemoveAll(a => a is CategoryAttribute);
					// Example: in the designer host a base list [Text, Size] becomes [Text, Size,
					// Modifiers, Name], with Name now shown under Design.
					nameAttributes.Add(new CategoryAttribute(CategoryAttribute.Design.Category));

					propertyDescriptors.Add(new WrappingPropertyDescriptor(nameProperty, nameAttributes.ToArray()));
				}
			}

			return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
		}
	}
}
