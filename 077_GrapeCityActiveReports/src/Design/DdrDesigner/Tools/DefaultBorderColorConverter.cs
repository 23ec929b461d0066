/*
 * Edits only the default color of a border. The base color converter parses and formats the text,
 * and the result is wrapped in or unwrapped from a BorderColorDesigner. The base converter's
 * standard values are wrapped the same way and cached in _designBorderColorValues.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DefaultBorderColorConverter : ColorExpressionInfoConverter
	{
		/// <summary>
		/// Cache of the base standard values, each wrapped as a designer. It stays null until one
		/// build succeeds.
		/// </summary>
		private StandardValuesCollection _designBorderColorValues;

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			object obj2 = base.ConvertFrom(context, culture, obj);
			if (obj2 != null && obj2 is ExpressionInfo)
			{
				// A parsed expression becomes a designer with only its default color set. Any
				// other result, null included, is returned unchanged.
				return new BorderColorDesigner((ExpressionInfo)obj2);
			}
			return obj2;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (!(obj is BorderColorDesigner))
				{
					return string.Empty;
				}

				BorderColorDesigner borderColorDesigner = (BorderColorDesigner)obj;
				// Only the default is shown; the side colors are not part of this text.
				return base.ConvertTo(context, culture, borderColorDesigner.Default, destinationType);
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_designBorderColorValues == null)
			{
				StandardValuesCollection standardValues = base.GetStandardValues(context);
				try
				{
					BorderColorDesigner[] array = new BorderColorDesigner[standardValues.Count];
					for (int i = 0; i < standardValues.Count; i++)
					{
						array[i] = new BorderColorDesigner((ExpressionInfo)standardValues[i]);
					}
					_designBorderColorValues = new StandardValuesCollection(array);
				}
				catch (ArgumentNullException)
				{
					// On either caught exception, the cache is still null, so null is returned and
					// the build is tried again on the next call.
					return _designBorderColorValues;
				}
				catch (ArgumentException)
				{
					return _designBorderColorValues;
				}
			}
			return _designBorderColorValues;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"]);
		}
	}
}
