/*
 * Rewrites property descriptors in a designer's property dictionary. Each helper ends in the same
 * core routine. It drops attributes whose exact type matches a replacement or that fail a keep
 * filter, appends the replacements, and puts back a new descriptor built with
 * TypeDescriptor.CreateProperty under the same name. A property missing from the dictionary is
 * left untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal static class ControlDesignersImpl
	{
		internal static void UpdatePropertyTypeConverter(IDictionary attributes, string property, Type converterType)
		{
			UpdatePropertyAttributes(attributes, property,
				(Attribute attr) => true,
				new TypeConverterAttribute(converterType));
		}

		/// <summary>
		/// The filter keeps only category, description and default-value attributes. Every other
		/// attribute on the old descriptor is lost unless it is passed in replaceWith. For example,
		/// replacing with a Browsable attribute also discards any TypeConverter or Editor attribute
		/// the property had.
		/// </summary>
		internal static void ReplacePropertyAttributes(IDictionary attributes, string property, params Attribute[] replaceWith)
		{
			UpdatePropertyAttributes(attributes, property,
				(Attribute attr) => attr is CategoryAttribute || attr is DescriptionAttribute || attr is DefaultValueAttribute,
				replaceWith);
		}

		internal static void UpdatePropertyAttributes(IDictionary attributes, string property, Predicate<Attribute> attributesFilterIn, params Attribute[] replaceWith)
		{
			if (!attributes.Contains(property))
				return;
			// The new descriptor gets the old descriptor's component type, so it still reads the
			// property from the same type.
			var propertType = ((PropertyDescriptor)attributes[property]).ComponentType;
			UpdatePropertyAttributes(attributes, property, propertType, attributesFilterIn, replaceWith);
		}

		internal static void UpdatePropertyAttributes(IDictionary attributes, string property, Type propertType, Predicate<Attribute> attributesFilterIn, params Attribute[] replaceWith)
		{
			attributesFilterIn = attributesFilterIn ?? ((attr) => true);
			if (!attributes.Contains(property))
				return;
			var attributeTypes = Array.ConvertAll(replaceWith, attr => attr.GetType());
			var descriptor = (PropertyDescriptor)attributes[property];
			// Matching is by exact runtime type, so a subclass of a replacement attribute is not
			// removed by it.
			var newAttributes = descriptor.Attributes.Cast<Attribute>().Where(attr => !attributeTypes.Contains(attr.GetType()) && attributesFilterIn(attr)).ToList();
			if (replaceWith != null)
				newAttributes.AddRange(replaceWith);
			attributes.Remove(property);
			attributes[property] = TypeDescriptor.CreateProperty(propertType, property, descriptor.PropertyType, newAttributes.ToArray());
		}
	}
}
