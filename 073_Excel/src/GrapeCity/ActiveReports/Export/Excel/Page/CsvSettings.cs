using GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Представляет настройки экспорта в формат Csv. Этот класс не наследуется.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class CsvSettings
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="CsvSettings"/> значениями по умолчанию.
        /// </summary>
        public CsvSettings()
        {
            // ApplyDefaults is not shown here; the property initializers have already run when it
            // is called, so any value it sets overrides them.
            this.ApplyDefaults();
        }

        /// <summary>
        /// Lets a property grid edit the Encoding property as text and offer the installed code
        /// pages as a closed drop-down list.
        /// </summary>
        private class EncodingTypeConverter : TypeConverter
        {
            static StandardValuesCollection StandardValues;
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                var strValue = value as string;
                // Display names are matched first, so a value that ConvertTo produced converts
                // back to the same encoding.
                var enc = Encoding.GetEncodings()
                    .FirstOrDefault(x => x.GetEncoding().EncodingName == strValue);
                if (enc != null) return enc.GetEncoding();
                // An empty or null string yields a null Encoding rather than an exception.
                if (string.IsNullOrEmpty(strValue)) return null;
                // Any other text is passed to Encoding.GetEncoding as a code page name, which
                // throws ArgumentException when no encoding has that name.
                return Encoding.GetEncoding(strValue);
            }
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
            }
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (value is Encoding && destinationType == typeof(string))
                {
                    return (value as Encoding).EncodingName;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The list is built once and kept in a static field for all instances; two threads
                // can both build it, and the last write wins, which gives the same content.
                var cnt = StandardValues;
                if (cnt == null)
                {
                    cnt = new StandardValuesCollection(
                        Encoding.GetEncodings()
                        .Select(x => x.GetEncoding())
                        .ToArray()
                        );
                    StandardValues = cnt;
                }
                return cnt;
            }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Exclusive means the grid offers only the listed encodings, although ConvertFrom
                // also accepts names typed in code.
                return true;
            }
        }
        /// <summary>
        /// Shows delimiter and quote values in escaped form so that invisible characters can be
        /// edited as text. For example, "\r\n" is shown as the text \r\n and is unescaped back into
        /// CR LF.
        /// </summary>
        private class EscapedTypeConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
            }
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType != typeof(string))
                {
                    return base.ConvertTo(context, culture, value, destinationType);
                }

                // Regex.Escape leaves a comma unchanged and turns CR LF into \r\n.
                return Regex.Escape(value.ToString());
            }
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (!(value is string))
                {
                    return base.ConvertFrom(context, culture, value);
                }
                // For a char property, only the first character of the unescaped text is kept, so
                // \t becomes a tab and "ab" becomes 'a'.
                if (context.PropertyDescriptor.PropertyType == typeof(char))
                {
                    var res = Regex.Unescape(value.ToString());
                    if (string.IsNullOrEmpty(res))
                        throw new ArgumentOutOfRangeException(nameof(value), ExcelTdResources.EmptyValueError);
                    return res[0];
                }
                // if we have a NotNullOrEmptyAttribute we need to check value
                if (string.IsNullOrEmpty((string) value) && context.PropertyDescriptor.Attributes.OfType<NotNullOrEmptyAttribute>().Any())
                {
                    throw new ArgumentOutOfRangeException(context.PropertyDescriptor.Name, ExcelTdResources.EmptyValueError);
                }
                return Regex.Unescape(value.ToString());
            }
        }
        /// <summary>
        /// A marker that EscapedTypeConverter checks when an empty string is converted.
        /// </summary>
        private class NotNullOrEmptyAttribute : Attribute { }

        /// <summary>
        /// Задаёт или возвращает разделитель колонок. Свойство используется при экспорте в формат Csv.
        /// Значение по умолчанию — ",".
        /// </summary>
        [DefaultValue(",")]
        [TypeConverter(typeof(EscapedTypeConverter))]
        [ExcelTdResourceDescription("Desc_ColumnsDelimiter")]
        [ExcelTdResourceDisplayName("ColumnsDelimiterName")]
        public string ColumnsDelimiter { get; set; }

        /// <summary>
        /// Задаёт или возвращает разделитель строк. Свойство используется при экспорте в формат Csv.
        /// Значение по умолчанию — "\r\n".
        /// </summary>
        [DefaultValue("\r\n")]
        [TypeConverter(typeof(EscapedTypeConverter))]
        [ExcelTdResourceDescription("Desc_RowsDelimiter")]
        [ExcelTdResourceDisplayName("RowsDelimiterName")]
        [NotNullOrEmpty]
        public string RowsDelimiter { get; set; }

        /// <summary>
        /// Задаёт или возвращает символ-кавычку. Свойство используется при экспорте в формат Csv.
        /// Значение по умолчанию — '"'.
        /// </summary>
        [DefaultValue('\"')]
        [ExcelTdResourceDescription("Desc_QuotationSymbol")]
        [ExcelTdResourceDisplayName("QuotationSymbolName")]
        [TypeConverter(typeof(EscapedTypeConverter))]
        public char QuotationSymbol { get; set; }

        /// <summary>
        /// Задаёт или возвращает кодировку экспортируемого файла. Свойство используется при экспорте в формат Csv.
        /// Значение по умолчанию — UTF8.
        /// Свойство принимает также текстовое значение, если указано оно будет преобразовано в подходящий экземпляр <see cref="Encoding"/>.
        /// </summary>
        [DefaultValue("UTF-8")]
        [TypeConverter(typeof(EncodingTypeConverter))]
        [ExcelTdResourceDescription("Desc_Encoding")]
        [ExcelTdResourceDisplayName("EncodingName")]
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Задаёт или возвращает формат даты. Свойство используется при экспорте в формат Csv.
        /// </summary>
        [DefaultValue("")]
        [ExcelTdResourceDescription("DateTimeFormat_Description")]
        [ExcelTdResourceDisplayName("DateTimeFormat_Name")]
        public string DateTimeFormat { get; set; } = string.Empty;

        /// <summary>
        /// Задаёт или возвращает формат числа. Свойство используется при экспорте в формат Csv.
        /// </summary>
        [DefaultValue("")]
        [ExcelTdResourceDescription("NumericFormat_Description")]
        [ExcelTdResourceDisplayName("NumericFormat_Name")]
        public string NumericFormat { get; set; } = string.Empty;

        /// <summary>
        /// Задаёт или возвращает, должны ли быть исключены из файла заголовки колонок.
        /// </summary>
        [DefaultValue(false)]
        [ExcelTdResourceDescription("Desc_NoHeader")]
        [ExcelTdResourceDisplayName("NoHeaderName")]
        public bool NoHeader { get; set; }


        /// <summary>
        /// Returns an empty string so that the expanded node in a property grid shows no summary
        /// text next to its name.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
