/*
 * Converts corner radius settings to and from text and designer code for a property grid. The text
 * holds five list-separated numbers, Default then TopLeft, TopRight, BottomLeft and BottomRight,
 * optionally followed by a unit symbol. The two subclasses set that symbol to percent or points,
 * with default radii of 10 and 0. ConvertTo reads the five members by name through a reflection
 * wrapper, and GetProperties and CreateInstance let the grid edit them one by one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Controls;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// For 'CornersRadiusPercent' type.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CornersRadiusConverterPercent : CornersRadiusConverter
	{
		/// <inheritdoc />
		protected override string GetUnitSymbol()
		{
			return "%";
		}

		/// <inheritdoc />
		protected override float GetDefaultValue()
		{
			return 10;
		}
	}

	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CornersRadiusConverterPoint : CornersRadiusConverter
	{
		/// <inheritdoc />
		protected override string GetUnitSymbol()
		{
			return "pt";
		}

		/// <inheritdoc />
		protected override float GetDefaultValue()
		{
			return 0;
		}
	}

	/// <summary>
	/// Converts <see cref="GrapeCity.ActiveReports.Controls.CornersRadius" /> for property grid
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CornersRadiusConverter : TypeConverter
	{
		/// <summary>
		/// ConvertFrom cuts the text at this symbol and ConvertTo appends it; empty means no unit.
		/// </summary>
		protected virtual string GetUnitSymbol()
		{
			return string.Empty;
		}

		/// <summary>
		/// Used when the first entry is empty or fails to parse.
		/// </summary>
		protected virtual float GetDefaultValue()
		{
			return 0;
		}

		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}


		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <inheritdoc />
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var cornersStr = value as string;
			if (cornersStr == null)
			{
				return base.ConvertFrom(context, culture, value);
			}

			cornersStr = cornersStr.Trim();
			if (cornersStr.Length == 0)
			{
				// Blank text means no value rather than an error.
				return null;
			}

			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			var unitSymbol = GetUnitSymbol();

			if (!String.IsNullOrEmpty(unitSymbol))
			{
				// Everything from the first occurrence of the symbol onward is dropped, so 10; 5;
				// ; ; 3% becomes 10; 5; ; ; 3, and text that is only the symbol gives null.
				var index = cornersStr.IndexOf(unitSymbol, StringComparison.Ordinal);
				if (index != -1)
				{
					cornersStr = cornersStr.Substring(0, index);
					if (cornersStr == string.Empty)
					{
						return null;
					}
				}
			}

			// Only the first character of the culture's list separator splits the text; the space
			// that ConvertTo writes after it is trimmed from each piece.
			var separator = culture.TextInfo.ListSeparator[0];

			var radiusStrings = cornersStr.Split(separator).Select(substr => substr.Trim()).ToArray();
			var radii = new float?[radiusStrings.Length];
			var floatConverter = TypeDescriptor.GetConverter(typeof(float));

			for (var i = 0; i < radii.Length; i++)
			{
				try
				{
					// An empty piece is an unset corner. A piece that fails to parse becomes the
					// default value in the first slot and null in a corner slot.
					radii[i] = string.IsNullOrEmpty(radiusStrings[i])
						? (float?)null
						: (float?)floatConverter.ConvertFromString(context, culture, radiusStrings[i]);
				}
				catch (Exception)
				{
					radii[i] = i != 0
						? (float?)null
						: GetDefaultValue();
				}
			}


			// The count is checked only after parsing, so four or six pieces throw even when every
			// number is valid.
			if (radii.Length != 5)
			{
				throw new ArgumentException("Cannot convert from " + cornersStr + " to CornersRadius", "value");
			}

			// With an en-US separator, 10, 2.5, , , splits into five pieces and gives Default 10,
			// TopLeft 2.5 and three unset corners.
			var cr = new CornersRadius
			{
				Default = radii[0] ?? GetDefaultValue(),
				TopLeft = radii[1],
				TopRight = radii[2],
				BottomLeft = radii[3],
				BottomRight = radii[4],
			};

			return cr;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException();
			}

			if (val == null)
			{
				return base.ConvertTo(context, culture, val, destinationType);
			}

			// The wrapper reads members by name, so val need not be a CornersRadius instance.
			var v = new CornersRadiusWrapper(val);

			if (destinationType == typeof(string))
			{
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}

				// Unset corners format as empty text and numbers keep at most two decimals. Under
				// en-US, points with Default 10 and TopLeft 2.345 give 10, 2.35, , , pt, which
				// ConvertFrom reads back as five pieces.
				var separator = culture.TextInfo.ListSeparator + " ";
				return String.Format(culture, "{1:0.##}{0}{2:0.##}{0}{3:0.##}{0}{4:0.##}{0}{5:0.##}" + GetUnitSymbol(), separator, v.Default, v.TopLeft, v.TopRight, v.BottomLeft, v.BottomRight);
			}

			if (destinationType == typeof(InstanceDescriptor))
			{
				var t = v;
				// Describes the value as a call to the five-argument constructor for designer
				// serialization; if that constructor is not found, the base conversion runs.
				var constructorInfo = typeof(CornersRadius).GetConstructor(new[]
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
						t.Default,
						t.TopLeft,
						t.TopRight,
						t.BottomLeft,
						t.BottomRight,
					};

					return new InstanceDescriptor(constructorInfo, args);
				}
			}

			return base.ConvertTo(context, culture, val, destinationType);
		}

		/// <inheritdoc />
		public override bool GetPropertiesSupported(ITypeDescriptorContext aContext)
		{
			return true;
		}

		/// <inheritdoc />
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Builds a new value from the grid's edited sub-properties, each read by name from the
			// dictionary.
			return new CornersRadius()
			{
				Default = (float?)propertyValues["Default"],
				TopLeft = (float?)propertyValues["TopLeft"],
				TopRight = (float?)propertyValues["TopRight"],
				BottomRight = (float?)propertyValues["BottomRight"],
				BottomLeft = (float?)propertyValues["BottomLeft"]
			};
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] array)
		{
			// Fixed order so the grid lists the sub-properties in the same order as the text form.
			return TypeDescriptor.GetProperties(value)
					.Sort(new[] { "Default", "TopLeft", "TopRight", "BottomLeft", "BottomRight" });
		}

		private class CornersRadiusWrapper
		{
			private readonly object _wrapper;

			public CornersRadiusWrapper(object wrapper)
			{
				_wrapper = wrapper;
			}

			public float? Default
			{
				get
				{
					var cr = new CornersRadius();
					// The lambda only names the member through its expression tree; the captured
					// instance is never read.
					return GetPropertyValue(_wrapper, (CornersRadius _) => cr.Default);
				}
			}

			public float? TopLeft
			{
				get
				{
					var cr = new CornersRadius();
					return GetPropertyValue(_wrapper, (CornersRadius _) => cr.TopLeft);
				}
			}

			public float? TopRight
			{
				get
				{
					var cr = new CornersRadius();
					return GetPropertyValue(_wrapper, (CornersRadius _) => cr.TopRight);
				}
			}

			public float? BottomRight
			{
				get
				{
					var cr = new CornersRadius();
					return GetPropertyValue(_wrapper, (CornersRadius _) => cr.BottomRight);
				}
			}

			public float? BottomLeft
			{
				get
				{
					var cr = new CornersRadius();
					return GetPropertyValue(_wrapper, (CornersRadius _) => cr.BottomLeft);
				}
			}

			/// <summary>
			/// Returns null when the component is null, when the lambda body is not a property
			/// access, or when the component has no public property of that name.
			/// </summary>
			private static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
			{
				if (component == null)
					return default(TProperty);

				var info = GetPropertyInfo(component, propertyLambda);
				return info != null ? (TProperty)info.GetValue(component) : default(TProperty);
			}

			private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
			{
				var memberExpression = propertyLambda.Body as MemberExpression;
				if (memberExpression == null)
					return null;

				var propertyInfo = memberExpression.Member as PropertyInfo;
				if (propertyInfo == null)
					return null;

				// The lookup uses the component's runtime type, so any object with matching
				// property names works.
				return component.GetType().GetProperty(propertyInfo.Name);
			}
		}
	}
}
