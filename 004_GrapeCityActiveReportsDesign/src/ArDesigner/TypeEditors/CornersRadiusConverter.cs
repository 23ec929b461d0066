/*
 * Converts corner radius values between a five-part text form, an InstanceDescriptor for code
 * generation, and a property dictionary. The text form lists Default, TopLeft, TopRight,
 * BottomLeft and BottomRight, in that order, separated by the culture's list separator. A unit
 * symbol may follow the last value. The unit symbol and the fallback default are virtual hooks;
 * the percent and point subclasses override both. Reading values back out goes through a
 * reflection wrapper, so the converted object is read by property name rather than by its static
 * type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Converts the <see cref="GrapeCity.ActiveReports.Controls.CornersRadius"/> object to and from its string and InstanceDescriptor forms.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class CornersRadiusConverter : TypeConverter
	{
		/// <summary>
		/// Represents the wrapper class for the <see cref="T:GrapeCity.ActiveReports.Controls.CornersRadius"/>
		/// </summary>
		private class CornersRadiusWrapper
		{
			/// <summary>
			/// Any object is accepted; properties it lacks simply read as null.
			/// </summary>
			private readonly object _wrapper;

			public CornersRadiusWrapper(object wrapper)
			{
				_wrapper = wrapper;
			}

			public float? Default => GetPropertyValue(_wrapper, (CornersRadius cr) => cr.Default);

			public float? TopLeft => GetPropertyValue(_wrapper, (CornersRadius cr) => cr.TopLeft);

			public float? TopRight => GetPropertyValue(_wrapper, (CornersRadius cr) => cr.TopRight);

			public float? BottomRight => GetPropertyValue(_wrapper, (CornersRadius cr) => cr.BottomRight);

			public float? BottomLeft => GetPropertyValue(_wrapper, (CornersRadius cr) => cr.BottomLeft);

			/// <summary>
			/// Takes the property name from the lambda, looks up a property with that name on the
			/// component's runtime type, and casts its value. Returns default (null for float?) for
			/// a null component or a missing property.
			/// </summary>
			private static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
			{
				if (component == null)
					return default(TProperty);

				var propertyInfo = GetPropertyInfo(component, propertyLambda);

				if (propertyInfo != null)
				{
					var value = propertyInfo.GetValue(component);
					return (TProperty)value;
				}

				return default(TProperty);
			}

			/// <summary>
			/// Only a lambda whose body is a plain property access yields a name. Any other
			/// expression yields null, which GetPropertyValue treats as a missing property.
			/// </summary>
			private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
			{
				var member = propertyLambda.Body as MemberExpression;
				PropertyInfo propertyInfo = member?.Member as PropertyInfo;

				if (propertyInfo == null)
					return null;

				return component.GetType().GetProperty(propertyInfo.Name);
			}
		}

		/// <summary>
		/// Gets the symbol that is used to single length unit representing.
		/// </summary>
		protected virtual string GetUnitSymbol()
		{
			// An empty symbol makes ConvertFrom skip unit stripping and ConvertTo append nothing.
			return string.Empty;
		}

		/// <summary>
		/// Gets the default value used when the default radius is missing or cannot be parsed.
		/// </summary>
		protected virtual float GetDefaultValue()
		{
			return 0;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return ((sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType));
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return ((destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType));
		}
		/// <summary>
		/// Modifies the value string, splitting up the five parts into seperate strings
		/// separated by the culture's list separator.
		/// An invalid default value turns into the default value; other invalid values turn into no value.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string str))
			{
				return base.ConvertFrom(context, culture, value);
			}

			str = str.Trim();
			// A blank string converts to null rather than to a CornersRadius.
			if (str.Length == 0)
			{
				return null;
			}

			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			var unitSymbol = GetUnitSymbol();

			if (!string.IsNullOrEmpty(unitSymbol))
			{
				// Cuts at the first occurrence of the symbol and drops everything after it. A
				// string made of only the symbol gives null.
				var index = str.IndexOf(unitSymbol, StringComparison.Ordinal);
				if (index != -1)
				{
					str = str.Substring(0, index);
					if (str == string.Empty)
					{
						return null;
					}
				}
			}


			// Only the first character of the list separator is used for splitting, while
			// ConvertTo writes the whole separator plus a space. Trimming each part absorbs that
			// space.
			char listSeparator = culture.TextInfo.ListSeparator[0];

			var splitResult = str.Split(listSeparator).Select(substr => substr.Trim()).ToArray();
			var f3Array = new float?[splitResult.Length];
			var converter = TypeDescriptor.GetConverter(typeof(float));

			for (var i = 0; i < f3Array.Length; i++)
			{
				try
				{
					// Empty parts become null, meaning that corner has no value of its own.
					f3Array[i] = string.IsNullOrEmpty(splitResult[i])? null : (float?)converter.ConvertFromString(context, culture, splitResult[i]);
				}
				catch (Exception)
				{
					// An unparseable first part falls back to GetDefaultValue (10 for percent).
					// Unparseable corner parts become null.
					f3Array[i] = (i == 0) ? GetDefaultValue() : null;
				}
			}

			// The part count is checked only after parsing, so four or six parts still throw even
			// when every part parsed.
			if (f3Array.Length != 5)
			{
				throw new ArgumentException("Cannot convert from " + str + " to CornersRadius", nameof(value));
			}

			// With a comma separator and the percent converter, "5, 1, , 3, 4%" gives Default 5,
			// TopLeft 1, TopRight null, BottomLeft 3 and BottomRight 4.
			var cornersRadius = new CornersRadius
			{
				Default = f3Array[0] ?? GetDefaultValue(),
				TopLeft = f3Array[1],
				TopRight = f3Array[2],
				BottomLeft = f3Array[3],
				BottomRight = f3Array[4]
			};
			return cornersRadius;
		}

		/// <summary>
		/// Converts a CornersRadius to a string or to the InstanceDescriptor object.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentNullException();

			if (val == null)
				return base.ConvertTo(context, culture, val, destinationType);

			var wrapper = new CornersRadiusWrapper(val);

			if (destinationType == typeof(string))
			{
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}

				var separator = culture.TextInfo.ListSeparator + " ";

				// The values are written in the same order ConvertFrom reads them. Nulls format as
				// empty and "0.##" rounds to two decimals, so Default 5 and TopLeft 1.234 start as
				// "5, 1.23, ". The unit symbol is appended once at the end.
				return string.Format(culture, "{1:0.##}{0}{2:0.##}{0}{3:0.##}{0}{4:0.##}{0}{5:0.##}" + GetUnitSymbol(),
					separator, wrapper.Default, wrapper.TopLeft, wrapper.TopRight, wrapper.BottomLeft, wrapper.BottomRight);
			}

			if (destinationType.Equals(typeof(InstanceDescriptor)))
			{
				// The constructor is found by its signature: a float default followed by four
				// nullable corners. If no constructor matches, the code falls through to the base
				// conversion.
				var constructorInfo = typeof(CornersRadius).GetConstructor(
					new[]
					{
						typeof(float),
						typeof(float?),
						typeof(float?),
						typeof(float?),
						typeof(float?)
					});

				if (constructorInfo != null)
				{
					object[] args =
					{
						wrapper.Default,
						wrapper.TopLeft,
						wrapper.TopRight,
						wrapper.BottomLeft,
						wrapper.BottomRight,
					};
					return new InstanceDescriptor(constructorInfo, args);
				}
			}

			return base.ConvertTo(context, culture, val, destinationType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext aContext)
		{
			return true;
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Creates an instance of the CornersRadius object using the IDictionary
		/// so that consistency exists when creating other instance objects.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new CornersRadius
			{
				Default = (float?)propertyValues["Default"],
				TopLeft = (float?)propertyValues["TopLeft"],
				TopRight = (float?)propertyValues["TopRight"],
				BottomRight = (float?)propertyValues["BottomRight"],
				BottomLeft = (float?) propertyValues["BottomLeft"]
			};
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] array)
		{
			// Sorts the properties into the same order as the text form, so property grids and
			// strings agree.
			return TypeDescriptor.GetProperties(value).
				Sort(new[] { "Default", "TopLeft", "TopRight", "BottomLeft", "BottomRight" });
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CornersRadiusConverterPercent : CornersRadiusConverter
	{
		protected override string GetUnitSymbol()
		{
			return @"%";
		}

		protected override float GetDefaultValue()
		{
			// Percent radii fall back to 10 when the default part is empty or unparseable. Point
			// radii fall back to 0.
			return (float)10.0;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CornersRadiusConverterPoint : CornersRadiusConverter
	{
		protected override string GetUnitSymbol()
		{
			return "pt";
		}

		protected override float GetDefaultValue()
		{
			return (float)0;
		}
	}
}
