using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// A class which is responsible for Percent serialization of CornersRadius property.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CornersRadiusConverterPercent : CornersRadiusConverter
	{
		/// <summary>
		/// Percent use the "%" unit symbol in serialization.
		/// </summary>
		/// <returns>"%" symbol</returns>
		protected override string GetUnitSymbol()
		{
			// The symbol is appended on output and stripped on input, e.g. "10, , , , %".
			return "%";
		}

		/// <summary>
		/// Gets a default value of CornersRadius that will be used if parsing filed.
		/// For percent it is 10%.
		/// </summary>
		/// <returns>their default value</returns>
		protected override float GetDefaultValue()
		{
			// 10 is used when the first (Default) entry cannot be parsed or is empty.
			return 10f;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CornersRadiusConverterPoint : CornersRadiusConverter
	{
		/// <summary>
		/// Points use the "pt" unit symbol in serialization.
		/// </summary>
		/// <returns>"pt" symbol</returns>
		protected override string GetUnitSymbol()
		{
			return "pt";
		}

		/// <summary>
		/// Gets a default value of CornersRadius that will be used if parsing filed.
		/// For point it is 0pt.
		/// </summary>
		/// <returns>0</returns>
		protected override float GetDefaultValue()
		{
			// 0 is used when the first (Default) entry cannot be parsed or is empty.
			return 0f;
		}
	}

	/// <summary>
	/// A class which is responsible for CornersRadius property serialization.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class CornersRadiusConverter : TypeConverter
	{
		/// <summary>
		/// Gets a string value that contain symbol of unit (for points - pt, for percent - %).
		/// </summary>
		/// <returns>Unit symbols</returns>
		protected virtual string GetUnitSymbol()
		{
			return string.Empty;
		}

		/// <summary>
		/// Gets a default value of CornersRadius that will be used if parsing filed.
		/// </summary>
		/// <returns>their default value</returns>
		protected virtual float GetDefaultValue()
		{
			return 0;
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert from the given source type.
		/// </summary>
		/// <param name="context">The TypeDescriptor of the current object being converted.</param>
		/// <param name="sourceType">The type to convert from.</param>
		/// <returns>True for strings or whatever the base converter supports.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
		/// </summary>
		/// <param name="context">The Context in which CornersRadius object is to be converted.</param>
		/// <param name="destinationType">Destination type of source object.</param>
		/// <returns>Status indicating whether this converter can convert an object to the given destination type using the context.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Reports InstanceDescriptor support so code serialization can emit a constructor
			// call.
			return destinationType == typeof (InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts a string to a CornersRadius value.
		/// </summary>
		/// <param name="context">Context information to converts the property.</param>
		/// <param name="culture">Mentions Culture that is current.</param>
		/// <param name="value">The string value to be converted.</param>
		/// <returns>A object which contains the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string stringValue))
				return base.ConvertFrom(context, culture, value);

			// Blank input means no value and yields null.
			stringValue = stringValue.Trim();
			if (stringValue.Length == 0)
			{
				return null;
			}

			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			// Only the first character of the culture's list separator splits the entries. For a
			// "," separator, "5, 1, , 2, 3" gives five entries.
			char separator = culture.TextInfo.ListSeparator[0];
			string str = GetUnitSymbol();

			if (!string.IsNullOrEmpty(str))
			{
				// Only the text before the first unit symbol is kept; anything after it is
				// dropped. A string that is just the symbol yields null.
				int index = stringValue.IndexOf(str, StringComparison.Ordinal);
				if (index != -1)
				{
					stringValue = stringValue.Substring(0, index);

					if (stringValue == string.Empty)
					{
						return null;
					}
				}
			}
			else if (str.Length > 0)
			{
				stringValue = stringValue.Replace(str, "");
			}
			
			// Empty entries stay as null corners, so "10, , , , " parses into Default 10 with all
			// four corners unset.
			var array = stringValue.Split(separator).Select(cs => cs.Trim()).ToArray();
			var floatNullableArray = new float?[array.Length];
			var floatConverter = TypeDescriptor.GetConverter(typeof(float));
			for (var i = 0; i < floatNullableArray.Length; i++)
			{
				try
				{
					floatNullableArray[i] = String.IsNullOrEmpty(array[i])
						? (float?)null
						: (float)(floatConverter.ConvertFromString(context, culture, array[i]));
				}
				catch (Exception)
				{
					// An unparsable Default falls back to GetDefaultValue(). An unparsable corner
					// becomes null, meaning that corner is not set.
					floatNullableArray[i] = (i == 0) ? GetDefaultValue() : (float?)null;
				}
			}
			// Exactly five entries are required: Default, TopLeft, TopRight, BottomLeft,
			// BottomRight. The count is checked only after every entry has been parsed.
			if (floatNullableArray.Length != 5)
			{
				throw new ArgumentException("Cannot convert from " + stringValue + " to CornersRadius", "value");
			}

			var result = new CornersRadius
			{
				Default = floatNullableArray[0] ?? GetDefaultValue(),
				TopLeft = floatNullableArray[1],
				TopRight = floatNullableArray[2],
				BottomLeft = floatNullableArray[3],
				BottomRight = floatNullableArray[4]
			};

			return result;
			
		}

		/// <summary>
		/// Converts the CornersRadius property to the specified destination type.
		/// </summary>
		/// <param name="context">Context information while converting.</param>
		/// <param name="culture">Mentions the current culture.</param>
		/// <param name="value">object to be converted.</param>
		/// <param name="destinationType">destination type.</param>
		/// <returns>An object which contains the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException();
			}
			if (value == null)
				return base.ConvertTo(context, culture, value, destinationType);
			var cornersRadiusWrapper = new CornersRadiusWrapper(value);

			if (destinationType == typeof(string))
			{
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}
				// Entries are joined with the culture's list separator plus a space, which
				// ConvertFrom trims away again.
				string sep = culture.TextInfo.ListSeparator + " ";
				// Each value is formatted with up to two decimals and null corners print as empty.
				// For example, Default 10 with no corners gives "10, , , , %", and 1.239 prints as
				// 1.24.
				return string.Format(
					culture, "{1:0.##}{0}{2:0.##}{0}{3:0.##}{0}{4:0.##}{0}{5:0.##}" + GetUnitSymbol(),
					sep,
					cornersRadiusWrapper.Default,
					cornersRadiusWrapper.TopLeft,
					cornersRadiusWrapper.TopRight,
					cornersRadiusWrapper.BottomLeft,
					cornersRadiusWrapper.BottomRight
				);
			}
			if (destinationType == typeof(InstanceDescriptor))
			{
				// The constructor's argument order must match the values array below: Default
				// first, then the corners.
				var constructor = typeof(CornersRadius).GetConstructor(
					new[] { typeof(float), typeof(float?), typeof(float?), typeof(float?), typeof(float?) });
				if (constructor != null)
				{
					var values = new object[]
					{
						cornersRadiusWrapper.Default,
						cornersRadiusWrapper.TopLeft,
						cornersRadiusWrapper.TopRight,
						cornersRadiusWrapper.BottomLeft,
						cornersRadiusWrapper.BottomRight
					};
					return new InstanceDescriptor(constructor, values);
				}
			}
			// Also reached when the five-argument constructor is not found, so InstanceDescriptor
			// output then depends on the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		///  Gets a value indicating that the CornersRadius type supports properties.
		/// </summary>
		/// <param name="context">property descriptor.</param>
		/// <returns>whether the property is supported or not.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		///  Gets a value indicating that an instance of CornersRadius type can be created from property values.
		/// </summary>
		/// <param name="context">context in which data sources to be used.</param>
		/// <returns>whether the instance can be created or not.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Creates the instance of CornersRadius type.
		/// </summary>
		/// <param name="context">The context in which the data can be derived.</param>
		/// <param name="propertyValues">The property values for the CornersRadius structure.</param>
		/// <returns>An object which represents CornersRadius type.</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The dictionary holds the sub-property values edited in the grid. Each is cast to
			// float?, so a missing key yields null for that corner.
			return new CornersRadius
			{
				Default = (float?)propertyValues["Default"],
				TopLeft = (float?)propertyValues["TopLeft"],
				TopRight = (float?)propertyValues["TopRight"],
				BottomRight = (float?)propertyValues["BottomRight"],
				BottomLeft = (float?)propertyValues["BottomLeft"]
			};
		}

		/// <summary>
		/// Gets the properties of the corners radius.
		/// </summary>
		/// <param name="context">The context of the property.</param>
		/// <param name="value">The value whose properties are returned.</param>
		/// <param name="attributes">The attributes used as a filter.</param>
		/// <returns>Collection of the sorted properties.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Sorting fixes the grid order so it matches the order of the string form.
			return TypeDescriptor.GetProperties(value).Sort((new[] { "Default", "TopLeft", "TopRight", "BottomLeft", "BottomRight" }));
		}

		/// <summary>
		/// Properties are read by name from the value's runtime type. A value without a matching
		/// property yields null for that corner instead of failing.
		/// </summary>
		private class CornersRadiusWrapper
		{
			private readonly object _wrapper;

			public CornersRadiusWrapper(object value)
			{
				_wrapper = value;
			}

			public float? Default => GetPropertyValue<CornersRadius, float?>(_wrapper, cr => cr.Default);
			public float? TopLeft => GetPropertyValue<CornersRadius, float?>(_wrapper, cr => cr.TopLeft);
			public float? TopRight => GetPropertyValue<CornersRadius, float?>(_wrapper, cr => cr.TopRight);
			public float? BottomRight => GetPropertyValue<CornersRadius, float?>(_wrapper, cr => cr.BottomRight);
			public float? BottomLeft => GetPropertyValue<CornersRadius, float?>(_wrapper, cr => cr.BottomLeft);

			private static TProperty GetPropertyValue<TSource, TProperty>(object source, Expression<Func<TSource, TProperty>> expression)
			{
				if (source != null)
				{
					PropertyInfo propertyInfo = GetPropertyInfo(source, expression);
					if (propertyInfo != null)
					{
						return (TProperty)propertyInfo.GetValue(source);
					}
				}

				return default;
			}

			private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object source, Expression<Func<TSource, TProperty>> expression)
			{
				if (!(expression.Body is MemberExpression memberExpression))
				{
					return null;
				}

				if (!(memberExpression.Member is PropertyInfo origPropInfo))
				{
					return null;
				}

				// Only the member name from the expression is used. The property is looked up
				// again on the actual object, not on CornersRadius.
				return source.GetType().GetProperty(origPropInfo.Name);
			}
		}
	}
}
