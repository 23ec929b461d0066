/*
 * Converts border style values between text and BorderStyleDesigner objects, and offers a
 * drop-down list of them. Parsing goes through the ExpressionValueConverter base, and any
 * ExpressionInfo result is wrapped in a designer that takes its site from the property's current
 * designer. The standard values come from the real TConverter; each one is wrapped as a designer,
 * and the list is cached in a field for later calls. Display text resolves an inherited Default
 * against the external style's Default.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderStyleConverter<TConverter> : ExpressionValueConverter<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		/// <summary>
		/// Filled by the first successful GetStandardValues call. It stays null if the base returns
		/// null or wrapping throws, so later calls try again.
		/// </summary>
		private System.ComponentModel.TypeConverter.StandardValuesCollection _designBorderStyleValues = null;

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object baseObject = base.ConvertFrom(context, culture, value);
			return CreateBorderStyleDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"]);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Answers true without asking the real converter, because GetStandardValues below
			// always tries to build the list.
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_designBorderStyleValues != null)
			{
				return _designBorderStyleValues;
			}
			// The base asks the real TConverter for its values, which come back as ExpressionInfo
			// items.
			System.ComponentModel.TypeConverter.StandardValuesCollection standardValues = base.GetStandardValues(context);
			if (standardValues == null)
			{
				return null;
			}
			try
			{
				// Each entry is cast to ExpressionInfo and wrapped one to one, so three base
				// values give three designers in the same order.
				BorderStyleDesigner[] collection = standardValues.Cast<ExpressionInfo>().Select((ExpressionInfo v) => new BorderStyleDesigner(v)).ToArray();
				_designBorderStyleValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(collection);
			}
			catch (ArgumentNullException)
			{
				// On either argument exception the cache is returned as it stands, which is null
				// on a first call. ArgumentNullException is caught ahead of its base type
				// ArgumentException.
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
			BorderStyleDesigner borderStyleDesigner = value as BorderStyleDesigner;
			if (borderStyleDesigner == null)
			{
				return string.Empty;
			}
			// A value that is not inherited is formatted directly, without looking up an external
			// style.
			if (!ValueIsInherit(borderStyleDesigner.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, borderStyleDesigner.Default, typeof(string));
			}
			BorderStyle externalStyle = (BorderStyle)ExternalStyleResolver.GetExternalStyleValue(this, context, instance);
			// With no external style, the inherited Default itself is formatted.
			ExpressionInfo convertValue = ((externalStyle == null) ? borderStyleDesigner.Default : externalStyle.Default);
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, convertValue, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string value)
		{
			object baseObject = base.ConvertFromString(context, value);
			return CreateBorderStyleDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		private static BorderStyleDesigner CreateBorderStyleDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			if (defaultStyle == null)
			{
				return null;
			}
			BorderStyleDesigner borderStyleDesigner = new BorderStyleDesigner(defaultStyle);
			// The new designer shares the site of the property's current designer, when there is
			// one.
			ConverterProxy<TConverter>.SetSiteToInstance(context, borderStyleDesigner);
			return borderStyleDesigner;
		}
	}
}
