/*
 * Base for converters of expandable style properties such as font, padding and background image.
 * Most conversions are forwarded to a StyleConverterProxy created lazily for this instance.
 * Exceptions from conversion or construction are rethrown with a localized message when the
 * context provides an IErrorMessageProvider. The extra ConvertToString overload, which takes the
 * owning instance, returns null here and is overridden by derived converters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class WrappedExpandableConverter<TConverter> : BaseExpandableConverter, ITypeConverterBridge where TConverter : TypeConverter
	{
		private StyleConverterProxy<TConverter> _converterWrapper;

		/// <summary>
		/// Created on first use and then reused, so every call on this converter shares one proxy.
		/// </summary>
		protected StyleConverterProxy<TConverter> ConverterWrapper => _converterWrapper ?? (_converterWrapper = new StyleConverterProxy<TConverter>(this));

		protected object LocalizeException(Func<object> func, ITypeDescriptorContext context)
		{
			try
			{
				return func();
			}
			catch (Exception e)
			{
				RethrowLocalized(e, context);
				// Reached only when no localized exception was thrown; rethrows the original
				// exception with its stack trace.
				throw;
			}
		}

		private void RethrowLocalized(Exception e, ITypeDescriptorContext context)
		{
			// With no context or no IErrorMessageProvider service this returns normally, and the
			// caller rethrows the original.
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
		{
			object result = null;
			try
			{
				result = ConverterWrapper.ConvertFrom(context, culture, value);
			}
			catch (Exception e)
			{
				RethrowLocalized(e, context);
				throw;
			}
			// A null result from the proxy falls back to the base converter.
			return result ?? base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			=> ConverterWrapper.ConvertTo(context, culture, value, destinationType);

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			=> ConverterWrapper.GetRealTypeConverter(context).GetProperties(context, value, attributes);

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			=> ConverterWrapper.GetRealTypeConverter(context).CreateInstance(context, propertyValues);

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			=> ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			=> ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);

		public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value) => null;

		/// <summary>
		/// Explicit bridge member that forwards to TypeConverter.ConvertFromString with a context.
		/// </summary>
		object ITypeConverterBridge.ConvertFromString(ITypeDescriptorContext context, string text) => ConvertFromString(context, text);
	}
}
