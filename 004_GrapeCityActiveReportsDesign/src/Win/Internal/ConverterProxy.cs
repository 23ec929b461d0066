/*
 * Each style converter creates one of these lazily and passes itself in as the style converter.
 * ConvertFrom trims string input and maps blank or empty expressions to the style's default value;
 * any other text goes to a real converter created from TConverter and cached. ConvertTo a string,
 * when a context is given, asks the style converter for the text of each selected instance and
 * returns it only if all the texts agree. SetSiteToInstance copies the site of the property's
 * current designer onto a new designer.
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
	internal sealed class ConverterProxy<TConverter> where TConverter : TypeConverter
	{
		private readonly System.ComponentModel.TypeConverter _styleTypeConverter;

		/// <summary>
		/// Created on the first GetRealTypeConverter call and reused after that. For enum
		/// converters, the property type seen on that first call stays fixed.
		/// </summary>
		private System.ComponentModel.TypeConverter _realTypeConverter = null;

		public ConverterProxy(System.ComponentModel.TypeConverter styleTypeConverter)
		{
			if (styleTypeConverter == null)
			{
				throw new System.ArgumentNullException(nameof(styleTypeConverter));
			}
			_styleTypeConverter = styleTypeConverter;
		}

		public object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Non-string input returns null, and callers take that as the signal to fall back to
			// their base ConvertFrom.
			string str = value is string ? (value as string).Trim() : null;
			if (str == null)
			{
				return null;
			}
			object defaultValue;
			// The input "   " trims to empty, and "" or an empty expression both resolve to the
			// style's default value instead of being parsed.
			if (string.IsNullOrEmpty(str) || ReportHelper.IsEmptyExpression(ExpressionInfo.FromString(str)))
			{
				defaultValue = ExternalStyleResolver.GetDefaultValue(_styleTypeConverter, context);
			}
			else
			{
				// The untrimmed value is passed on; the trimmed copy is used only for the
				// emptiness check.
				defaultValue = GetRealTypeConverter(context).ConvertFrom(context, culture, value);
			}
			// Only ItemDesignerBase results get a site; any other result passes through unchanged.
			SetSiteToInstance(context, defaultValue as ItemDesignerBase);
			return defaultValue;
		}

		public object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			// Without a context, or for a destination that is not a string, the real converter
			// handles the conversion and no inheritance is resolved.
			if (context == null || destinationType != typeof(string))
			{
				return GetRealTypeConverter(context).ConvertTo(context, culture, value, destinationType);
			}
			string commonText = null;
			// A multi-selection comes as an Array of instances; a single instance is wrapped so
			// that one loop handles both cases.
			foreach (object item in (context.Instance is Array) ? (context.Instance as Array) : new[] { context.Instance })
			{
				string itemText = (_styleTypeConverter as IExpressionStringConverter).ConvertToString(context, item, culture, value);
				// Two items that both give "Red" produce "Red"; "Red" and "Blue" produce null. Any
				// item whose text is null also makes the whole result null.
				if (itemText == null || (commonText != null && !commonText.Equals(itemText)))
				{
					commonText = null;
					break;
				}
				commonText = itemText;
			}
			return commonText;
		}

		public System.ComponentModel.TypeConverter GetRealTypeConverter(ITypeDescriptorContext context)
		{
			if (_realTypeConverter != null)
			{
				return _realTypeConverter;
			}
			System.Type destinationType = typeof(TConverter);
			// EnumConverter subclasses need the enum type in their constructor, and it is taken
			// from the property descriptor, so here the context and its PropertyDescriptor must be
			// non-null.
			if (destinationType.IsSubclassOf(typeof(EnumConverter)))
			{
				_realTypeConverter = (System.ComponentModel.TypeConverter)System.Activator.CreateInstance(destinationType, context.PropertyDescriptor.PropertyType);
			}
			else
			{
				_realTypeConverter = (System.ComponentModel.TypeConverter)System.Activator.CreateInstance(destinationType);
			}
			return _realTypeConverter;
		}

		public static void SetSiteToInstance(ITypeDescriptorContext context, ItemDesignerBase instance)
		{
			if (instance == null)
			{
				return;
			}
			ItemDesignerBase itemDesignerBase = null;
			// The site is read from the designer the property currently holds. If there is none,
			// the new instance's site is left as it was.
			if (context.Instance != null && context.PropertyDescriptor != null)
			{
				itemDesignerBase = context.PropertyDescriptor.GetValue(context.Instance) as ItemDesignerBase;
			}
			if (itemDesignerBase == null)
			{
				return;
			}
			instance.Site = itemDesignerBase.Site;
		}
	}
}
