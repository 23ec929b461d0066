/*
 * Serves as the base for converters whose values expand into sub-properties in the grid. Parsing
 * and formatting go through a lazily created ConverterProxy; the property list, instance creation
 * and standard values are forwarded to the real TConverter. A parse failure is rethrown with a
 * localized message when the context supplies an IErrorMessageProvider, and a null parse result
 * falls back to the base converter. ConvertToString returns null here, so derived classes supply
 * the per-instance text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IExpressionStringConverter = GrapeCity.ActiveReports.Design.DdrDesigner.TypeConverters.IStyleConverter;
	internal class ExpandableExpressionConverter<TConverter> : BaseExpandableConverter, IExpressionStringConverter where TConverter : System.ComponentModel.TypeConverter
	{
		private ConverterProxy<TConverter> _converterWrapper = null;

		/// <summary>
		/// Created on first use with this converter as the style converter, so the proxy calls back
		/// into this class's ConvertToString.
		/// </summary>
		protected ConverterProxy<TConverter> ConverterWrapper => _converterWrapper ?? (_converterWrapper = new ConverterProxy<TConverter>(this));

		/// <summary>
		/// Returns the factory's result. If the factory throws, the exception is rethrown, with a
		/// localized message when one is available.
		/// </summary>
		protected object LocalizeException(Func<object> createInstance, ITypeDescriptorContext context)
		{
			try
			{
				return createInstance();
			}
			catch (Exception ex)
			{
				RethrowLocalized(ex, context);
				// Reached only when no localized exception was thrown; a bare throw keeps the
				// original exception and its stack trace.
				throw;
			}
		}

		private void RethrowLocalized(Exception ex, ITypeDescriptorContext context)
		{
			if (context != null)
			{
				IErrorMessageProvider service = ExternalStyleResolver.GetService<IErrorMessageProvider>(context);
				if (service != null)
				{
					// The new exception keeps the original as its InnerException, and its message
					// comes from the provider.
					throw new Exception(service.GetErrorMessage(ex), ex);
				}
			}
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object converted = null;
			try
			{
				converted = ConverterWrapper.ConvertFrom(context, culture, value);
			}
			catch (Exception ex)
			{
				RethrowLocalized(ex, context);
				throw;
			}
			// A null from the proxy, for example for input that is not a string, falls back to the
			// base conversion.
			return converted ?? base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			return ConverterWrapper.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return ConverterWrapper.GetRealTypeConverter(context).GetProperties(context, value, attributes);
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return ConverterWrapper.GetRealTypeConverter(context).CreateInstance(context, propertyValues);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);
		}

		public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			// A null text makes ConverterProxy.ConvertTo return null for the whole selection, so
			// derived classes override this.
			return null;
		}

		object IExpressionStringConverter.ConvertFromString(ITypeDescriptorContext context, string value)
		{
			// TypeConverter.ConvertFromString calls ConvertFrom with the current culture, so this
			// path also goes through the proxy and the localized rethrow above.
			return this.ConvertFromString(context, value);
		}
	}
}
