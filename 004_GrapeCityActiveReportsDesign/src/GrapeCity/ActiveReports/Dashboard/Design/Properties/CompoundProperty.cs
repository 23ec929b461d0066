using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
	/// <summary>
	/// The CompoundProperty class.
	/// </summary>
	internal class CompoundProperty : CustomProperty
	{
		/// <summary>
		/// The _field
		/// </summary>
		private readonly CompoundType _field;
		private string _defaultValue;

		protected CompoundProperty(string designerPropertyName, Attribute[] attributes, CompoundType field, Type propertyType)
			: base(designerPropertyName, attributes, propertyType)
		{
			_field = field;
		}

		/// <summary>
		/// Creates the specified designer property name.
		/// </summary>
		/// <param name="designerPropertyName">Name of the designer property.</param>
		/// <param name="field">The field.</param>
		/// <param name="attributes">The attributes.</param>
		public static CompoundProperty Create(string designerPropertyName, CompoundType field, params Attribute[] attributes)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field));
			}

			var list = attributes.ToList();

			// A DefaultValueAttribute is added only when the field has a default; otherwise
			// ShouldSerializeValue always returns false.
			if (field.DefaultValue != null)
			{
				list.Add(new DefaultValueAttribute(field.DefaultValue));
			}

			// Attributes declared on the compound type itself, such as its TypeConverter, are
			// merged in so the grid expands the property.
			var attributesList = field.GetType().GetCustomAttributes(true).Cast<Attribute>();
			list.AddRange(attributesList);
			return new CompoundProperty(designerPropertyName, list.ToArray(), field, field.GetType());
		}

		#region Properties

		private string DefaultValue
		{
			get
			{
				// Cached on first read; when no default attribute exists it stays null and the
				// lookup repeats on each call.
				if (_defaultValue == null)
				{
					var defaultAttribute = Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
					if (defaultAttribute != null)
						_defaultValue = Convert.ToString(defaultAttribute.Value);
				}

				return _defaultValue;
			}
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be reset to the default value.</param>
		public override void ResetValue(object component)
		{
			// Resetting the group resets every sub-property, not the compound object itself.
			foreach (PropertyDescriptor property in _field.CustomProperties.PropertyDescriptors)
			{
				property.ResetValue(component);
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the current value of the property on a component.
		/// </summary>
		/// <param name="component">The component with the property for which to retrieve the value.</param>
		/// <returns>
		/// The value of a property for a given component.
		/// </returns>
		public override object GetValue(object component)
		{
			// Always returns the same compound instance; edits happen through its sub-properties.
			return _field;
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be set.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object component, object value)
		{
			// do nothing
		}

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="component">The component with the property to be examined for persistence.</param>
		/// <returns>
		/// true if the property should be persisted; otherwise, false.
		/// </returns>
		public override bool ShouldSerializeValue(object component)
		{
			// Persisted when the current text of the group differs from the default text; e.g.
			// default "1, 2" against current "1, 3" returns true.
			return DefaultValue != null &&
				   DefaultValue != Converter.ConvertToString(null, CultureInfo.InvariantCulture, _field);
		}
		#endregion
	}

	/// <summary>
	/// The CompoundType abstract class.
	/// </summary>
	[TypeConverter(typeof(CompoundType.CompoundTypeConverter))]
	internal abstract class CompoundType
	{
		private readonly GrapeCity.ActiveReports.PageReportModel.CustomReportItem _reportItem;
		private readonly string _defaultValue;
		private readonly CustomPropertyCollection _properties;

		/// <summary>
		/// The CompoundTypeConverter class.
		/// </summary>
		internal class CompoundTypeConverter : ExpandableObjectConverter
		{
			/// <summary>
			/// Returns whether this object supports properties, using the specified context.
			/// </summary>
			/// <param name="context">Context.</param>
			/// <returns>Returns whether this object supports properties.</returns>
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			/// <summary>
			/// Returns a collection of properties for the type of array specified by the
			/// value parameter, using the specified context and attributes.
			/// </summary>
			/// <param name="context">Context.</param>
			/// <param name="value">Value.</param>
			/// <param name="attributes">Attributes.</param>
			/// <returns>Returns a collection of properties for the type of array.</returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Expands to the compound's own sub-property descriptors; any other value gets the
				// base behavior.
				if (value is CompoundType)
				{
					var control = (CompoundType)value;
					var properties = new List<PropertyDescriptor>();

					foreach (PropertyDescriptor descriptor in control.CustomProperties.PropertyDescriptors)
					{
						properties.Add(descriptor);
					}

					return new PropertyDescriptorCollection(properties.ToArray());
				}

				return base.GetProperties(context, value, attributes);
			}

			/// <summary>
			/// Converts the given value object to the specified type, using the specified context and culture information.
			/// </summary>
			/// <param name="context">context.</param>
			/// <param name="culture">culture.</param>
			/// <param name="value">value.</param>
			/// <param name="destinationType">destinationType.</param>
			/// <returns>Returns Converted type.</returns>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					if (culture == null)
					{
						culture = CultureInfo.CurrentUICulture;
					}

					// The separator follows the culture, e.g. ", " for en-US; with no culture the
					// current UI culture is used.
					string separator = culture.TextInfo.ListSeparator + " ";
					var stringBuilder = new StringBuilder();
					PropertyDescriptorCollection props = GetProperties(context, value);

					for (int i = 0; i < props.Count; i++)
					{
						object subValue = props[i].GetValue(value);

						// Null sub-values are skipped, and separators go only between written
						// values, so "a, , b" never appears.
						if (subValue != null)
						{
							if (stringBuilder.Length > 0)
								stringBuilder.Append(separator);

							stringBuilder.Append(props[i].Converter.ConvertToString(context, culture, subValue));
						}
					}

					return stringBuilder.ToString();
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Namewise serialization of compound types properties.
		/// </summary>
		/// <param name="stream">Stream.</param>
		public void Serialize(NameValueCollection stream)
		{
			foreach (PropertyDescriptor field in CustomProperties.PropertyDescriptors)
			{
				// Only non-default values are written, keeping the collection small; a nested
				// compound is written with the same rules.
				if (!field.ShouldSerializeValue(CustomReportItem))
					continue;

				object value = field.GetValue(CustomReportItem);

				// Only expression and nested compound values are stored; sub-properties of any
				// other type are never written.
				if (field.PropertyType == typeof(ExpressionInfo))
				{
					var expressionInfo = (ExpressionInfo)value;
					// Set replaces any earlier entry of the same name, so a repeated name keeps
					// the last value written.
					stream.Set(field.Name, expressionInfo.ToString());
				}
				else if (field.PropertyType.IsSubclassOf(typeof(CompoundType)))
				{
					((CompoundType)value).Serialize(stream);
				}
			}
		}

		/// <summary>
		/// Namewise deserialization of compound types properties.
		/// </summary>
		/// <param name="stream">Stream.</param>
		public void Deserialize(NameValueCollection stream)
		{
			foreach (PropertyDescriptor field in CustomProperties.PropertyDescriptors)
			{
				if (field.PropertyType == typeof(ExpressionInfo))
				{
					// A name absent from the collection leaves the current value as is rather than
					// resetting it.
					var prop = stream[field.Name];
					if (prop == null)
						continue;

					field.SetValue(CustomReportItem, ExpressionInfo.FromString(prop));
				}
				else if (field.PropertyType.IsSubclassOf(typeof(CompoundType)))
				{
					((CompoundType)field.GetValue(CustomReportItem)).Deserialize(stream);
				}
			}
		}

		/// <summary>
		/// Resets property values.
		/// </summary>
		public void ResetProperties()
		{
			foreach (PropertyDescriptor property in CustomProperties.PropertyDescriptors)
			{
				property.ResetValue(CustomReportItem);
			}
		}

		protected CompoundType(GrapeCity.ActiveReports.PageReportModel.CustomReportItem reportItem, string defaultValue)
		{
			if (reportItem == null)
			{
				throw new ArgumentNullException(nameof(reportItem));
			}
			_reportItem = reportItem;
			_defaultValue = defaultValue;
			_properties = new CustomPropertyCollection();
			// Called from the base constructor, so InitDefaultValues overrides run before derived
			// constructors and must not rely on their fields.
			ParseDefaultValue();
		}

		private void ParseDefaultValue()
		{
			// A null or empty default skips InitDefaultValues entirely.
			if (_defaultValue == null)
				return;

			if (_defaultValue.Length <= 0)
				return;

			// The default string is split on the invariant list separator, a comma, and each part
			// trimmed; e.g. "Arial, 10pt" gives "Arial" and "10pt".
			char separator = CultureInfo.InvariantCulture.TextInfo.ListSeparator[0];
			string[] defaultValues = _defaultValue.Split(separator).Select(str => str.Trim()).ToArray();

			InitDefaultValues(defaultValues);
		}

		/// <summary>
		/// Inits default values.
		/// </summary>
		/// <param name="defaultValues">DefaultValues.</param>
		protected abstract void InitDefaultValues(string[] defaultValues);

		#region Properties

		public GrapeCity.ActiveReports.PageReportModel.CustomReportItem CustomReportItem
		{
			get { return _reportItem; }
		}

		public string DefaultValue
		{
			get { return _defaultValue; }
		}

		public CustomPropertyCollection CustomProperties
		{
			get { return _properties; }
		}
		#endregion
	}
}
