/*
 * Serves as the base for converters of single expression values such as border color, style, width
 * and image source. Parsing goes through a ConverterProxy and falls back to the base converter on
 * null; formatting and standard values also come through the proxy and its real TConverter.
 * ConvertToString resolves inheritance: a value that is not inherited is formatted directly, and
 * an inherited one is replaced by the external style value when there is one. Derived classes
 * override ValueIsInherit to decide what counts as inherited.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IExpressionStringConverter = GrapeCity.ActiveReports.Design.DdrDesigner.TypeConverters.IStyleConverter;
	internal class ExpressionValueConverter<TConverter> : ExpressionInfoConverterBase, IExpressionStringConverter where TConverter : System.ComponentModel.TypeConverter
	{
		private ConverterProxy<TConverter> _converterWrapper = null;

		protected ConverterProxy<TConverter> ConverterWrapper => _converterWrapper ?? (_converterWrapper = new ConverterProxy<TConverter>(this));

		/// <summary>
		/// Generic and static, unlike the expandable version, so callers get a typed result such as
		/// a BorderWidthDesigner without a cast.
		/// </summary>
		protected static R LocalizeException<R>(Func<R> createInstance, ITypeDescriptorContext context)
		{
			try
			{
				return createInstance();
			}
			catch (Exception ex)
			{
				RethrowLocalized(ex, context);
				throw;
			}
		}

		/// <summary>
		/// Throws a localized exception only when there is a context and it supplies an
		/// IErrorMessageProvider; otherwise it returns and the caller rethrows the original.
		/// </summary>
		private static void RethrowLocalized(Exception ex, ITypeDescriptorContext context)
		{
			if (context != null)
			{
				IErrorMessageProvider service = ExternalStyleResolver.GetService<IErrorMessageProvider>(context);
				if (service != null)
				{
					throw new Exception(service.GetErrorMessage(ex), ex);
				}
			}
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Unlike the expandable base, parse exceptions here are not localized; they propagate
			// as they were thrown.
			return ConverterWrapper.ConvertFrom(context, culture, value) ?? base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			return ConverterWrapper.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);
		}

		protected virtual bool ValueIsInherit(object value)
		{
			// Expects an ExpressionInfo; the image source converter overrides this for values of
			// other types.
			return (value as ExpressionInfo).IsInheritedValue();
		}

		public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			if (!ValueIsInherit(value))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));
			}
			object externalValue = ExternalStyleResolver.GetExternalStyleValue(this, context, instance);
			if (externalValue == null)
			{
				// When the value is inherited but there is no external style, the inherited value
				// itself is formatted.
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));
			}
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, externalValue, typeof(string));
		}

		public virtual object ConvertFromString(ITypeDescriptorContext context, string value)
		{
			// Goes straight to the real converter, skipping the proxy's trimming and
			// blank-to-default mapping; the border converters override this to wrap the result in
			// a designer.
			return ConverterWrapper.GetRealTypeConverter(context).ConvertFromString(context, value);
		}
	}
}
