/*
 * Wraps a style property's converter and forwards real conversions to a lazily created TConverter.
 * Parsing turns blank or empty-expression text into the property's DefaultValueAttribute value,
 * and gives designer results the site of the designer the property currently holds. Formatting to
 * string asks the style converter for each selected instance and shows text only when all of them
 * agree.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class StyleConverterProxy<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		private readonly System.ComponentModel.TypeConverter _styleTypeConverter;

		/// <summary>
		/// Created on first use by GetRealTypeConverter and reused afterwards, so the first
		/// context's property type fixes an EnumConverter-based instance.
		/// </summary>
		private System.ComponentModel.TypeConverter _realTypeConverter;

		public StyleConverterProxy(System.ComponentModel.TypeConverter styleTypeConverter)
		{
			if (styleTypeConverter == null)
			{
				throw new ArgumentNullException(nameof(styleTypeConverter));
			}
			_styleTypeConverter = styleTypeConverter;
		}

		public object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Non-string input returns null; the trimmed text is used only for the empty checks,
			// and the original value goes to the real converter.
			string stringValue = value is string ? (value as string).Trim() : null;
			if (stringValue == null)
			{
				return null;
			}

			object result;
			if (string.IsNullOrEmpty(stringValue) || DesignerHelpers.IsEmptyExpression(Enterprise.Data.Expressions.ExpressionInfo.FromString(stringValue)))
			{
				result = _styleTypeConverter.GetDefaultValue(context);
			}
			else
			{
				result = GetRealTypeConverter(context).ConvertFrom(context, culture, value);
			}
			SetSiteToInstance(context, result as DdrDesigner.Designers.ItemDesignerBase);
			return result;
		}

		public object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (context == null || destinationType != typeof(string))
			{
				return GetRealTypeConverter(context).ConvertTo(context, culture, value, destinationType);
			}

			string result = null;
			// With several components selected, Instance is an array, and text is kept only while
			// every item yields the same non-null string. Example: "Solid" twice shows "Solid",
			// while "Solid" and "Dashed" give null.
			foreach (var item in context.Instance is Array ? context.Instance as Array : new[] { context.Instance })
			{
				var stringResult = (_styleTypeConverter as ITypeConverterBridge).ConvertToString(context, item, culture, value);
				if (stringResult == null || (result != null && !result.Equals(stringResult)))
				{
					result = null;
					break;
				}
				result = stringResult;
			}
			return result;
		}

		public System.ComponentModel.TypeConverter GetRealTypeConverter(System.ComponentModel.ITypeDescriptorContext context)
		{
			if (_realTypeConverter != null)
			{
				return _realTypeConverter;
			}
			var type = typeof(TConverter);
			// Subclasses of EnumConverter take the enum type in their constructor, read here from
			// the property descriptor.
			if (type.IsSubclassOf(typeof(System.ComponentModel.EnumConverter)))
			{
				_realTypeConverter = (System.ComponentModel.TypeConverter)Activator.CreateInstance(type, new object[] { context.PropertyDescriptor.PropertyType });
			}
			else
			{
				_realTypeConverter = (System.ComponentModel.TypeConverter)Activator.CreateInstance(type);
			}
			return _realTypeConverter;
		}

		public static void SetSiteToInstance(System.ComponentModel.ITypeDescriptorContext context, DdrDesigner.Designers.ItemDesignerBase value)
		{
			if (value == null)
			{
				return;
			}

			DdrDesigner.Designers.ItemDesignerBase designer = null;
			if (context.Instance != null)
			{
				if (context.PropertyDescriptor != null)
				{
					designer = context.PropertyDescriptor.GetValue(context.Instance) as DdrDesigner.Designers.ItemDesignerBase;
				}
			}

			// Nothing is copied when the instance, the descriptor or the current designer value is
			// missing.
			if (designer == null)
			{
				return;
			}
			value.Site = designer.Site;
		}
	}
}
