using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderStyleConverter : BaseExpandableConverter
	{
		private StandardValuesCollection _enumValues = null;
		/// <summary>
		/// Converts the given value object to the specified type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">An optional <see cref="CultureInfo"/>. If not supplied, the current culture is assumed.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// value обрабатывается как текст
			if (value is string)
			{
				string str = ((string)value).Trim();
				// An empty or blank string resets every side to the designer's default border
				// style.
				if (string.IsNullOrEmpty(str))
				{
					return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
				}
				var items = GetValuesFromList(str, culture); // разбираем строку в массив
				var count = items.Length;
				var enumConverter = new EnumExpressionInfoConverter();
				// One item sets only the default style and leaves the four sides unset.
				if (count == 1)
				{
					return new BorderStyleDesigner(enumConverter.ConvertFrom(context, culture, items[0], false) as ExpressionInfo);
				}
				// Two to five items fill default, left, right, top and bottom in that order, and
				// missing sides take the designer default; for "Solid, Dashed" left is Dashed and
				// right, top and bottom take the default. Six or more items throw.
				if (count < 6)
				{
					var borderStyles = new ExpressionInfo[5];
					for (var i = 0; i < 5; i ++)
					{
						var item = i > count - 1 ? (string)DesignerDefaults.BorderStyle : items[i];
						// Only the first item is converted with a false flag; every side uses
						// true.
						borderStyles[i] = enumConverter.ConvertFrom(context, culture, item, i!=0) as ExpressionInfo;
					}
					return new BorderStyleDesigner(borderStyles[0], borderStyles[1],borderStyles[2], borderStyles[3], borderStyles[4]);
				}
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">An optional <see cref="CultureInfo"/>. If not supplied, the current culture is assumed.</param>
		/// <param name="value">The <see cref="Object"/> to convert. </param>
		/// <param name="destinationType">The type to which to convert the value parameter.</param>
		/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Преобразование в string
			if (destinationType == typeof (string))
			{
				var converter = new EnumExpressionInfoConverter();
				// Проверка "одиночное ли значение"
				if (value is ExpressionInfo)
				{
					return converter.ConvertTo(context, culture, value, destinationType);
				}
				// Any value that is neither a single expression nor a border style shows as an
				// empty string.
				if (!(value is BorderStyleDesigner))
				{
					return string.Empty;
				}
				// Разбираем пять значений
				var fdValue = (BorderStyleDesigner)value;
				// A null culture falls back to the current UI culture, so the separator follows
				// the user's list settings.
				if (culture == null)
				{
					// Следование текущей культуре при сохранении
					culture = CultureInfo.CurrentUICulture;
				}
				// Разделитель без пробелов запутывает инспектор свойств
				var listSeparator = culture.TextInfo.ListSeparator + " ";
				// When no side is set, only the default style is written, so a border with one
				// style shows as a single name, not a five-item list.
				if (fdValue.Left.IsEmptyExpression() && fdValue.Right.IsEmptyExpression() &&
					fdValue.Top.IsEmptyExpression() && fdValue.Bottom.IsEmptyExpression())
				{
					return converter.ConvertTo(context, culture, fdValue.Default, destinationType);
				}
				// Writes the same order ConvertFrom reads back: default, left, right, top, bottom.
				var sb = new StringBuilder(50);
				sb.Append(converter.ConvertTo(context, culture, fdValue.Default, destinationType));
				sb.Append(listSeparator);
				sb.Append(converter.ConvertTo(context, culture, fdValue.Left, destinationType));
				sb.Append(listSeparator);
				sb.Append(converter.ConvertTo(context, culture, fdValue.Right, destinationType));
				sb.Append(listSeparator);
				sb.Append(converter.ConvertTo(context, culture, fdValue.Top, destinationType));
				sb.Append(listSeparator);
				sb.Append(converter.ConvertTo(context, culture, fdValue.Bottom, destinationType));

				return sb.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a collection of properties for the type of object specified by the value parameter, using the specified context and attributes.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided. </param>
		/// <param name="value">The value of the object to get the properties for</param>
		/// <param name="attributes">An array of type <see cref="Attribute"/> that will be used as a filter</param>
		/// <returns>A collection of properties for the specified type of object.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Отображаемые свойства
			return GetProperties(context, value, attributes, new[] { nameof(BorderStyleDesigner.Default), nameof(BorderStyleDesigner.Left), nameof(BorderStyleDesigner.Right), nameof(BorderStyleDesigner.Top), nameof(BorderStyleDesigner.Bottom) });
		}


		/// <summary>
		/// Creates an instance of the <see cref="Object"/> type using a dictionary of new property values.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <param name="propertyValues">A dictionary of new property values that is an <see cref="IDictionary"/> of name/value pairs.</param>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
            // Each entry is cast directly, so a missing key yields null for that side and a wrong
            // type throws.
            return new BorderStyleDesigner((ExpressionInfo) propertyValues[nameof(BorderStyleDesigner.Default)],
                (ExpressionInfo) propertyValues[nameof(BorderStyleDesigner.Left)],
                (ExpressionInfo) propertyValues[nameof(BorderStyleDesigner.Right)],
                (ExpressionInfo) propertyValues[nameof(BorderStyleDesigner.Top)],
                (ExpressionInfo) propertyValues[nameof(BorderStyleDesigner.Bottom)]);
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided. </param>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Gets a collection of standard values for the data type that this type converter is designed for when provided with a format context.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided. </param>
		/// <returns>A standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The list is built once and kept, so later calls return it whatever the context.
			if (_enumValues == null)
			{
				try
				{
					var attr = context.PropertyDescriptor.Attributes[typeof (ExpressionBaseTypeAttribute)];
					if (attr == null)
					{
						// Without the attribute, null is returned and not cached, so the next call
						// tries again.
						return null;
					}
					// GetNames throws for a null or non-enum base type; those exceptions are
					// caught, leaving the list null.
					var enumNames = Enum.GetNames(((ExpressionBaseTypeAttribute)attr).BaseType); // Pass a type into GetNames
					var stdValues = enumNames.Select(s => new BorderStyleDesigner(ExpressionInfo.FromString(s))).ToArray();
					_enumValues = new StandardValuesCollection(stdValues);
				}
				catch (ArgumentNullException) { }
				catch (ArgumentException) { }
			}
			return _enumValues;
		}
	}
}
