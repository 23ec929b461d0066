/*
 * Rewrites one entry of a designer's property-descriptor dictionary. The entry's attributes pass a
 * filter, any attribute whose exact type matches a new one is dropped, the new ones are appended,
 * and the entry is replaced by a freshly created descriptor. The two helpers differ only in the
 * filter: UpdatePropertyTypeConverter keeps everything, while ReplacePropertyAttributes keeps only
 * category, description and default-value attributes. A property name not in the dictionary is
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal static class ControlDesignersImpl
	{
		#region Methods

		internal static void UpdatePropertyTypeConverter(IDictionary attributes, string propertyName, Type converterType)
		{
			UpdatePropertyAttributes(attributes, propertyName, a => true, new TypeConverterAttribute(converterType));
		}

		internal static void ReplacePropertyAttributes(IDictionary attributes, string propertyName, params Attribute[] newAttributes)
		{
			// Example: existing Category, Browsable(true) and Editor with new
			// BrowsableAttribute.No gives Category plus Browsable(false); Browsable goes by type
			// match, Editor by the filter.
			UpdatePropertyAttributes(attributes, propertyName, a => a is CategoryAttribute || a is DescriptionAttribute || a is DefaultValueAttribute, newAttributes);
		}

		internal static void UpdatePropertyAttributes(IDictionary attributes, string propertyName, Predicate<Attribute> attributesFilterIn, params Attribute[] newAttributes)
		{
			if (!attributes.Contains(propertyName))
				return;

			// Keeps the old descriptor's component type as the owner of the new one.
			var propertyType = ((PropertyDescriptor)attributes[propertyName]).ComponentType;

			UpdatePropertyAttributes(attributes, propertyName, propertyType, attributesFilterIn, newAttributes);
		}

		internal static void UpdatePropertyAttributes(IDictionary attributes, string propertyName, Type ownerType, Predicate<Attribute> attributesFilterIn, params Attribute[] newAttributes)
		{
			if (!attributes.Contains(propertyName))
				return;

			attributesFilterIn = attributesFilterIn ?? (a => true);
			IList<Type> attributeTypes = Array.ConvertAll(newAttributes, i => i.GetType());

			PropertyDescriptor propertyDescriptor = (PropertyDescriptor)attributes[propertyName];
			var finalAttributes = propertyDescriptor.Attributes.Cast<Attribute>().Where(k => !attributeTypes.Contains(k.GetType()) && attributesFilterIn(k)).ToList();
			if (newAttributes != null)
			{
				finalAttributes.AddRange(newAttributes);
			}

			attributes.Remove(propertyName);
			attributes[propertyName] = TypeDescriptor.CreateProperty(ownerType, propertyName, propertyDescriptor.PropertyType, finalAttributes.ToArray());
		}

		#endregion
	}
}
