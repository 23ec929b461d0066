/*
 * Lets a property that stores an integer code page be shown and chosen as text in the property
 * grid. A static constructor builds two lookup tables from Encoding.GetEncodings, one from display
 * text to code page and one back. ConvertFrom and ConvertTo use these tables, and the sorted keys
 * are the only values the grid's list offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal class EncodingTypeConverter : TypeConverter
    {
        /// <summary>
        /// The keys are the display strings built in the static constructor and must match exactly,
        /// trailing number included.
        /// </summary>
        private static readonly IDictionary<string, int> EncodingToCodePageMap;
        /// <summary>
        /// A SortedDictionary, so GetStandardValues lists code pages in ascending numeric order.
        /// </summary>
        private static readonly IDictionary<int, string> CodePageToEncodingMap;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a code page or display string that appeared
        /// twice would make type initialization fail.
        /// </summary>
        static EncodingTypeConverter()
        {
            EncodingToCodePageMap = new Dictionary<string, int>();
            CodePageToEncodingMap = new SortedDictionary<int, string>();
            var encodings = Encoding.GetEncodings();
            foreach (var encodingName in encodings)
            {
                int key = encodingName.CodePage; //code page
                string val = encodingName.DisplayName + " " + key.ToString(); //display name + code page number, e.g "IBM EBCDIC (US-Canada) 37"
                EncodingToCodePageMap.Add(val, key);
                CodePageToEncodingMap.Add(key, val);
            }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Returns the code page as an int for a known display string. Null, empty or unknown text
        /// returns null instead of throwing.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value as string;
            if (!string.IsNullOrEmpty(stringValue))
            {
                int key;
                if (EncodingToCodePageMap.TryGetValue(stringValue, out key))
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// A known int code page becomes its display string. Any other value or target type goes to
        /// the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException(GrapeCity.ActiveReports.Design.Resources.CommonResources.EncodingTypeConverterArgumentError);
            }
            if (destinationType == typeof(string))
            {
                if (value is int)
                {
                    string result;
                    if (CodePageToEncodingMap.TryGetValue((int)value, out result))
                    {
                        return result;
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Offers code pages, not strings. The grid shows each one through ConvertTo.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new List<int>(CodePageToEncodingMap.Keys));
        }

        /// <summary>
        /// Exclusive, so the grid offers a fixed list with no free text entry.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
