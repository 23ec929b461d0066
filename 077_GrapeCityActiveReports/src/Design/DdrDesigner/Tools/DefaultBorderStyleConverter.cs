/*
 * Edits only the default style of a border. It parses and formats through
 * EnumExpressionInfoConverter bound to the BorderStyle enum, and wraps or unwraps
 * BorderStyleDesigner values. The base converter's standard values are wrapped as designers and
 * cached in _designBorderStyleValues.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DefaultBorderStyleConverter : EnumExpressionInfoConverter
	{
		private StandardValuesCollection _designBorderStyleValues;

		/// <summary>
		/// The type argument is not used; the base converter is always bound to BorderStyle.
		/// </summary>
		public DefaultBorderStyleConverter(Type type)
			: base(typeof(BorderStyle))
		{
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			// The four-argument overload is called with the flag true. A resulting expression is
			// wrapped as the default style of a new designer, and anything else is returned
			// unchanged.
			object obj2 = ConvertFrom(context, culture, obj, true);
			if (obj2 != null && obj2 is ExpressionInfo)
			{
				return new BorderStyleDesigner((ExpressionInfo)obj2);
			}
			return obj2;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (!(obj is BorderStyleDesigner))
				{
					return string.Empty;
				}

				BorderStyleDesigner borderStyleDesigner = (BorderStyleDesigner)obj;
				// Only the default style is formatted; the side styles are not shown in this text.
				return base.ConvertTo(context, culture, borderStyleDesigner.Default, destinationType);
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"]);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_designBorderStyleValues == null)
			{
				StandardValuesCollection standardValues = base.GetStandardValues(context);
				try
				{
					BorderStyleDesigner[] array = new BorderStyleDesigner[standardValues.Count];
					for (int i = 0; i < standardValues.Count; i++)
					{
						// Each base value is cast to ExpressionInfo and wrapped as a designer's
						// default. If a caught exception occurs, null is returned and the cache is
						// rebuilt on the next call.
						array[i] = new BorderStyleDesigner((ExpressionInfo)standardValues[i]);
					}
					_designBorderStyleValues = new StandardValuesCollection(array);
				}
				catch (ArgumentNullException)
				{
					return _designBorderStyleValues;
				}
				catch (ArgumentException)
				{
					return _designBorderStyleValues;
				}
			}
			return _designBorderStyleValues;
		}
	}
}
