/*
 * Turns text typed into a designer property grid into report-model expression values and turns
 * those values back into text, with one converter per kind of property. Each ConvertFrom parses
 * the string with ExpressionInfo.FromString. When a type descriptor context is present, it looks
 * up an IExpressionEvaluatorService through that context, rejects or accepts the parsed
 * expression, and folds constant expressions into literal values. Without a context or a service,
 * the parsed value comes back as is. The derived converters differ in the result types they allow,
 * in how constants are folded, and in what text they show for a stored value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// ExpressionInfoConverter. Convert from String to ExpressionInfo
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ExpressionInfoConverterBase : TypeConverter
    {

        /// <summary>
        /// Shared empty standard-values collection that derived converters can hand out; it is
        /// static, so every converter instance sees the same object.
        /// </summary>
        protected static TypeConverter.StandardValuesCollection EmptyValuesCollection = new TypeConverter.StandardValuesCollection(new StringCollection());

        /// <summary>
        /// Only string is added as an accepted source type; every other type is decided by the base
        /// TypeConverter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// An invalid expression raises ArgumentException with a resource message, which the
        /// property grid can show to the user. A constant is evaluated and stored as a String-typed
        /// literal, so a constant that evaluates to 3 becomes the text "3".
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                ExpressionInfo ret = ExpressionInfo.FromString(value as string);
                // With no context, as when TypeConverter.ConvertFromString(string) is called,
                // nothing is validated and the raw parse is returned.
                if (context != null)
                {
                    IExpressionEvaluatorService evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                    if (evalSrv != null)
                    {
                        if (!evalSrv.IsValid(ret))
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
                        }

                        if (ret.IsConstant)
                        {
                            // InvariantCulture keeps folded numbers and dates independent of the
                            // user's UI culture; for example, 1.5 is always stored as "1.5".
                            return ExpressionInfo.FromString(
                                System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture), ExpressionResultType.String);
                        }
                    }
                }
                return ret;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Empty expressions and null both become an empty string, a non-expression object falls
        /// back to its own ToString, and other destination types go to the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                ExpressionInfo exInfo = value as ExpressionInfo;
                if (exInfo != null)
                {
                    if (((exInfo == null) || exInfo.IsNullOrEmpty()))
                    {
                        return string.Empty;
                    }
                    return exInfo.ToString();
                }
                if (value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Gets indication whether string is a value expression
        /// </summary>
        protected static bool IsValueExpression(string expression)
        {
            // Trimming first lets input with leading blanks, such as "  =Fields!A.Value", still
            // count as a value expression; callers pass the original non-null input text.
            expression = expression.Trim();
            return expression.Length > 0 && expression.StartsWith("=", System.StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// Variant
    /// </summary>
    internal class VariantExpressionInfoConverter : ExpressionInfoConverterBase
    {
        /// <summary>
        /// Accepts any result type. The input is parsed as Variant, and a folded constant keeps the
        /// result type the parser gave it instead of being forced to String.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The input is replaced by its expanded form before parsing, so the later
                // IsValueExpression test and the literal path both see the expanded text, not what
                // was typed.
                value = ((string)value).ExpandShortenedText();
                var ret = ExpressionInfo.FromString(value as string, ExpressionResultType.Variant);
                if (context != null)
                {
                    IExpressionEvaluatorService evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                    if (evalSrv != null)
                    {
                        if (!evalSrv.IsValid(ret))
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
                        }

                        if (ret.IsConstant)
                        {
                            // A string constant typed without a leading '=' is kept verbatim
                            // rather than evaluated, so plain text such as abc stays abc; only an
                            // '='-prefixed constant is run through the evaluator.
                            if (ret.ResultType == ExpressionResultType.String && !IsValueExpression((string)value))
                                return ExpressionInfo.FromString((string)value, ExpressionResultType.String);

                            return ExpressionInfo.FromString(
                                System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture), ret.ResultType);
                        }
                    }
                }
                return ret;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StringExpressionInfoConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                ExpressionInfo ret = ExpressionInfo.FromString(value as string);
                // Null and plain literals (not flagged as expressions) return at once, so
                // validation and the result-type check apply only to real expressions.
                if (ret == null || !ret.IsExpression)
                    return ret;
                if (context != null)
                {
                    IExpressionEvaluatorService evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                    if (evalSrv != null)
                    {
                        if (!evalSrv.IsValid(ret))
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
                        }

                        // Only Variant and String results are allowed here; another result type
                        // gets its own message, distinct from the syntax-error message above.
                        if (ret.ResultType != ExpressionResultType.Variant && ret.ResultType != ExpressionResultType.String)
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionString);
                        }

                        if (ret.IsConstant)
                        {
                            if (ret.ResultType == ExpressionResultType.String && !IsValueExpression((string)value))
                                return ExpressionInfo.FromString((string)value, ExpressionResultType.String);

                            // Unlike the Variant converter, the folded value is always stored with
                            // String result type.
                            return ExpressionInfo.FromString(
                                System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture), ExpressionResultType.String);
                        }
                    }
                }
                return ret;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    internal class AnyStringExpressionInfoConverter : ExpressionInfoConverterBase
    {
        /// <summary>
        /// Permissive string converter: invalid expressions are not rejected but returned
        /// unchanged, so any text can be entered.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var str = value as string;
            if (str == null)
                return base.ConvertFrom(context, culture, value);

            ExpressionInfo ret = ExpressionInfo.FromString(str);
            if (context == null)
                return ret;

            var evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            if (evalSrv != null)
            {
                // An invalid expression skips constant folding and is kept as parsed.
                if (!evalSrv.IsValid(ret))
                    return ret;

                if (ret.IsConstant)
                {
                    if (ret.ResultType == ExpressionResultType.String && !IsValueExpression(str))
                        return ExpressionInfo.FromString(str, ExpressionResultType.String);

                    return ExpressionInfo.FromString(
                        System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture), ExpressionResultType.String);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds display text that can be typed back in: constants appear bare, and anything else
        /// gets an '=' prefix.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            var expressionInfo = value as ExpressionInfo;
            // This is checked before destinationType, so a value that is not an ExpressionInfo
            // becomes its ToString text (or empty for null) whatever type was requested.
            if (expressionInfo == null)
            {
                var str = value?.ToString();
                return str ?? string.Empty;
            }

            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            if (DesignerHelpers.IsEmptyExpression(expressionInfo))
                return string.Empty;

            var evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            // A missing service (null makes the comparison false) and an invalid expression are
            // treated alike, and the text is shown as an expression.
            if (evalSrv?.IsValid(expressionInfo) != true)
                return "=" + expressionInfo.Expression;

            // A constant that evaluates to a non-null value shows its bare text, for example abc,
            // while a non-constant one such as Fields!Name.Value is shown as "=Fields!Name.Value".
            return evalSrv.Evaluate(expressionInfo) != null && expressionInfo.IsConstant
                ? expressionInfo.Expression
                : "=" + expressionInfo.Expression;
        }
    }

    /// <summary>
    /// Maps between culture names stored in the report and culture display names shown in a
    /// drop-down, with an extra entry that stands for the default language, stored as an empty
    /// String expression.
    /// </summary>
    internal sealed class LanguageExpressionInfoConverter : ExpressionInfoConverterBase
    {
        // ReSharper disable once InconsistentNaming
        private string LanguageDefault = CommonResources.LanguageDefault;
        /// <summary>
        /// Fallback list for ConvertFrom: when text does not resolve to a specific culture, these
        /// neutral cultures are searched by display-name prefix.
        /// </summary>
        private readonly CultureInfo[] NeutralCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
        /// <summary>
        /// Keyed by display name and compared ignoring case, so a name picked from the drop-down or
        /// typed in another case is found directly. Where two specific cultures share a display
        /// name under that comparison (Mono lists ca-ES and ca-ES-valencia as "Catalan (Spain)"),
        /// the first one listed keeps it.
        /// </summary>
        private readonly IDictionary<string, CultureInfo> SpecificCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .GroupBy(a => a.DisplayName, System.StringComparer.InvariantCultureIgnoreCase).ToDictionary(
            a => a.Key,
            a => a.First(),
            System.StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Orders cultures by DisplayName case-insensitively under the installed UI culture. A pair
        /// with a null or non-CultureInfo member compares as equal (0).
        /// </summary>
        class CultureComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if (x != null && y != null)
                {
                    var cultureInfoX = x as CultureInfo;
                    var cultureInfoY = y as CultureInfo;
                    if (cultureInfoX != null && cultureInfoY != null)
                    {
                        return string.Compare(cultureInfoX.DisplayName, cultureInfoY.DisplayName, true, CultureInfo.InstalledUICulture);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Resolves typed or picked text to a stored culture name. The order is: the default label,
        /// then validation, then constant checks, then lookup by display name, then by culture
        /// name, then a neutral-culture prefix match.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
                return base.ConvertFrom(context, culture, value);

            ExpressionInfo ret = ExpressionInfo.FromString(value as string);
            // Without a context, nothing is resolved and the raw parse is returned.
            if (context == null)
            {
                return ret;
            }
            // An empty entry, or the default label in any letter case, is stored as an empty
            // String expression, which ConvertTo shows again as the default label.
            if (DesignerHelpers.IsEmptyExpression(ret) || ret.Expression.ToLower() == LanguageDefault.ToLower())
            {
                return ExpressionInfo.FromString(string.Empty, ExpressionResultType.String);
            }

            var evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            if (evalSrv == null)
            {
                return ret;
            }

            if (!evalSrv.IsValid(ret))
            {
                throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
            }

            // Non-constant expressions cannot be resolved at design time and are stored unchanged.
            if (!ret.IsConstant)
            {
                return ret;
            }

            // Only string constants can name a language; a constant of any other result type is
            // rejected.
            if (ret.ResultType != ExpressionResultType.String)
            {
                throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
            }

            if (DesignerHelpers.IsEmptyExpression(ret))
            {
                throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
            }

            // The evaluated text may be either a display name, such as one picked from the
            // drop-down, or a culture name typed directly.
            var code = evalSrv.Evaluate(ret) as string;
            var cultureCode = code.ToLower(CultureInfo.InstalledUICulture);

            try
            {
                CultureInfo specificCultyreInfo;
                // A display-name match wins; otherwise the text is tried as a culture name, and an
                // unknown name throws, which leads into the catch below.
                CultureInfo ci = SpecificCultures.TryGetValue(code, out specificCultyreInfo)
                    ? specificCultyreInfo
                    : new CultureInfo(code);

                // Even a valid culture name must map to one of the dictionary's display names. A
                // culture whose display name is not a key (for example a neutral culture) is sent
                // to the fallback.
                if (!SpecificCultures.ContainsKey(ci.DisplayName))
                {
                    throw new CultureNotFoundException(code);
                }

                // The culture's Name, such as en-US, is what gets stored, not the display name.
                return ExpressionInfo.FromString(ci.Name);
            }
            catch
            {
                // Fallback: the first neutral culture, in GetCultures order, whose display name
                // starts with the entered text, ignoring case. For example, "engl" can match
                // English and store "en".
                foreach (CultureInfo cultureInfo in NeutralCultures)
                {
                    if (cultureInfo.DisplayName.StartsWith(cultureCode, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return ExpressionInfo.FromString(cultureInfo.Name);
                    }
                }

                // Nothing matched, so the entry is rejected with the language-specific message.
                throw new System.ArgumentException(CommonResources.InvalidExpressionLanguage);
            }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Built once per instance and cached in _languageValues. Entry 0 is the default label,
        /// followed by every dictionary culture's display name in CultureComparer order, so the
        /// list has one more item than the dictionary.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (_languageValues == null)
            {
                var list = SpecificCultures.Values.ToArray();
                System.Array.Sort(list, new CultureComparer());
                int listLength = list.Length;
                ExpressionInfo[] array = new ExpressionInfo[listLength + 1];
                array[0] = ExpressionInfo.FromString(LanguageDefault);
                for (int i = 0; i < listLength; ++i)
                {
                    // Display names are offered rather than culture names; ConvertFrom maps a
                    // picked name back through the SpecificCultures lookup.
                    array[i + 1] = ExpressionInfo.FromString(list[i].DisplayName);
                }
                _languageValues = new TypeConverter.StandardValuesCollection(array);
            }
            return _languageValues;
        }
        TypeConverter.StandardValuesCollection _languageValues;

        /// <summary>
        /// Produces the text shown for a stored language. Empty becomes the default label, and a
        /// resolvable culture is shown through GetLanguage. Otherwise the expression text is shown,
        /// with an '=' prefix when it is treated as an expression.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            if (!(value is ExpressionInfo))
                return value?.ToString() ?? string.Empty;

            var exInfo = (ExpressionInfo)value;
            if (DesignerHelpers.IsEmptyExpression(exInfo))
                return LanguageDefault;

            // Values that are not String-typed, or text starting with a quote, are treated as
            // expressions; the rest are treated as literal culture names.
            if (exInfo.ResultType != ExpressionResultType.String || exInfo.Expression.StartsWith("\""))
            {
                var str = GetLanguage(exInfo.Expression, true);
                if (!string.IsNullOrEmpty(str))
                    return str;

                return "=" + exInfo.Expression;
            }
            else
            {
                var str = GetLanguage(exInfo.Expression, false);
                if (!string.IsNullOrEmpty(str))
                    return str;

                return exInfo.Expression;
            }
        }

        /// <summary>
        /// Resolves text first as a display name, then as a culture name. In expression mode it
        /// returns the culture Name wrapped in quotes with a leading '='; otherwise it returns the
        /// display name. It returns null when the text names no culture.
        /// </summary>
        private string GetLanguage(string str, bool expr)
        {
            var iredundantquotes = false;
            // Only spaces are trimmed, not other whitespace, before the text is looked up.
            str = str.TrimStart(' ').TrimEnd(' ');
            var istart = str.IndexOf('\"');
            var iend = str.LastIndexOf('\"');
            var sb = new System.Text.StringBuilder(str);
            if (istart == 0)
            {
                if (iend == str.Length - 1)
                {
                    if (str.Split('\"').Length == 1)
                    {
                        iredundantquotes = true;
                        sb = sb.Remove(iend, 1);
                        sb = sb.Remove(0, 1);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            try
            {
                CultureInfo specificCultyreInfo;
                // The same two-step lookup as ConvertFrom: the display-name dictionary first, then
                // construction by culture name.
                var cultureInfo = SpecificCultures.TryGetValue(sb.ToString(), out specificCultyreInfo)
                    ? specificCultyreInfo
                    : new CultureInfo(sb.ToString());
                // For example, en-US in expression mode yields the text ="en-US".
                if (expr)
                {
                    sb = new System.Text.StringBuilder(cultureInfo.Name);
                    sb = sb.Insert(0, '\"');
                    sb = sb.Append('\"');
                    sb = sb.Insert(0, '=');
                    return sb.ToString();
                }
                sb = new System.Text.StringBuilder(cultureInfo.DisplayName);
                if (iredundantquotes)
                {
                    sb = sb.Insert(0, '\"');
                    sb = sb.Append('\"');
                }
                return sb.ToString();
            }
            catch (System.ArgumentException)
            {
                // CultureNotFoundException derives from ArgumentException, so an unknown culture
                // name ends here and makes the caller fall back to the raw expression text.
                return null;
            }
        }

    }

    /// <summary>
    /// Boolean property converter: constants are normalised to True or False, and the drop-down
    /// offers the two bool strings.
    /// </summary>
    internal class BooleanExpressionInfoConverter : ExpressionInfoConverterBase
    {
        TypeConverter.StandardValuesCollection _standardValues;
        string[] _standardValuesStrings = new string[] { bool.TrueString, bool.FalseString };

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Shortened text is expanded before parsing, so the later evaluation sees the
                // expanded form.
                ExpressionInfo ret = ExpressionInfo.FromString(((string)value).ExpandShortenedText());
                if (context != null)
                {
                    IExpressionEvaluatorService evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                    if (evalSrv != null)
                    {
                        if (!evalSrv.IsValid(ret))
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
                        }

                        if (ret.IsConstant)
                        {
                            string stringValue = System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture);
                            if (stringValue == null)
                            {
                                throw new System.ArgumentException(CommonResources.InvalidExpressionBoolean);
                            }

                            try
                            {

                                // An empty result counts as false. Otherwise bool.Parse accepts
                                // only true or false, ignoring case and surrounding whitespace;
                                // text such as yes throws and is reported with the boolean
                                // message.
                                bool value2 = !string.IsNullOrEmpty(stringValue) && bool.Parse(stringValue);

                                // Stored as bool.ToString output, so " TRUE " becomes True.
                                return ExpressionInfo.FromString(value2.ToString(CultureInfo.InvariantCulture), ExpressionResultType.String);
                            }
                            catch
                            {
                                throw new System.ArgumentException(CommonResources.InvalidExpressionBoolean);
                            }
                        }
                    }
                }
                return ret;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Built once per instance. ConvertFromString passes no context, so these entries are plain
        /// parses of True and False and are never validated or folded.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (_standardValues == null)
            {
                object[] sv = new object[_standardValuesStrings.Length];
                int index = 0;
                foreach (string s in _standardValuesStrings)
                {
                    sv[index++] = ConvertFromString(s);
                }
                _standardValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(sv);
            }
            return _standardValues;
        }
    }

    /// <summary>
    /// Same as BooleanExpressionInfoConverter, except that a constant evaluating to empty text
    /// stays empty instead of becoming False, so the property can be left unset.
    /// </summary>
    internal class BooleanExpressionInfoConverterDefEmpty : ExpressionInfoConverterBase
    {
        TypeConverter.StandardValuesCollection _standardValues;
        string[] _standardValuesStrings = new string[] { bool.TrueString, bool.FalseString };

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                ExpressionInfo ret = ExpressionInfo.FromString(((string)value).ExpandShortenedText());
                if (context != null)
                {
                    IExpressionEvaluatorService evalSrv = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                    if (evalSrv != null)
                    {
                        if (!evalSrv.IsValid(ret))
                        {
                            throw new System.ArgumentException(CommonResources.InvalidExpressionFormat);
                        }

                        if (ret.IsConstant)
                        {
                            string stringValue = System.Convert.ToString(evalSrv.Evaluate(ret), CultureInfo.InvariantCulture);
                            if (stringValue == null)
                            {
                                throw new System.ArgumentException(CommonResources.InvalidExpressionBoolean);
                            }

                            try
                            {
                                // This is the only difference from the plain boolean converter:
                                // empty maps to ExpressionInfo.EmptyString rather than False.
                                if (string.IsNullOrEmpty(stringValue))
                                    return ExpressionInfo.EmptyString;

                                bool value2 = bool.Parse(stringValue);

                                return ExpressionInfo.FromString(value2.ToString(CultureInfo.InvariantCulture), ExpressionResultType.String);
                            }
                            catch
                            {
                                throw new System.ArgumentException(CommonResources.InvalidExpressionBoolean);
                            }
                        }
                    }
                }
                return ret;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (_standardValues == null)
            {
                object[] sv = new object[_standardValuesStrings.Length];
                int index = 0;
                foreach (string s in _standardValuesStrings)
                {
                    sv[index++] = ConvertFromString(s);
                }
                _standardValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(sv);
            }
            return _standardValues;
        }
    }

    internal sealed class BackgroundImageValueExpressionInfoConverter : ImageValueExpressionInfoConverterBase
    {
        /// <summary>
        /// Uses the source of the BackgroundImageDesigner being edited. With no context, no
        /// instance, or another instance type, it uses the designer's default background source.
        /// </summary>
        protected override ImageSource? GetSource(ITypeDescriptorContext context)
        {
            if (context == null)
                return DesignerDefaults.BackgroundSource;

            if (context.Instance == null)
                return DesignerDefaults.BackgroundSource;

            if (!(context.Instance is Designers.BackgroundImageDesigner))
                return DesignerDefaults.BackgroundSource;

            return ((Designers.BackgroundImageDesigner)context.Instance).Source;
        }
    }

    internal sealed class ReportItemImageValueExpressionInfoConverter : ImageValueExpressionInfoConverterBase
    {
        /// <summary>
        /// Uses the source of the Image report item being edited. Any other instance, or no
        /// context, yields the designer's default image source.
        /// </summary>
        protected override ImageSource? GetSource(ITypeDescriptorContext context)
        {
            if (context == null)
                return DesignerDefaults.ImageSource;

            var image = context.Instance as Image;
            if (image == null)
                return DesignerDefaults.ImageSource;

            return image.Source;
        }
    }

    /// <summary>
    /// Enum converter whose single-argument ConvertFrom always calls the base overload with the
    /// extra flag set to true.
    /// </summary>
    internal sealed class NullableEnumExpressionInfoConverter : EnumExpressionInfoConverter
    {
        /// <summary>
        /// The parameterless form passes a null type to the base constructor.
        /// </summary>
        public NullableEnumExpressionInfoConverter() : this(null)
        {
        }

        /// <summary>
        /// The type-taking constructor is private, so this factory is the way to build a converter
        /// for a given enum type.
        /// </summary>
        public static NullableEnumExpressionInfoConverter CreateForEnum(System.Type type)
        {
            return new NullableEnumExpressionInfoConverter(type);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, true);
        }

        private NullableEnumExpressionInfoConverter(System.Type type) : base(type)
        {
        }
    }
}
