/*
 * Edits only the default border width. It uses the base length converter for parsing and
 * formatting, wraps a parsed expression in a BorderWidthDesigner, and unwraps the designer's
 * Default for display.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DefaultBorderWidthConverter : LengthExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			object obj2 = base.ConvertFrom(context, culture, obj);
			if (obj2 != null && obj2 is ExpressionInfo)
			{
				// Only an ExpressionInfo result is wrapped. Null or other results pass through
				// unchanged.
				return new BorderWidthDesigner((ExpressionInfo)obj2);
			}
			return obj2;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (!(obj is BorderWidthDesigner))
				{
					return string.Empty;
				}

				BorderWidthDesigner borderWidthDesigner = (BorderWidthDesigner)obj;
				// The side widths are ignored; only Default is formatted.
				return base.ConvertTo(context, culture, borderWidthDesigner.Default, destinationType);
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"]);
		}
	}
}
