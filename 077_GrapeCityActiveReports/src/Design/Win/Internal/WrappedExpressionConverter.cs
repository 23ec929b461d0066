/*
 * Base for converters of single style values stored as ExpressionInfo, such as border color, style
 * and width. Conversions and standard values go through a lazily created StyleConverterProxy. The
 * string form of an inherited value is taken from the external style value when
 * StyleValueExtensions finds one. The localization helpers are static, so derived converters can
 * use them from static factory methods.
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
	internal class WrappedExpressionConverter<TConverter> : ExpressionInfoConverterBase, ITypeConverterBridge where TConverter : TypeConverter
	{
		private StyleConverterProxy<TConverter> _converterWrapper;

		protected StyleConverterProxy<TConverter> ConverterWrapper => _converterWrapper ?? (_converterWrapper = new StyleConverterProxy<TConverter>(this));

		/// <summary>
		/// Runs func and returns its result; a failure is rethrown with a localized message when
		/// the context offers an IErrorMessageProvider, and otherwise as the original exception.
		/// </summary>
		protected static R LocalizeException<R>(Func<R> func, ITypeDescriptorContext context)
		{
			try
			{
				return func();
			}
			catch (Exception e)
			{
				RethrowLocalized(e, context);
				throw;
			}
		}

		private static void RethrowLocalized(Exception e, ITypeDescriptorContext context)
		{
			if (context != null)
			{
				var errorMessageProvider = StyleValueExtensions.GetService<IErrorMessageProvider>(context);
				if (errorMessageProvider != null)
				{
					throw new Exception(errorMessageProvider.GetErrorMessage(e), e);
				}
			}
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			=> ConverterWrapper.ConvertFrom(context, culture, value) ?? base.ConvertFrom(context, culture, value);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			=> ConverterWrapper.ConvertTo(context, culture, value, destinationType);

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			=> ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			=> ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);

		/// <summary>
		/// Derived converters can override this when inheritance is marked by something other than
		/// an inherited ExpressionInfo.
		/// </summary>
		protected virtual bool ValueIsInherit(object value) => (value as ExpressionInfo).IsInheritedValue();

		public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			if (ValueIsInherit(value))
			{
				var style = StyleValueExtensions.GetExternalStyleValue(this, context, instance);
				// With no external style the inherited value itself is formatted.
				if (style == null)
					return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));

				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, style, typeof(string));
			}

			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));
		}

		/// <summary>
		/// Also serves as the ITypeConverterBridge string parser; derived converters override it to
		/// wrap the parsed value.
		/// </summary>
		public virtual object ConvertFromString(ITypeDescriptorContext context, string text)
			=> ConverterWrapper.GetRealTypeConverter(context).ConvertFromString(context, text);
	}
}
