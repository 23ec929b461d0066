/*
 * Turns a value, its .NET format string and culture IDs into a spreadsheet number-format code plus
 * a cell value, falling back to the text format "@" with the caller's display text when a step
 * cannot map them. GetExcelFormatAndValue first rewrites named styles such as "currency" or "short
 * date" through ConvertNamedFormat and FormatNamed. It then looks the resulting FormatDefinition
 * up in a shared cache and computes misses with ConvertExcelFormat, which splits into a number
 * path and a date path that rewrite the pattern character by character. GetExcelValue turns the
 * value into a double or an OLE Automation date, returning null where a value is out of range. The
 * nested StringType, DoubleType, BooleanType, DateType and CharArrayType classes supply the loose
 * value conversions that FormatNamed relies on, and two caches are filled lazily and shared across
 * threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// Stateless apart from the two lazily built caches and the per-culture number map, so every
    /// public entry point can be called from any thread.
    /// </summary>
    public static class FormatConverter
    {
        /// <summary>
        /// LCID written into the "[$-...]" locale prefix when a date format must be shown with
        /// invariant-culture rules ("r", "R", "s", "u").
        /// </summary>
        private static readonly int INVARIANT_CULTURE_LCID = CultureInfo.InvariantCulture.LCID;
        /// <summary>
        /// DateTime values earlier than this are not turned into OLE Automation dates;
        /// GetExcelValue returns null for them and the cell falls back to text.
        /// </summary>
        private static readonly DateTime DATE_FIRST_VALID = new DateTime(1900, 3, 1);
        /// <summary>
        /// Integer bounds of 15 digits; Int64 and UInt64 values outside ±999,999,999,999,999 are
        /// not converted to double and end up as text.
        /// </summary>
        private const long MAX_INTEGER_IN_DOUBLE = 999999999999999L;
        private const long MIN_INTEGER_IN_DOUBLE = -999999999999999L;

        /// <summary>
        /// Spreadsheet text format; every fallback path pairs it with the caller's outputText
        /// instead of the raw value.
        /// </summary>
        public const string EXCEL_TEXT_FORMAT = "@";

        /// <summary>
        /// Shared by the double-checked initialisation of both _convertedFormats and
        /// _specialCalendarCultures.
        /// </summary>
        private static object _lockObj = new object();
        /// <summary>
        /// Number format maps keyed by CultureInfo.Name and built on first use by
        /// BuildNumberFormatMap; when two threads build the same culture at once, each uses its own
        /// map and only the first TryAdd is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, IDictionary<string, FormatMapEntry>> NumberFormatMaps = new ConcurrentDictionary<string, IDictionary<string, FormatMapEntry>>();
        /// <summary>
        /// The index in each pattern array is the pattern number read from NumberFormatInfo; "$"
        /// stands for the currency symbol, "-" for the negative sign and "n" for the digits, and
        /// GenerateCurrencyFormat and GenerateNumberFormat substitute them.
        /// </summary>
        private static readonly string[] positiveCurrencyPatterns = { "$n", "n$", "$ n", "n $" };
        private static readonly string[] negativeCurrencyPatterns = { "($n)", "-$n", "$-n", "$n-", "(n$)", "-n$", "n-$", "n$-", "-n $", "-$ n", "n $-", "$ n-", "$ -n", "n- $", "($ n)", "(n $)" };
        /// <summary>
        /// Indexed by NumberFormatInfo.NumberNegativePattern; GenerateNumberFormat falls back to
        /// index 1 ("-n") when the pattern number is out of range.
        /// </summary>
        private static readonly string[] negativeNumberPatterns = { "(n)", "-n", "- n", "n-", "n -" };

        /// <summary>
        /// Cache key for ConvertedFormats: two definitions with the same format text, runtime value
        /// type and both culture IDs share one converted spreadsheet format.
        /// </summary>
        internal sealed class FormatDefinition
        {
            private readonly string _outputFormat;
            private readonly Type _valueType;
            private readonly int _cultureId;
            private readonly int _currencyCultureId;

            /// <summary>
            /// Nulls are rejected here, so Equals and GetHashCode can dereference OutputFormat and
            /// ValueType without checks.
            /// </summary>
            public FormatDefinition(string outputFormat, Type valueType, int cultureId, int currencyCultureId)
            {
                if (outputFormat == null) throw new ArgumentNullException("outputFormat");
                if (valueType == null) throw new ArgumentNullException("valueType");
                _outputFormat = outputFormat;
                _valueType = valueType;
                _cultureId = cultureId;
                _currencyCultureId = currencyCultureId;
            }

            public string OutputFormat { get { return _outputFormat; } }
            public Type ValueType { get { return _valueType; } }
            public int CultureId { get { return _cultureId; } }
            public int CurrencyCultureId { get { return _currencyCultureId; } }

            /// <summary>
            /// Value equality over all four fields, so that a freshly built key in
            /// GetExcelFormatAndValue finds the cached entry made by an earlier call.
            /// </summary>
            public override bool Equals(object obj)
            {
                FormatDefinition other = obj as FormatDefinition;
                if (other == null) return false;
                return (this.OutputFormat == other.OutputFormat &&
                    this.ValueType.Equals(other.ValueType) &&
                    this.CultureId == other.CultureId &&
                    this.CurrencyCultureId == other.CurrencyCultureId);
            }

            /// <summary>
            /// Combines the same four fields that Equals compares, so equal keys always hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return OutputFormat.GetHashCode() ^ ValueType.GetHashCode() ^ CultureId.GetHashCode() ^ CurrencyCultureId.GetHashCode();
            }
        }

        /// <summary>
        /// Lazily created map from FormatDefinition to its spreadsheet format; unconvertible
        /// definitions are stored as "@" so they are not recomputed.
        /// </summary>
        private static ConcurrentDictionary<FormatDefinition, string> _convertedFormats;
        /// <summary>
        /// Double-checked lock: the second null test inside the lock stops two threads that both
        /// saw null from each creating a dictionary.
        /// </summary>
        private static ConcurrentDictionary<FormatDefinition, string> ConvertedFormats
        {
            get
            {
                if (_convertedFormats == null)
                {
                    lock (_lockObj)
                    {
                        if (_convertedFormats == null)
                        {
                            _convertedFormats = new ConcurrentDictionary<FormatDefinition, string>();
                        }
                    }
                }
                return _convertedFormats;
            }
        }

        /// <summary>
        /// Lazily filled by ConvertCalendarCultureID under _lockObj.
        /// </summary>
        private static Dictionary<int, int> _specialCalendarCultures;
        /// <summary>
        /// Produces the spreadsheet format and cell value for one value. excelValue is either the
        /// converted number or date, or outputText when excelFormat is "@". Example: a double
        /// 1234.5 with format "percent" becomes the .NET format "0.00%", the number path copies it
        /// unchanged, and excelValue is 1234.5.
        /// </summary>
        public static void GetExcelFormatAndValue(string outputFormat, int cultureId, int currencyCultureId, object value, string outputText, out string excelFormat, out object excelValue)
        {
            // A null value has nothing numeric to show, so the caller's display text is written as
            // text.
            if (value == null)
            {
                excelFormat = EXCEL_TEXT_FORMAT;
                excelValue = outputText;
                return;
            }

            object converted;
            string convertedFormat;
            // Named styles are tried first; a style that is not named leaves the original format
            // and value to be used as they are.
            if (!ConvertNamedFormat(value, outputFormat, ref cultureId, out convertedFormat, out converted))
            {
                convertedFormat = outputFormat;
                converted = value;
            }

            // FormatNamed nulls the converted value on entry, so a conversion that threw inside it
            // arrives here as null and is written as text.
            if (converted == null)
            {
                excelFormat = EXCEL_TEXT_FORMAT;
                excelValue = outputText;
                return;
            }

            // The key uses the converted value's runtime type, so the same format text applied to
            // a DateTime and to a double is cached separately.
            FormatDefinition formatDef = new FormatDefinition(convertedFormat, converted.GetType(), cultureId, currencyCultureId);

            // On a miss the format is computed and stored; a definition that fails conversion is
            // cached as "@".
            if (!ConvertedFormats.TryGetValue(formatDef, out excelFormat))
            {
                if (!ConvertExcelFormat(formatDef, out excelFormat))
                    excelFormat = EXCEL_TEXT_FORMAT;
                // TryAdd keeps the first stored result if two threads compute the same key; both
                // compute from the same inputs, so their results agree.
                ConvertedFormats.TryAdd(formatDef, excelFormat);
            }

            // A null or empty cached format is treated as text, so the Equals call below always
            // has a string.
            if (String.IsNullOrEmpty(excelFormat))
                excelFormat = EXCEL_TEXT_FORMAT;

            // With the text format the value itself is not needed; outputText is written instead.
            if (excelFormat.Equals(EXCEL_TEXT_FORMAT))
            {
                excelValue = outputText;
                return;
            }

            // GetExcelValue returns null for values it cannot represent without loss, which
            // downgrades the cell to text even though a number format was found.
            excelValue = GetExcelValue(converted);
            if (excelValue == null)
            {
                excelValue = outputText;
                excelFormat = EXCEL_TEXT_FORMAT;
            }
        }

        /// <summary>
        /// Maps a boxed number or DateTime to a double (dates as OLE Automation serials), or to
        /// null when the value is out of range. Only numeric types and DateTime reach here, because
        /// ConvertExcelFormat returns false, and so yields "@", for every other type.
        /// </summary>
        private static object GetExcelValue(object objValue)
        {
            switch (Convert.GetTypeCode(objValue))
            {
                // Example: 123456789012345 (15 digits) converts; 1234567890123456 (16 digits)
                // falls out of range and returns null.
                case TypeCode.Int64:
                    {
                        long val = (long)objValue;
                        if (val <= MAX_INTEGER_IN_DOUBLE && val >= MIN_INTEGER_IN_DOUBLE)
                            return (double)val;
                        break;
                    }
                // Types of 32 bits or fewer fit a double exactly, so they convert without a range
                // check.
                case TypeCode.SByte:
                case TypeCode.Byte:  // always safe to convert
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return Convert.ToDouble(objValue);
                // Unsigned, so only the upper bound needs checking.
                case TypeCode.UInt64:
                    {
                        ulong val = (ulong)objValue;
                        if (val <= MAX_INTEGER_IN_DOUBLE)
                            return (double)val;
                        break;
                    }
                case TypeCode.Decimal:
                    {
                        // The invariant string of a decimal has no exponent and no group
                        // separators, so after stripping the sign its length and the position of
                        // the point count the digits.
                        string numberString = Convert.ToString(objValue, CultureInfo.InvariantCulture).TrimStart(new[] { '+', '-' });
                        // Decimals convert when there is no point and at most 15 digits, or when
                        // the point is at offset 15 or less, i.e. the integer part has at most 15
                        // digits. Example: "1234567890.12345" has the point at 10 and converts;
                        // "1234567890123456" has 16 digits and returns null.
                        int pointOffset = numberString.IndexOf('.');
                        // if there is more then 15 significant digits we will lose precision
                        if ((pointOffset >= 0 || numberString.Length <= 15) && (pointOffset < 0 || pointOffset <= 15))
                            return (double)(decimal)objValue;
                        break;
                    }
                case TypeCode.DateTime:
                    {
                        DateTime val = (DateTime)objValue;
                        // Only dates on or after DATE_FIRST_VALID are converted.
                        if (DateTime.Compare(DATE_FIRST_VALID, val) <= 0)
                        {
                            // Removes the millisecond component before the date becomes an OLE
                            // Automation serial.
                            val = val.AddMilliseconds(-val.Millisecond);
                            return val.ToOADate();
                        }
                        break;
                    }
                // Of the types that reach this method, Single and Double land here.
                default:
                    return Convert.ToDouble(objValue);
            }
            return null;
        }

        /// <summary>
        /// Recognises the named styles (case-insensitive) and returns true for any of them, even
        /// when the value's type does not suit the style; unmatched names return false and the
        /// caller keeps the raw format. For every recognised name, cultureId is replaced by the
        /// current thread's culture, so the resulting .NET format is mapped with that culture.
        /// </summary>
        internal static bool ConvertNamedFormat(object value, string format, ref int cultureId, out string convertedFormat, out object convertedValue)
        {
            convertedFormat = "";
            convertedValue = value;
            // This culture, from the incoming cultureId, is used to parse the value;
            // GetCultureInfo returns null for an unknown ID, and FormatNamed then falls back to
            // the thread culture.
            CultureInfo culture = GetCultureInfo(cultureId);
            // 1033 is used when the thread has no current culture.
            int currentCultureId = Thread.CurrentThread.CurrentCulture?.LCID ?? 1033;
            switch (format.ToLower(CultureInfo.InvariantCulture))
            {
                case "fixed":
                case "percent":
                case "standard":
                case "currency":
                case "scientific":
                case "general number":
                    ConvertNamedFormatForDoubleValue(value, format, culture, ref convertedFormat, ref convertedValue);
                    cultureId = currentCultureId;
                    return true;
                case "short time":
                case "short date":
                case "long time":
                case "long date":
                case "medium time":
                case "medium date":
                case "general date":
                    ConvertNamedFormatForDateTimeValue(value, format, culture, ref convertedFormat, ref convertedValue);
                    cultureId = currentCultureId;
                    return true;
                // Boolean styles leave convertedFormat empty and the value unchanged; the bool
                // type then makes ConvertExcelFormat return false, so the cell is written as text.
                case "true/false":
                case "yes/no":
                case "on/off":
                    cultureId = currentCultureId;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Passes only numeric values on to FormatNamed. For other types convertedFormat stays ""
        /// and the value is unchanged, so ConvertExcelFormat later falls back to "@".
        /// </summary>
        private static bool ConvertNamedFormatForDoubleValue(object value, string format, CultureInfo culture, ref string convertedFormat, ref object convertedValue)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // An exception from the conversion is swallowed; because FormatNamed nulled
                    // convertedValue first, GetExcelFormatAndValue then writes text.
                    try
                    {
                        return FormatNamed(value, format, culture, ref convertedValue, ref convertedFormat);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same gate as the numeric variant, but only a DateTime value is passed on to FormatNamed.
        /// </summary>
        private static bool ConvertNamedFormatForDateTimeValue(object value, string format, CultureInfo culture, ref string convertedFormat, ref object convertedValue)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.DateTime:
                    try
                    {
                        return FormatNamed(value, format, culture, ref convertedValue, ref convertedFormat);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts the value to the type the named style needs and sets the matching .NET format:
        /// fixed "0.00", percent "0.00%", standard "N2", currency "C", scientific "0.00E+00",
        /// long/medium time "T", long/medium date "D", short time "t", short date "d", general date
        /// and general number "G". The boolean styles set only the value and leave the style null.
        /// </summary>
        internal static bool FormatNamed(object Expression, string Style, CultureInfo culture, ref object convertedExpression, ref string convertedStyle)
        {
            int Length;
            bool blnValue;
            double dblValue;
            DateTime dtValue;

            // Only deals with one or two word strings
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentCulture;
            }
            // The switch on length, then on one distinguishing character, avoids a full
            // case-insensitive comparison against every name; the Equals call still confirms the
            // whole string.
            Length = Style.Length;
            // Both outputs start as null, so a conversion that throws part way leaves null behind
            // for the caller to detect.
            convertedExpression = null;
            convertedStyle = null;
            switch (Length)
            {
                case 5:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 'f' || firstChar == 'F')
                        {
                            if (Style.Equals("fixed", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dblValue = DoubleType.FromObject(Expression, culture);
                                convertedExpression = dblValue;
                                convertedStyle = "0.00";
                                return true;
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 'y' || firstChar == 'Y')
                        {
                            if (Style.Equals("yes/no", StringComparison.InvariantCultureIgnoreCase))
                            {
                                blnValue = BooleanType.FromObject(Expression);
                                convertedExpression = blnValue;
                                return true;
                            }
                        }
                        else if (firstChar == 'o' || firstChar == 'O')
                        {
                            if (Style.Equals("on/off", StringComparison.InvariantCultureIgnoreCase))
                            {
                                blnValue = BooleanType.FromObject(Expression);
                                convertedExpression = blnValue;
                                return true;
                            }
                        }
                        break;
                    }
                case 7:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 'p' || firstChar == 'P')
                        {
                            if (Style.Equals("percent", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dblValue = DoubleType.FromObject(Expression, culture);
                                convertedExpression = dblValue;
                                convertedStyle = "0.00%";
                                return true;
                            }
                        }
                        break;
                    }
                case 8:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 's' || firstChar == 'S')
                        {
                            if (Style.Equals("standard", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dblValue = DoubleType.FromObject(Expression, culture);
                                convertedExpression = dblValue;
                                convertedStyle = "N2";
                                return true;
                            }
                        }
                        else if (firstChar == 'c' || firstChar == 'C')
                        {
                            if (Style.Equals("currency", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dblValue = DoubleType.FromObject(Expression, culture);
                                convertedExpression = dblValue;
                                convertedStyle = "C";
                                return true;
                            }
                        }
                        break;
                    }
                case 9:
                    {
                        // For nine-character styles index 5 is the first letter of the second
                        // word: "long time" has 't' there and "long date" has 'd'.
                        char firstChar = Style[5];
                        if (firstChar == 't' || firstChar == 'T')
                        {
                            if (Style.Equals("long time", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dtValue = DateType.FromObject(Expression, culture);
                                convertedExpression = dtValue;
                                convertedStyle = "T";
                                return true;
                            }
                        }
                        else if (firstChar == 'd' || firstChar == 'D')
                        {
                            if (Style.Equals("long date", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dtValue = DateType.FromObject(Expression, culture);
                                convertedExpression = dtValue;
                                convertedStyle = "D";
                                return true;
                            }
                        }
                        break;
                    }
                case 10:
                    {
                        // Index 6 tells the ten-character names apart: "true/false" has 'a',
                        // "short time" 't', "short date" 'd', "scientific" 'i'.
                        char thirdChar = Style[6];
                        switch (thirdChar)
                        {
                            case 'A':
                            case 'a':
                                if (Style.Equals("true/false", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    blnValue = BooleanType.FromObject(Expression);
                                    convertedExpression = blnValue;
                                    return true;
                                }
                                break;
                            case 'T':
                            case 't':
                                if (Style.Equals("short time", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dtValue = DateType.FromObject(Expression, culture);
                                    convertedExpression = dtValue;
                                    convertedStyle = "t";
                                    return true;
                                }
                                break;
                            case 'D':
                            case 'd':
                                if (Style.Equals("short date", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dtValue = DateType.FromObject(Expression, culture);
                                    convertedExpression = dtValue;
                                    convertedStyle = "d";
                                    return true;
                                }
                                break;
                            case 'I':
                            case 'i':
                                if (Style.Equals("scientific", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dblValue = DoubleType.FromObject(Expression, culture);
                                    convertedExpression = dblValue;
                                    // NaN and infinities cannot be shown in exponent form, so they
                                    // get "G", which the number path later maps to "General" and
                                    // so to text.
                                    if (double.IsNaN(dblValue) || double.IsInfinity(dblValue))
                                    {
                                        convertedStyle = "G";
                                    }
                                    else
                                    {
                                        convertedStyle = "0.00E+00";
                                    }
                                    return true;
                                }
                                break;
                        }
                        break;
                    }
                case 11:
                    {
                        // Index 7 is the first letter of the second word in "medium time" and
                        // "medium date".
                        char firstChar = Style[7];
                        if (firstChar == 't' || firstChar == 'T')
                        {
                            if (Style.Equals("medium time", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dtValue = DateType.FromObject(Expression, culture);
                                convertedExpression = dtValue;
                                convertedStyle = "T";
                                return true;
                            }
                        }
                        else if (firstChar == 'd' || firstChar == 'D')
                        {
                            if (Style.Equals("medium date", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dtValue = DateType.FromObject(Expression, culture);
                                convertedExpression = dtValue;
                                convertedStyle = "D";
                                return true;
                            }
                        }
                        break;
                    }
                case 12:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 'g' || firstChar == 'G')
                        {
                            if (Style.Equals("general date", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dtValue = DateType.FromObject(Expression, culture);
                                convertedExpression = dtValue;
                                convertedStyle = "G";
                                return true;
                            }
                        }
                        break;
                    }
                case 14:
                    {
                        char firstChar = Style[0];
                        if (firstChar == 'g' || firstChar == 'G')
                        {
                            if (Style.Equals("general number", StringComparison.InvariantCultureIgnoreCase))
                            {
                                dblValue = DoubleType.FromObject(Expression, culture);
                                convertedExpression = dblValue;
                                convertedStyle = "G";
                                return true;
                            }
                        }
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Routes by value type: numeric types go to the number path and DateTime to the date path.
        /// Any other type returns false with the format unchanged, and the caller then stores "@".
        /// </summary>
        internal static bool ConvertExcelFormat(FormatDefinition formatDef, out string excelFormat)
        {
            switch (Type.GetTypeCode(formatDef.ValueType))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return ConvertNumberExcelFormat(formatDef, out excelFormat);
                case TypeCode.DateTime:
                    return ConvertDateTimeExcelFormat(formatDef, out excelFormat);
                default:
                    excelFormat = formatDef.OutputFormat;
                    return false;
            }
        }

        /// <summary>
        /// Returns true with a spreadsheet number format, or false when the format should fall back
        /// to text. A short .NET standard code such as "C" or "N2" is first expanded with the
        /// culture's number rules; the result, or the original custom format, is then rewritten by
        /// ConvertNumberFormatPattern.
        /// </summary>
        private static bool ConvertNumberExcelFormat(FormatDefinition formatDef, out string excelFormat)
        {
            excelFormat = formatDef.OutputFormat;
            // A currency culture of 0 means "same as the format culture"; if both are 0, the
            // invariant culture is used for the mapping and no currency symbol is bracketed.
            int currencyCultureId = formatDef.CurrencyCultureId == 0 ? formatDef.CultureId : formatDef.CurrencyCultureId;
            // One letter followed by up to two digits, e.g. "C", "N2", "E10"; anything longer is
            // treated as a custom pattern.
            if (Regex.IsMatch(excelFormat, @"^[A-Za-z]\d{0,2}$")) // we have a specified dot net numeric format
            {
                CultureInfo numberCulture = GetCultureInfo(currencyCultureId);
                if (numberCulture == null) // CultureInfo is not supported
                    return false;
                // Example: "N2", for a culture whose NumberNegativePattern is 1 and whose negative
                // sign is "-", maps to "#,##0.00;-#,##0.00".
                string mappedFormat = MapNumberFormat(excelFormat, numberCulture);

                // "G", "R" and "X" map to "General", and a letter missing from the map comes back
                // unchanged; both cases return false, so the caller writes text.
                if (mappedFormat == "General" || mappedFormat.Equals(excelFormat))
                    return false;//"d", "x","R" 

                excelFormat = mappedFormat;
            }

            // Even the mapped format passes through here, so currency symbols inserted by
            // GenerateCurrencyFormat are turned into bracketed locale tokens.
            if (!ConvertNumberFormatPattern(currencyCultureId, ref excelFormat))
                return false;

            // An empty pattern would leave the cell without a format, so "General" is used.
            if (String.IsNullOrEmpty(excelFormat))
                excelFormat = "General";

            return true;
        }

        /// <summary>
        /// Expands a single-letter .NET standard numeric format into a spreadsheet pattern using
        /// the per-culture map; the digits after the letter set the precision and otherwise the
        /// entry's default applies. Example: "E" yields "0.000000E+000", and "E0" yields "0E+000".
        /// </summary>
        private static string MapNumberFormat(string dotNetNumberFormat, CultureInfo cultureInfo)
        {
            if (String.IsNullOrEmpty(dotNetNumberFormat))
                return null;

            IDictionary<string, FormatMapEntry> map;
            // Maps are cached by culture name, so each culture's NumberFormatInfo is read once.
            if (!NumberFormatMaps.TryGetValue(cultureInfo.Name, out map))
            {
                map = BuildNumberFormatMap(cultureInfo.NumberFormat);
                NumberFormatMaps.TryAdd(cultureInfo.Name, map);
            }

            FormatMapEntry entry;
            // Map keys are lower case, so "N2" and "n2" both find the "n" entry; the letter must
            // be followed by nothing or by a digit.
            if (map.TryGetValue(dotNetNumberFormat[0].ToString().ToLower(), out entry) &&
                (dotNetNumberFormat.Length == 1 || Char.IsDigit(dotNetNumberFormat[1])))
            {
                int precision;
                // For a bare letter the substring is empty and TryParse fails, which selects the
                // default precision, e.g. CurrencyDecimalDigits for "C".
                if (!Int32.TryParse(dotNetNumberFormat.Substring(1), out precision))
                    precision = entry.DefaultPrecision;
                // The precision becomes that many zero placeholders: "N3" gives "000".
                string format = precision > 0 ? new string('0', precision) : string.Empty;
                // Non-integral entries need a decimal point before the zeros; integral ones such
                // as "d" do not, so "D5" gives "00000;-00000" with a "-" negative sign.
                if (!entry.IsIntegral && precision > 0)
                    format = "." + format;

                // Each map entry holds a {0} slot where the decimal part goes, so it may appear in
                // both sections.
                return String.Format(entry.Format, format);
            }
            else
            {
                // Normalises exponent markers to upper case with an explicit sign; given the
                // caller's pattern check this branch sees only letters absent from the map, which
                // come back unchanged.
                return dotNetNumberFormat
                    .Replace("e+0", "E+0")
                    .Replace("e-0", "E-0")
                    .Replace("E0", "E-0")
                    .Replace("e0", "E-0");
            }
        }

        /// <summary>
        /// One entry of a culture's number map: a format with a {0} slot for the decimal digits,
        /// the precision used when the code gives none, and whether the type takes no decimal
        /// point.
        /// </summary>
        private struct FormatMapEntry
        {
            public readonly string Format;
            public readonly int DefaultPrecision;
            public readonly bool IsIntegral;
            public FormatMapEntry(string format, int precision, bool isIntegral)
            {
                Format = format;
                DefaultPrecision = precision;
                IsIntegral = isIntegral;
            }

            /// <summary>
            /// A default precision of 0 marks the entry as integral.
            /// </summary>
            public FormatMapEntry(string format, int precision) : this(format, precision, precision == 0) { }

            /// <summary>
            /// Integral entries default to a precision of 1, i.e. a single "0".
            /// </summary>
            public FormatMapEntry(string format, bool isIntegral) : this(format, isIntegral ? 1 : 0, isIntegral) { }
        }

        /// <summary>
        /// Builds the map for the letters handled in MapNumberFormat; "g", "r" and "x" map to
        /// "General", which the caller treats as unconvertible.
        /// </summary>
        private static IDictionary<string, FormatMapEntry> BuildNumberFormatMap(NumberFormatInfo numberFormatInfo)
        {
            var result = new Dictionary<string, FormatMapEntry>();
            // Currency uses the culture's own positive and negative patterns and symbol.
            result["c"] = new FormatMapEntry(GenerateCurrencyFormat(numberFormatInfo), numberFormatInfo.CurrencyDecimalDigits, false);
            // "d" has no group separators, so for a "-" negative sign it becomes "{0};-{0}" before
            // the digits are filled in.
            result["d"] = new FormatMapEntry(GenerateNumberFormat(numberFormatInfo, "{0}"), true);
            // Exponent format: six decimals by default, three exponent digits.
            result["e"] = new FormatMapEntry("0{0}E+000", 6);
            result["f"] = new FormatMapEntry(GenerateNumberFormat(numberFormatInfo, "0{0}"), numberFormatInfo.NumberDecimalDigits);
            result["g"] = new FormatMapEntry("General", false);
            result["n"] = new FormatMapEntry(GenerateNumberFormat(numberFormatInfo, "#,##0{0}"), numberFormatInfo.NumberDecimalDigits);
            result["p"] = new FormatMapEntry("#,##0{0}%", numberFormatInfo.PercentDecimalDigits);
            result["r"] = new FormatMapEntry("General", false);
            result["x"] = new FormatMapEntry("General", true);
            return result;
        }

        /// <summary>
        /// Builds "positive;negative" from the culture's currency patterns. Example: pattern 0 and
        /// negative pattern 0 with symbol "$" give "$#,##0{0};($#,##0{0})".
        /// </summary>
        private static string GenerateCurrencyFormat(NumberFormatInfo numberFormatInfo)
        {
            StringBuilder sb = new StringBuilder();
            // An out-of-range pattern number falls back to the first pattern.
            sb.Append(numberFormatInfo.CurrencyPositivePattern < positiveCurrencyPatterns.Length ? positiveCurrencyPatterns[numberFormatInfo.CurrencyPositivePattern] : positiveCurrencyPatterns[0]);
            sb.Append(";");
            sb.Append(numberFormatInfo.CurrencyNegativePattern < negativeCurrencyPatterns.Length ? negativeCurrencyPatterns[numberFormatInfo.CurrencyNegativePattern] : negativeCurrencyPatterns[0]);
            // The symbol is substituted before the sign and digit placeholders, so the "n" and "-"
            // replacements also act on any matching characters in the inserted symbol.
            sb.Replace("$", numberFormatInfo.CurrencySymbol);
            sb.Replace("-", numberFormatInfo.NegativeSign);
            // The {0} left in the digits is later filled by String.Format in MapNumberFormat.
            sb.Replace("n", "#,##0{0}");
            return sb.ToString();
        }

        /// <summary>
        /// Builds "positive;negative" with a plain positive section and the culture's negative
        /// number pattern, then puts the given digit template where "n" stands.
        /// </summary>
        private static string GenerateNumberFormat(NumberFormatInfo numberFormatInfo, string number)
        {
            StringBuilder sb = new StringBuilder("n;");
            sb.Append(numberFormatInfo.NumberNegativePattern < negativeNumberPatterns.Length ? negativeNumberPatterns[numberFormatInfo.NumberNegativePattern] : negativeNumberPatterns[1]);
            // The sign is replaced before "n", so the digit template itself is not touched by this
            // step.
            sb.Replace("-", numberFormatInfo.NegativeSign);
            sb.Replace("n", number);
            return sb.ToString();
        }

        /// <summary>
        /// Rewrites a .NET numeric format into spreadsheet syntax one character at a time,
        /// returning false only when ConvertCommonPattern rejects a character. Digit placeholders,
        /// '%', ',' and ';' are kept, exponents are normalised, bracketed parts are copied, the
        /// culture's currency symbol becomes a "[$symbol-hexID]" token and other characters go
        /// through ConvertCommonPattern.
        /// </summary>
        private static bool ConvertNumberFormatPattern(int currencyCultureId, ref string excelFormat)
        {
            StringBuilder sb = new StringBuilder();
            string oData = excelFormat;
            bool bInnumberFormat = false;

            // Looks up the symbol to bracket; with an ID of 0 or an unknown culture there is none,
            // and currency text is handled like any other character.
            string currencySymbol = null;
            if (currencyCultureId != 0)
            {
                CultureInfo culture = GetCultureInfo(currencyCultureId);
                if (culture != null)
                {
                    currencySymbol = culture.NumberFormat.CurrencySymbol;
                }
            }
            int currencyLength = currencySymbol == null ? 0 : currencySymbol.Length;

            int semicolonCount = 0;

            int len = oData.Length;
            for (int k = 0; k < len; k++)
            {
                // The symbol match is tried before the character switch, so a multi-character
                // symbol is consumed as a whole and a "$" symbol never reaches the literal '$'
                // case.
                if (currencyLength > 0 && k + currencyLength - 1 < len && oData.Substring(k, currencyLength) == currencySymbol)
                {
                    sb.Append("[$");
                    sb.Append(currencySymbol);
                    sb.Append("-");
                    // The ID is written in hex: an ID of 1033 gives "409", so a "$" symbol becomes
                    // "[$$-409]".
                    sb.Append(Convert.ToString(currencyCultureId, 16));
                    sb.Append("]");
                    k += currencyLength - 1;
                    continue;
                }

                char c = oData[k];
                switch (c)
                {
                    // These mark that the current section has started its digits, which decides
                    // whether a following 'E' is an exponent or literal text.
                    case '#':
                    case '.':
                    case '0':
                        sb.Append(c);
                        bInnumberFormat = true;
                        break;
                    // Copied as they are; they do not start a digit run, so "%E" still treats the
                    // E as text.
                    case '%':
                    case ',':
                        sb.Append(c);
                        break;
                    // Each section starts without digits; the count feeds the four-section check
                    // after the loop.
                    case ';':
                        ++semicolonCount;

                        sb.Append(c);
                        bInnumberFormat = false;
                        break;
                    // 'E' is an exponent only after a digit placeholder in the same section and
                    // when followed by an optional sign and at least one digit; otherwise it is
                    // escaped as a literal.
                    case 'E':
                    case 'e':
                        {
                            if (!bInnumberFormat)
                            {
                                sb.Append('\\');
                                sb.Append(c);
                            }
                            else
                            {
                                // Holds the characters read ahead, so that they can be written
                                // back as an escaped literal if the exponent turns out to be
                                // incomplete.
                                StringBuilder removedString = new StringBuilder();
                                removedString.Append(c);
                                bool hasSign = false;
                                // 'E' is the last character: there is no exponent to read, so it
                                // is written as a literal.
                                if (k + 1 >= len)
                                {
                                    sb.Append('\\');
                                    sb.Append(removedString);
                                    break;
                                }
                                k++;
                                c = oData[k];
                                // 'E' directly before a section separator is literal; k is stepped
                                // back so the ';' is handled by the next iteration.
                                if (c == ';')
                                {
                                    sb.Append('\\');
                                    sb.Append(removedString);
                                    k--;
                                    break;
                                }
                                // An explicit sign is kept as it is, e.g. "E+00".
                                if (c == '-' || c == '+')
                                {
                                    hasSign = true;
                                    removedString.Append(c);
                                    if (k + 1 >= len)
                                    {
                                        sb.Append('\\');
                                        sb.Append(removedString);
                                        break;
                                    }
                                    k++;
                                    c = oData[k];
                                }
                                // A sign or 'E' not followed by a digit is escaped as text; k is
                                // stepped back so the offending character is processed normally.
                                if (!char.IsNumber(c))
                                {
                                    sb.Append('\\');
                                    sb.Append(removedString);
                                    k--;
                                    break;
                                }
                                // An unsigned exponent gets "-", so "0.00e3" becomes "0.00E-3".
                                if (!hasSign)
                                {
                                    removedString.Append('-');
                                }
                                // Lower-case 'e' is normalised to 'E' after validation succeeds.
                                removedString[0] = 'E';
                                // Copies the whole run of exponent digits, then steps k back one
                                // so the loop's k++ lands on the first character after them.
                                do
                                {
                                    removedString.Append(c);
                                    k++;
                                    if (k >= len) break;
                                    c = oData[k];
                                } while (char.IsNumber(c));
                                sb.Append(removedString);
                                k--;
                                break;
                            }
                            break;
                        }
                    // Bracketed parts, such as locale or colour tokens, are copied verbatim up to
                    // the matching ']', and scanning resumes after it.
                    case '[':
                        {
                            int n = oData.IndexOf(']', k);
                            if (n > k)
                            {
                                sb.Append(oData.Substring(k, n - k + 1));
                                k = n;
                            }
                        }
                        break;
                    // All other characters (spaces, quotes, letters, digits 1 to 9 and so on) are
                    // quoted, escaped or copied by ConvertCommonPattern.
                    default:
                        if (!ConvertCommonPattern(ref k, excelFormat, sb))
                        {
                            return false;
                        }
                        break;
                }
            }

            // if there are 3 semicolon in the format  and the 4th(last) section contains only text, it should be treated as unsupported.
            // We should make the last section surrounded by double quotes to support this kind of format
            if (semicolonCount == 3)
            {
                // Applies to a four-section format whose last section is non-empty and holds no
                // '@', double quote or backslash; that section is wrapped in double quotes.
                // Example: "0;(0);0;--" ends as "0;(0);0;\"--\"".
                string[] partialAssociations = sb.ToString().Split(new char[] { ';' });
                if (partialAssociations.Length == 4 &&
                    !partialAssociations[3].Contains("@") &&
                    !partialAssociations[3].Contains("\"") &&
                    partialAssociations[3].Length > 0 && !partialAssociations[3].Contains("\\"))
                {
                    partialAssociations[3] = "\"" + partialAssociations[3] + "\"";
                    sb.Clear();
                    sb.Append(partialAssociations[0]).Append(';')
                        .Append(partialAssociations[1]).Append(';')
                        .Append(partialAssociations[2]).Append(';')
                        .Append(partialAssociations[3]);
                }
            }

            excelFormat = sb.ToString();
            return true;
        }

        /// <summary>
        /// Converts a .NET date/time format to a spreadsheet date format, adding a "[$-hexID]"
        /// locale prefix and a ";@" text section when the culture ID is non-zero or invariant rules
        /// are forced. Returns false, which makes the caller write text, on an empty format, an
        /// unknown culture or any specifier that cannot be expressed.
        /// </summary>
        private static bool ConvertDateTimeExcelFormat(FormatDefinition formatDef, out string excelFormat)
        {
            excelFormat = formatDef.OutputFormat;
            // The null output matters to no one here, because the false return already sends the
            // caller to "@".
            if (String.IsNullOrEmpty(excelFormat))
            {
                excelFormat = null;
                return false;
            }

            bool bForceInvariant = false;
            // GetCultureInfo returns the invariant culture for ID 0 and null for an ID that cannot
            // be built.
            CultureInfo currentCulture = GetCultureInfo(formatDef.CultureId);
            if (currentCulture == null) // CultureInfo is not supported
                return false;

            // A format equal to the culture's short date pattern is returned as it is, without
            // conversion or locale prefix.
            if (currentCulture.DateTimeFormat.ShortDatePattern == formatDef.OutputFormat)
            {
                excelFormat = currentCulture.DateTimeFormat.ShortDatePattern;
                return true;
            }
            else if (excelFormat.Length == 1) //standard format
            {
                // These standard formats follow fixed invariant-culture rules, so the prefix later
                // uses the invariant LCID instead of the format's culture.
                if (excelFormat == "r" || excelFormat == "R" || excelFormat == "s" || excelFormat == "u")
                {
                    bForceInvariant = true;
                }

                // A one-character standard format is first expanded to the culture's first
                // matching custom pattern, which is then converted like any custom format.
                if (!ConvertDateTimeFormatStandard(currentCulture, ref excelFormat))
                    return false;
            }

            // Standard and custom formats both end up here as a custom pattern.
            if (!ConvertDateTimeFormatPattern(currentCulture, ref excelFormat))
                return false;

            if (formatDef.CultureId != 0 || bForceInvariant)
            {
                // ConvertCalendarCultureID swaps listed IDs for the values in its table; others
                // pass through. Example: ID 1033, not in the table, gives "[$-409]" + format +
                // ";@", and forced invariant gives "[$-7f]".
                int cultureLCID = ConvertCalendarCultureID(bForceInvariant ? INVARIANT_CULTURE_LCID : formatDef.CultureId);
                excelFormat = String.Format("[$-{0}]", Convert.ToString(cultureLCID, 16)) + excelFormat + ";@";
            }
            return true;
        }

        /// <summary>
        /// "U" is refused, and any character the culture does not recognise as a standard format
        /// throws ArgumentException, which is turned into false.
        /// </summary>
        private static bool ConvertDateTimeFormatStandard(CultureInfo culture, ref string excelFormat)
        {
            if (excelFormat == "U")
            {
                return false;
            }
            else
            {
                try
                {
                    // GetAllDateTimePatterns can list several patterns for one letter; the first
                    // is used.
                    excelFormat = culture.DateTimeFormat.GetAllDateTimePatterns(excelFormat[0])[0];
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rewrites a .NET custom date/time pattern into spreadsheet syntax and returns false for
        /// unsupported specifiers. Date and time letters are copied, 't' becomes "A/P" or "AM/PM",
        /// '/' and ':' become the culture's separators and other characters go through
        /// ConvertCommonPattern. The patterns builder records the specifier letters seen, in order,
        /// for the overlap and m-only checks.
        /// </summary>
        private static bool ConvertDateTimeFormatPattern(CultureInfo culture, ref string excelFormat)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder patterns = new StringBuilder();
            // Index of the last specifier letter, used to spot two specifiers separated only by
            // '%'.
            int lastPatternPos = -1;
            // Set by a '%' and cleared after the next character, marking that character as a
            // single-letter custom specifier.
            bool inSingleCustomFormat = false;
            // Whether the previous specifier letter was written with '%'.
            bool lastIsSingleCustomFormat = false;

            // A culture with neither designator gets no AM/PM marker; 't' specifiers are then
            // dropped.
            bool hasAmDesignator = !(String.IsNullOrEmpty(culture.DateTimeFormat.AMDesignator) && String.IsNullOrEmpty(culture.DateTimeFormat.PMDesignator));

            char[] oData = excelFormat.ToCharArray();
            int idxChar = 0;
            int charLength = oData.Length;

            // Records each specifier letter. When a '%'-marked letter sits next to the same
            // letter, an empty quoted string is inserted between them so the two stay separate
            // specifiers. Example: "h%h" becomes h""h instead of hh, which would be read as one
            // two-digit hour.
            Action<char> appendPatternIfNeeded = (c) =>
            {
                if (lastIsSingleCustomFormat || (inSingleCustomFormat && lastPatternPos >= 0 && lastPatternPos == (idxChar - 2)))
                {
                    // overlapping patterns
                    if (patterns[patterns.Length - 1] == c)
                    {
                        sb.Append("\"\"");// make sharp empty to simulate 'hh' if % is added
                    }
                }
                lastIsSingleCustomFormat = inSingleCustomFormat;
                lastPatternPos = idxChar;
                patterns.Append(c);
            };

            // idxChar is shared with the lambda above, so the increments here are what it compares
            // against lastPatternPos.
            while (idxChar < charLength)
            {
                char c = oData[idxChar];
                // The '%' itself is not copied; it only marks the next character.
                if (c == '%')
                {
                    inSingleCustomFormat = true;
                    ++idxChar;
                    continue;
                }
                switch (c)
                {
                    // One or two 'g' characters both become "ggg".
                    case 'g':
                        //Era
                        if ((idxChar < charLength - 1) && (oData[idxChar + 1] == 'g'))
                        {
                            ++idxChar;
                        }
                        sb.Append("ggg");
                        break;

                    // Time zone offsets and fractional seconds have no spreadsheet equivalent
                    // here, so the whole format is refused.
                    case 'z': /* Time zone offset. For example: 8 */ return false;
                    case 'K': /* Time zone offset for sortable. For example: +08:00 */ return false;

                    case 'f': /* Fraction of second */ return false;
                    case 'F': /* Fraction of second without trailing zeros. */ return false;

                    // "t" becomes "A/P" and "tt" or longer becomes "AM/PM"; the extra 't'
                    // characters are consumed by the inner loop.
                    case 't':
                        if (hasAmDesignator)
                        {
                            appendPatternIfNeeded(c);
                            bool isSingle = true;
                            while (((idxChar + 1) < charLength) && (oData[idxChar + 1] == 't'))
                            {
                                isSingle = false;
                                ++idxChar;
                            }
                            if (isSingle)
                            {
                                sb.Append("A/P");
                            }
                            else
                            {
                                sb.Append("AM/PM");
                            }
                        }
                        break;

                    // Date and time letters are copied as they are. A space right after one gets a
                    // preceding backslash, so it is written as an escaped literal space; a
                    // backslash left at the very end is trimmed below.
                    case 'H':
                    case 'h':
                    case 'm':
                    case 's':
                    case 'Y':
                    case 'd':
                    case 'M':
                    case 'y':
                        appendPatternIfNeeded(c);
                        sb.Append(c);
                        if ((idxChar + 1) < charLength && oData[idxChar + 1] == ' ')
                        {
                            sb.Append('\\');
                        }
                        break;

                    case '.':
                        sb.Append(c);
                        break;

                    // The date and time separators are replaced by the culture's actual separator
                    // strings, since the spreadsheet pattern needs the characters themselves.
                    case '/':
                        foreach (char ch in culture.DateTimeFormat.DateSeparator)
                            sb.Append(ch);
                        break;

                    case ':':
                        foreach (char ch in culture.DateTimeFormat.TimeSeparator)
                            sb.Append(ch);
                        break;

                    // Quotes, escapes and other literals; ConvertCommonPattern may move idxChar
                    // past a quoted run.
                    default:
                        if (!ConvertCommonPattern(ref idxChar, excelFormat, sb))
                            return false;
                        break;
                }
                inSingleCustomFormat = false;
                ++idxChar;
            }
            // A format whose specifiers are all 'm' is refused: in spreadsheet codes an 'm' with
            // no hour or second beside it means month, whereas in .NET it means minutes.
            if (patterns.Length != 0) // only 'm'?
            {
                bool mOnly = true;
                foreach (char ch in patterns.ToString())
                {
                    if (ch != 'm')
                    {
                        mOnly = false;
                        break;
                    }
                }
                if (mOnly)
                {
                    return false;
                }
            }
            // Trailing escape characters and spaces left by the space handling above are removed.
            excelFormat = sb.ToString().TrimEnd(new char[] { '\\', ' ' });//remove the last '\' added.
            return true;
        }

        /// <summary>
        /// Replaces a culture ID by the value listed in a small fixed table for use in the
        /// "[$-...]" date prefix; IDs not listed are returned unchanged.
        /// </summary>
        private static int ConvertCalendarCultureID(int cultureId)
        {
            if (_specialCalendarCultures == null)
            {
                lock (_lockObj)
                {
                    if (_specialCalendarCultures == null)
                    {
                        _specialCalendarCultures = new Dictionary<int, int>();
                        _specialCalendarCultures.Add(1025, 0x106_0000 | 1025);
                        _specialCalendarCultures.Add(1054, 0x107_0000);
                        _specialCalendarCultures.Add(1125, 0x106_0000 | 1125);
                        _specialCalendarCultures.Add(1164, 0x6_0000 | 1164);
                        _specialCalendarCultures.Add(1123, 0x6_0000 | 1123);
                        _specialCalendarCultures.Add(3076, 2057);
                    }
                }
            }
            int calendarTypeId;
            // An ID found in the table is returned as stored; the locale prefix then shows its hex
            // form.
            if (_specialCalendarCultures.TryGetValue(cultureId, out calendarTypeId))
                return calendarTypeId;

            return cultureId;
        }

        /// <summary>
        /// Culture lookup shared by both paths: 0 means invariant, and an ID the platform cannot
        /// build gives null, which each caller treats as unsupported.
        /// </summary>
        private static CultureInfo GetCultureInfo(int cultureId)
        {
            if (cultureId == 0)
                return System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                return new CultureInfo(cultureId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Handles one character of a number or date pattern that the caller's switch did not
        /// claim, appending its spreadsheet form to sb. It may advance index over extra characters,
        /// leaving index on the last character it consumed so that the caller's increment moves
        /// past it. Every case here returns true.
        /// </summary>
        private static bool ConvertCommonPattern(ref int index, string chars, StringBuilder sb)
        {
            char c = chars[index];
            int length = chars.Length;
            switch (c)
            {
                // These characters are shown literally in spreadsheet formats without escaping, so
                // they are copied as they are.
                case ' ':
                case '$':
                case '(':
                case ')':
                case '+':
                case '-':
                    sb.Append(c);
                    return true;
                // Quoted text, in either quote style, is emitted as a double-quoted literal; a
                // missing closing quote is treated as if the text ran to the end of the pattern.
                case '"':
                case '\'':
                    {
                        // Inside single quotes a double quote is literal text and has to be
                        // escaped; inside double quotes the first '"' ends the run.
                        bool inDoubleQuotes = c == '"';
                        sb.Append('"');
                        int k;
                        for (k = index + 1; k < length; k++)
                        {
                            char ch = chars[k];
                            if (inDoubleQuotes)
                            {
                                if (ch == '"')
                                {
                                    k++;
                                    break;
                                }
                            }
                            else
                            {
                                if (ch == '\'')
                                {
                                    k++;
                                    break;
                                }
                                // A double quote inside single-quoted text closes the current
                                // literal, writes an escaped quote and reopens: 'a"b' becomes
                                // "a"\""b".
                                if (ch == '"')
                                {
                                    sb.Append('"');
                                    sb.Append("\\\"");
                                }
                            }
                            sb.Append(ch);
                        }
                        sb.Append('"');
                        // k is one past the closing quote, so index goes back one for the caller's
                        // increment.
                        index = k - 1;
                        return true;
                    }
                // A NUL character is written as the escaped digit zero.
                case '\0':
                    sb.Append('\\');
                    sb.Append('0');
                    return true;
                // An escape is copied together with the character it protects; a backslash at the
                // very end writes nothing.
                case '\\':
                    index++;
                    if (index < length)
                    {
                        sb.Append(c);
                        sb.Append(chars[index]);
                    }
                    return true;
                // '_' and the character after it are kept as a pair; a trailing '_' on its own is
                // escaped.
                case '_':
                    if (index + 1 >= length)
                    {
                        sb.Append("\\_");
                        return true;
                    }
                    sb.Append(c);
                    index++;
                    sb.Append(chars[index]);
                    return true;
                // Every other character, e.g. a letter or a digit 1 to 9, is escaped so the
                // spreadsheet treats it as literal text.
                default:
                    sb.Append('\\');
                    sb.Append(c);
                    return true;
            }
        }

        #region FormatNamed

        // Note: This Class only contains functions that are used in Format conversion
        private class StringType
        {
            /// <summary>
            /// Doubles and decimals are turned into strings with the general "G" format in this
            /// class.
            /// </summary>
            private const string GENERAL_FORMAT = "G";

            //Convert Value to String

            #region convert Value to String

            public static string FromObject(object Value)
            {
                return FromObject(Value, null);
            }

            /// <summary>
            /// Converts IConvertible values to strings by their type code, reads one-dimensional
            /// char arrays through CharArrayType, and throws InvalidCastException for anything
            /// else. Number and date strings depend on the given culture.
            /// </summary>
            public static string FromObject(object Value, CultureInfo culture)
            {
                IConvertible StringInterface;

                if (Value == null)
                {
                    return null;
                }

                StringInterface = null;

                // Values that are not IConvertible skip the type switch; only char arrays are then
                // accepted.
                if (Value is IConvertible)
                {
                    StringInterface = (IConvertible)Value;
                }

                if ((StringInterface != null))
                {
                    switch (StringInterface.GetTypeCode())
                    {
                        case TypeCode.Boolean:
                            {
                                return FromBoolean(StringInterface.ToBoolean(culture));
                            }

                        case TypeCode.Byte:
                            {
                                return FromByte(StringInterface.ToByte(culture));
                            }

                        case TypeCode.Int16:
                            {
                                return FromShort(StringInterface.ToInt16(culture));
                            }

                        case TypeCode.Int32:
                            {
                                return FromInteger(StringInterface.ToInt32(culture));
                            }

                        case TypeCode.Int64:
                            {
                                return FromLong(StringInterface.ToInt64(culture));
                            }

                        case TypeCode.Single:
                            {
                                return FromSingle(StringInterface.ToSingle(culture), culture.NumberFormat);
                            }

                        case TypeCode.Double:
                            {
                                return FromDouble(StringInterface.ToDouble(culture), culture.NumberFormat);
                            }

                        case TypeCode.Decimal:
                            {
                                return FromDecimal(StringInterface.ToDecimal(culture), culture.NumberFormat);
                            }

                        case TypeCode.String:
                            {
                                return StringInterface.ToString(culture);
                            }

                        case TypeCode.Char:
                            {
                                return FromChar(StringInterface.ToChar(culture));
                            }

                        case TypeCode.DateTime:
                            {
                                return FromDate(StringInterface.ToDateTime(culture));
                            }
                    }
                }
                else if ((Value is char[]))
                {
                    // Only a one-dimensional char array can be turned into a string here.
                    if (((Array)Value).Rank == 1)
                    {
                        return new string(CharArrayType.FromObject(Value));
                    }
                }
                throw new InvalidCastException("InvalidCast_FromTo" + Value.ToString());
            }

            /// <summary>
            /// Returns the platform's "True"/"False" strings regardless of culture.
            /// </summary>
            public static string FromBoolean(bool Value)
            {
                if ((Value))
                {
                    return bool.TrueString;
                }
                else
                {
                    return bool.FalseString;
                }
            }

            /// <summary>
            /// A null format and provider give the default number text in the thread's current
            /// culture.
            /// </summary>
            public static string FromByte(byte Value)
            {
                return Value.ToString(null, null);
            }

            public static string FromShort(short Value)
            {
                return Value.ToString(null, null);
            }

            public static string FromInteger(int Value)
            {
                return Value.ToString(null, null);
            }

            public static string FromLong(long Value)
            {
                return Value.ToString(null, null);
            }

            public static string FromSingle(float Value)
            {
                return FromSingle(Value, null);
            }

            public static string FromSingle(float Value, NumberFormatInfo NumberFormat)
            {
                return Value.ToString(null, NumberFormat);
            }

            public static string FromDouble(double Value)
            {
                return FromDouble(Value, null);
            }

            public static string FromDouble(double Value, NumberFormatInfo NumberFormat)
            {
                return Value.ToString(GENERAL_FORMAT, NumberFormat);
            }

            public static string FromDecimal(decimal Value)
            {
                return FromDecimal(Value, null);
            }

            public static string FromDecimal(decimal Value, NumberFormatInfo NumberFormat)
            {
                return Value.ToString(GENERAL_FORMAT, NumberFormat);
            }

            public static string FromChar(char Value)
            {
                return Value.ToString();
            }

            /// <summary>
            /// Chooses the shortest meaningful text: time only, date only, or both with "G". All
            /// use the current culture.
            /// </summary>
            public static string FromDate(DateTime Value)
            {
                long TimeTicks;

                TimeTicks = Value.TimeOfDay.Ticks;
                // Time only when the date part is zero (year 1 day 1, so the ticks are all time of
                // day) or when the date is 1899-12-30, the zero day of OLE Automation dates.
                if (TimeTicks == Value.Ticks || (Value.Year == 1899 && Value.Month == 12 && Value.Day == 30))
                {
                    return Value.ToString("T", null);
                }
                else if (TimeTicks == 0)
                {
                    return Value.ToString("d", null);
                }

                return Value.ToString(GENERAL_FORMAT, null);
            }
            #endregion

            // Functions

            #region StrCmp
            // This is different from common InternalStringCompare as
            // sLeft or sRight don't accept null
            public static int StrCmp(string sLeft, string sRight, bool TextCompare)
            {
                return StrCmp(sLeft, sRight, TextCompare, null);
            }
            /// <summary>
            /// Null strings compare as empty. With TextCompare the culture comparison ignores case,
            /// kana type, non-spacing marks and width; otherwise it is a plain ordinal comparison.
            /// </summary>
            public static int StrCmp(string sLeft, string sRight, bool TextCompare, CultureInfo culture)
            {
                if (culture == null)
                {
                    culture = Thread.CurrentThread.CurrentCulture;
                }
                if ((sLeft == null)) { sLeft = ""; }
                if ((sRight == null)) { sRight = ""; }

                if ((TextCompare))
                {
                    return culture.CompareInfo.Compare(sLeft, sRight, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreWidth);
                }
                else
                {
                    return String.CompareOrdinal(sLeft, sRight);
                }
            }
            #endregion

            // Checks to see if string is Hex or Oct,
            // If it is, function returns true and value in long int format
            // if not returns false
            // strings are in the format "&O123456" or "&H__ABCD", spaces are allowed
            public static bool IsHexOrOctValue(string Value, ref long i64Value)
            {
                char cTmp;
                int i;
                int j;
                // Leading spaces and ideographic spaces (U+3000) are skipped; any other character
                // before '&' means the string is not hex or octal.
                j = Value.Length;
                for (i = 0; i < j; i++)
                {
                    cTmp = Value[i];
                    if (cTmp == '&') { break; }

                    switch (cTmp)
                    {
                        case ' ':
                            continue;
                        case '\u3000':
                            continue;
                        default:
                            return false;
                    }
                }
                // No '&' was found at all.
                if (i >= j)
                {
                    return false;
                }

                // The character after '&' selects the radix and the rest is parsed. Example: "
                // &h1F" gives 31, and "&o17" gives 15.
                cTmp = Value[i + 1];
                string str = Value.Substring(i + 2);
                if (cTmp == 'h')
                {
                    //'Hex
                    i64Value = Convert.ToInt64(str, 16);
                    return true;
                }
                if (cTmp == 'o')
                {
                    //'Oct
                    i64Value = Convert.ToInt64(str, 8);
                    return true;
                }
                // An '&' followed by any other letter is reported as a FormatException, which
                // DoubleType.FromString and BooleanType.FromString catch and rethrow as their own
                // exceptions.
                throw new FormatException();
            }
        }

        /// <summary>
        /// Loose conversion to double used by FormatNamed for the numeric named styles.
        /// </summary>
        internal class DoubleType
        {

            // Convert Value to Double
            #region Convert Value to Double

            // Convert Decimal to Double
            private static double DecimalToDouble(IConvertible ValueInterface)
            {
                return Convert.ToDouble(ValueInterface.ToDecimal(null));
            }

            // NumberFormat will only get used for Strings
            public static double FromObject(object Value, CultureInfo culture)
            {
                return FromObject(Value, null, culture);
            }

            // This Function is really the only one called directly, this choses which function to
            // convert the object to double with. Only types where the conversion is trivial are done hear
            public static double FromObject(object Value, NumberFormatInfo NumberFormat, CultureInfo culture)
            {
                // Null gives 0. Booleans give 1 or 0, strings are parsed with hex/octal support,
                // and the byte, short, int, long, float, double and decimal codes convert
                // directly; every other type code throws InvalidCastException.
                IConvertible DoubleInterface;

                if ((Value == null))
                {
                    return 0.0;
                }
                DoubleInterface = null;

                // A value that is not IConvertible leaves the interface null and ends at the throw
                // below.
                try
                {
                    DoubleInterface = (IConvertible)Value;
                }
                catch (Exception)
                { }

                if ((DoubleInterface != null))
                {
                    switch (DoubleInterface.GetTypeCode())
                    {
                        case TypeCode.Boolean:
                            {
                                if (!DoubleInterface.ToBoolean(null))
                                {
                                    return 0;
                                }
                                else
                                {
                                    return 1.0;
                                }
                            }

                        case TypeCode.Byte:
                            {
                                if (Value is byte)
                                {
                                    return (double)((byte)Value);
                                }
                                else
                                {
                                    return (double)(DoubleInterface.ToByte(null));
                                }
                            }

                        case TypeCode.Int16:
                            {
                                if (Value is short)
                                {
                                    return (double)((short)Value);
                                }
                                else
                                {
                                    return (double)(DoubleInterface.ToInt16(null));
                                }
                            }

                        case TypeCode.Int32:
                            {
                                if (Value is int)
                                {
                                    return (double)((int)Value);
                                }
                                else
                                {
                                    return (double)(DoubleInterface.ToInt32(null));
                                }
                            }

                        case TypeCode.Int64:
                            {
                                if (Value is long)
                                {
                                    return (double)((long)Value);
                                }
                                else
                                {
                                    return (double)(DoubleInterface.ToInt64(null));
                                }
                            }

                        case TypeCode.Single:
                            {
                                if (Value is float)
                                {
                                    return (double)((float)Value);
                                }
                                else
                                {
                                    return (double)(DoubleInterface.ToSingle(null));
                                }
                            }

                        case TypeCode.Double:
                            {
                                if (Value is double)
                                {
                                    return (double)Value;
                                }
                                else
                                {
                                    return (double)DoubleInterface.ToDouble(null);
                                }
                            }

                        case TypeCode.Decimal:
                            {
                                return DecimalToDouble(DoubleInterface);
                            }

                        // Strings are parsed with the given culture; NumberFormat may be null, in
                        // which case Double.Parse uses the current culture's rules.
                        case TypeCode.String:
                            {
                                return FromString(DoubleInterface.ToString(culture), NumberFormat, culture);
                            }
                    }
                }
                throw new InvalidCastException("InvalidCast_FromTo" + Value.ToString() + " Double");
            }

            // From String to Double, changes Hex and Oct too
            public static double FromString(string Value, NumberFormatInfo NumberFormat, CultureInfo culture)
            {
                // Null is 0. Strings of the form "&h..." or "&o..." are read as integers,
                // everything else as a culture-aware number; parse failures become
                // InvalidCastException.
                long i64Value = 0;

                // Nothing is zero
                if ((Value == null))
                {
                    return 0;
                }

                // try to convert, if not try a format parse
                try
                {
                    if (FormatConverter.StringType.IsHexOrOctValue(Value, ref i64Value))
                    {
                        return i64Value;
                    }
                    else
                    {
                        return Parse(Value, NumberFormat, culture);
                    }
                }
                catch (FormatException e)
                {
                    throw new InvalidCastException("InvalidCast to double. " + e.ToString());
                }
            }
            #endregion

            // Parse Function
            #region Parse
            // Pass a format string to be parsed
            public static double Parse(string Value, CultureInfo culture)
            {
                return Parse(Value, culture.NumberFormat, culture);
            }

            // Pass a preconstructed numberformatnumber with format string already in Value
            // Saves time when you need to use the same thing over and over again (one line If's)
            public static double Parse(string Value, NumberFormatInfo NumberFormat, CultureInfo culture)
            {
                // First tries NumberStyles.Any, which includes currency symbols. If that throws
                // and the culture's currency and number decimal separators differ while the text
                // holds the number separator, it retries with the same styles minus
                // AllowCurrencySymbol; in every other case the original exception is rethrown.
                try
                {
                    // First, do a normal Cdbl.
                    return Double.Parse(Value, NumberStyles.Any, NumberFormat);
                }
                catch (Exception ex)
                {
                    // if the normal parse fails, retry with the general number styles
                    if (NumberFormat == null)//not specified, use the current culture
                        NumberFormat = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;
                    // The retry only helps when the separators differ and the number separator
                    // appears in the text, so the original exception is rethrown otherwise.
                    if (StringType.StrCmp(NumberFormat.CurrencyDecimalSeparator, NumberFormat.NumberDecimalSeparator, false) == 0 || InternalInStrBinary(0, Value, NumberFormat.NumberDecimalSeparator) == -1)
                        throw ex;
                    return double.Parse(Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowParentheses | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite, NumberFormat);
                }
            }
            #endregion

            #region InternalInStrBinary
            // Returns the index of the first instance of sFind that occurs in sSrg after position Start
            // Is a sub of Instr
            static int InternalInStrBinary(int StartPos, string sSrc, string sFind)
            {
                // Ordinal search for sFind in sSrc from StartPos. It returns -1 for an empty
                // source or a start beyond its length, and StartPos itself for an empty search
                // string.
                int lStartPos;
                int lSrcLen;

                if ((sSrc != null))
                {
                    lSrcLen = sSrc.Length;
                }
                else
                {
                    lSrcLen = 0;
                }

                if ((StartPos > lSrcLen || lSrcLen == 0))
                {
                    return -1;
                }
                else if ((sFind == null || sFind.Length == 0))
                {
                    return StartPos;
                }

                lStartPos = CultureInfo.InvariantCulture.CompareInfo.IndexOf(sSrc, sFind, StartPos, CompareOptions.Ordinal);
                return lStartPos;
            }
            #endregion
        }

        /// <summary>
        /// Loose conversion to bool used by FormatNamed for the yes/no, on/off and true/false
        /// styles.
        /// </summary>
        internal class BooleanType
        {

            #region Convert Value to Boolean

            // Convert Decimal to Boolean
            private static bool DecimalToBoolean(IConvertible ValueInterface)
            {
                return Convert.ToBoolean(ValueInterface.ToDecimal(null));
            }

            // This Function does all the real work, and in the case of a String object
            // calls FromString with the objects value of ToString
            public static bool FromObject(object Value)
            {
                IConvertible BooleanInterface;

                // Null counts as false.
                if (Value == null)
                {
                    return false;
                }
                BooleanInterface = null;

                try
                {
                    BooleanInterface = (IConvertible)Value;
                }
                catch (Exception)
                { }

                if ((BooleanInterface != null))
                {
                    switch (BooleanInterface.GetTypeCode())
                    {
                        case TypeCode.Boolean:
                            {
                                if (Value is bool)
                                {
                                    return (bool)Value;
                                }
                                else
                                {
                                    return BooleanInterface.ToBoolean(null);
                                }
                            }

                        // For the integer type codes only values greater than zero are true, so -1
                        // gives false; the float and double branches below treat any non-zero
                        // value as true.
                        case TypeCode.Byte:
                            {
                                if (Value is byte)
                                {
                                    return ((byte)Value) > 0;
                                }
                                else
                                {
                                    return BooleanInterface.ToByte(null) > 0;
                                }
                            }

                        case TypeCode.Int16:
                            {
                                if (Value is short)
                                {
                                    return ((short)Value) > 0;
                                }
                                else
                                {
                                    return BooleanInterface.ToInt16(null) > 0;
                                }
                            }

                        case TypeCode.Int32:
                            {
                                if (Value is int)
                                {
                                    return (int)Value > 0;
                                }
                                else
                                {
                                    return BooleanInterface.ToInt32(null) > 0;
                                }
                            }

                        case TypeCode.Int64:
                            {
                                if (Value is long)
                                {
                                    return (((long)Value) > 0);
                                }
                                else
                                {
                                    return (BooleanInterface.ToInt64(null) > 0);
                                }
                            }

                        case TypeCode.Single:
                            {
                                if (Value is float)
                                {
                                    return ((float)Value) != 0.0;
                                }
                                else
                                {
                                    return BooleanInterface.ToSingle(null) != 0.0;
                                }
                            }

                        case TypeCode.Double:
                            {
                                if (Value is double)
                                {
                                    return ((double)Value) != 0.0;
                                }
                                else
                                {
                                    return BooleanInterface.ToDouble(null) != 0.0;
                                }
                            }

                        // Decimals use Convert.ToBoolean, so any non-zero decimal is true.
                        case TypeCode.Decimal:
                            {
                                return DecimalToBoolean(BooleanInterface);
                            }

                        // Strings go through FromString with the current culture.
                        case TypeCode.String:
                            {
                                if (Value is string)
                                {
                                    return FromString((string)Value);
                                }
                                else
                                {
                                    return FromString(BooleanInterface.ToString(null));
                                }
                            }

                        default:
                            {
                                break;
                            }
                    }
                }
                // Char, DateTime, unsigned types and non-IConvertible values end here.
                throw new InvalidCastException("InvalidCast_FromTo" + Value.ToString() + "Boolean");
            }

            // Overloaded version uses the current culture as default
            public static bool FromString(string Value)
            {
                return FromString(Value, null);
            }

            /// <summary>
            /// Tries, in order, a case-insensitive match of "False"/"True" in the culture, a
            /// hex/octal literal (true when greater than zero), and finally a numeric parse (true
            /// when non-zero). Example: "&amp;h0" is false and "2.5" is true.
            /// </summary>
            public static bool FromString(string Value, CultureInfo culture)
            {
                long i64Value = 0;
                if (culture == null)
                {
                    culture = Thread.CurrentThread.CurrentCulture;
                }
                // Null is treated as an empty string; it matches neither name and so reaches the
                // parsing steps.
                if ((Value == null))
                {
                    Value = "";
                }

                try
                {
                    if (String.Compare(Value, bool.FalseString, true, culture) == 0)
                    {
                        return false;
                    }
                    else if (String.Compare(Value, bool.TrueString, true, culture) == 0)
                    {
                        return true;
                    }
                    else if (FormatConverter.StringType.IsHexOrOctValue(Value, ref i64Value))
                    {
                        return i64Value > 0;
                    }
                    else
                    {
                        return DoubleType.Parse(Value, culture) != 0;
                    }
                }
                catch (FormatException e)
                {
                    // Parse failures are rethrown as a general Exception wrapping the
                    // FormatException.
                    throw new Exception("InvalidCast", e);
                }
            }
            #endregion
        }

        /// <summary>
        /// Loose conversion to DateTime used by FormatNamed for the date and time styles.
        /// </summary>
        internal class DateType
        {
            // Convert Value to date
            #region Convert Value to date

            // Object convert interface to Date
            public static DateTime FromObject(object Value, CultureInfo culture)
            {
                IConvertible DateInterface;

                // Only DateTime values and strings convert; strings are parsed in the current
                // culture because the culture argument is not passed on.
                if (Value != null)
                {
                    DateInterface = null;

                    try
                    {
                        DateInterface = (IConvertible)Value;
                    }
                    catch (Exception)
                    { }

                    if ((DateInterface != null))
                    {
                        switch (DateInterface.GetTypeCode())
                        {
                            case TypeCode.DateTime:
                                {
                                    return DateInterface.ToDateTime(null);
                                }

                            case TypeCode.String:
                                {
                                    return FromString(DateInterface.ToString(null));
                                }
                        }
                    }
                }
                throw new InvalidCastException("InvalidCast_FromTo" + Value.ToString() + "Date");
            }

            public static DateTime FromString(string Value)
            {
                return FromString(Value, null);
            }

            /// <summary>
            /// Whitespace is allowed anywhere. NoCurrentDateDefault means a time-only string gets
            /// the date 0001-01-01 instead of today, which StringType.FromDate then treats as time
            /// only.
            /// </summary>
            public static DateTime FromString(string Value, CultureInfo culture)
            {
                DateTime ParsedDateValue;

                if (DateTime.TryParse(Value, culture, DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.NoCurrentDateDefault, out ParsedDateValue))
                {
                    return ParsedDateValue;
                }
                else
                {
                    // Only the first 32 characters of the input go into the exception message.
                    throw new InvalidCastException("InvalidCast_FromStringTo" + Left(Value, 32) + "Date");
                }
            }


            #region String Functions

            /// <summary>
            /// A negative length throws; a length of zero or a null string gives an empty string; a
            /// length at least as long as the string returns it unchanged.
            /// </summary>
            public static string Left(string str, int Length)
            {
                if (Length < 0)
                {
                    throw new ArgumentException("Argument_GEZero1", "Length");
                }
                else if ((Length == 0 || (str == null)))
                {
                    return "";
                }
                else if ((Length >= str.Length))
                {
                    return str;
                }
                else
                {
                    return str.Substring(0, Length);
                }
            }

            #endregion
            #endregion

        }
        /// <summary>
        /// Conversion to char arrays used when StringType.FromObject meets a char array.
        /// </summary>
        internal class CharArrayType
        {

            // Convert Value to Char Array
            #region Convert Value to Char Array

            public static char[] FromObject(object Value)
            {
                IConvertible StringInterface;
                // Null gives an empty array. A one-dimensional char array is returned as the same
                // instance; strings are split into new arrays and any other type throws
                // InvalidCastException.
                if (Value == null)
                {
                    return "".ToCharArray();
                }
                else if ((Value is char[]))
                {
                    if (((Array)Value).Rank == 1)
                    {
                        return (char[])Value;
                    }
                }

                StringInterface = null;

                try
                {
                    StringInterface = (IConvertible)Value;
                }
                catch (Exception)
                { }


                if ((StringInterface != null))
                {
                    if ((StringInterface.GetTypeCode() == TypeCode.String))
                    {
                        return StringInterface.ToString(null).ToCharArray();
                    }
                }

                throw new InvalidCastException("InvalidCast_FromTo" + Value.ToString() + "Char[]");
            }

            /// <summary>
            /// Null is treated as an empty string, so the result is an empty array rather than an
            /// exception.
            /// </summary>
            public static char[] FromString(string Value)
            {
                if (Value == null)
                {
                    Value = "";
                }
                return Value.ToCharArray();
            }

            #endregion
        }
        #endregion
    }
}
