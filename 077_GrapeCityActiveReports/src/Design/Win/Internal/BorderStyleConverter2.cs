/*
 * Converts a border style between text and BorderStyleDesigner values, and offers the wrapped
 * converter's standard values as designers. Parsed ExpressionInfo results are wrapped and sited,
 * and inherited values are displayed through the external style's Default. The list of standard
 * values is built once per converter instance and cached in a field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderStyleConverter2<TConverter> : WrappedExpressionConverter<TConverter> where TConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var result = base.ConvertFrom(context, culture, value);
			return CreateBorderStyleDesigner(context, result as ExpressionInfo) ?? result;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			=> new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"]);

		/// <summary>
		/// Always reports a standard value list, whatever the wrapped converter says.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Cache of the designer list; stays null until a build succeeds.
		/// </summary>
		private StandardValuesCollection _designBorderStyleValues;
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_designBorderStyleValues != null)
				return _designBorderStyleValues;
			var res = base.GetStandardValues(context);
			// A null list from the wrapped converter is passed on and not cached, so the next call
			// asks again.
			if (res == null)
				return null;
			try
			{
				// Each ExpressionInfo from the wrapped list becomes its own BorderStyleDesigner,
				// keeping the list's order.
				var borderStyleDesigners = res.Cast<ExpressionInfo>().Select(e => new BorderStyleDesigner(e)).ToArray();
				_designBorderStyleValues = new StandardValuesCollection(borderStyleDesigners);
			}
			catch (ArgumentNullException)
			{
				// On these exceptions the cache field is returned as it stands and left unset.
				return _designBorderStyleValues;
			}
			catch (ArgumentException)
			{
				return _designBorderStyleValues;
			}
			return _designBorderStyleValues;
		}

		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var style = value as BorderStyleDesigner;
			if (style == null)
			{
				return string.Empty;
			}

			if (!ValueIsInherit(style.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, style.Default, typeof(string));
			}

			var outerStyle = (PageReportModel.BorderStyle)StyleValueExtensions.GetExternalStyleValue(this, context, instance);
			// An inherited Default is replaced by the external style's Default when one is found;
			// otherwise it is formatted as is.
			var defStyle = outerStyle == null ? style.Default : outerStyle.Default;
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, defStyle, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string text)
		{
			var result = base.ConvertFromString(context, text);
			return CreateBorderStyleDesigner(context, result as ExpressionInfo) ?? result;
		}

		private static BorderStyleDesigner CreateBorderStyleDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			if (defaultStyle == null)
			{
				return null;
			}
			var value = new BorderStyleDesigner(defaultStyle);
			StyleConverterProxy<TConverter>.SetSiteToInstance(context, value);
			return value;
		}
	}
}
