/*
 * Converts a report Language property between an ExpressionInfo holding a culture name and the
 * text a property grid shows. The constructor indexes every specific culture by a unique display
 * name and maps each culture name back to that display name. ConvertFrom uses the first map to
 * accept either a display name or a culture name and stores the culture's Name, while ConvertTo
 * and GetLanguage use the second map to show a display name. GetStandardValues offers the
 * localized default entry followed by every specific culture sorted by display name. An empty
 * expression stands for that default entry in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class LanguageExpressionInfoConverter : ExpressionInfoConverterBase
    {
        private readonly IDictionary<string, CultureInfo> _specificCultures;
        private readonly IDictionary<string, string> _specificCulturesNameToDisplay;
        private TypeConverter.StandardValuesCollection _languageValues;
        /// <summary>
        /// Neutral cultures are searched only as the fallback in ConvertFrom, where they are
        /// matched by display-name prefix.
        /// </summary>
        private readonly CultureInfo[] _neutralCultures =
            CultureInfo.GetCultures(CultureTypes.NeutralCultures);

        /// <summary>
        /// Localized text of the default entry: an empty expression is shown as this text, and this
        /// text typed back becomes an empty expression.
        /// </summary>
        private string LanguageDefault = GrapeCity.ActiveReports.Design.Resources.CommonResources.LanguageDefault;

        public LanguageExpressionInfoConverter()
        {
            // Both maps ignore case, so a display name or culture name typed in any letter case
            // finds the same entry.
            _specificCultures = new Dictionary<string, CultureInfo>(StringComparer.InvariantCultureIgnoreCase);
            _specificCulturesNameToDisplay = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            var specificCultures =
                CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (var culture in specificCultures)
            {
                // Two specific cultures may share the same display name.
                var displayName = _specificCultures.ContainsKey(culture.DisplayName)
                    ? culture.DisplayName + $" ({culture.Name})"
                    : culture.DisplayName;
                // Any later culture whose display name is already a key gets its culture name
                // appended, e.g. a second culture shown as "X" with the name "x-Y" is keyed "X
                // (x-Y)". The name-to-display map records that same disambiguated text.
                _specificCultures.Add(displayName, culture);
                _specificCulturesNameToDisplay.Add(culture.Name, displayName);
            }

        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var expr = ExpressionInfo.FromString(value as string);
            // Without a context, the parsed text is returned as typed, with no culture lookup.
            if (context == null)
            {
                return expr;
            }

            // Empty input, or the default entry's text compared after ToLower, is stored as an
            // empty String expression, which ConvertTo shows as the default text again.
            if (DesignerUtilities.IsEmptyExpression(expr) || expr.Expression.ToLower() == this.LanguageDefault.ToLower())
            {
                return ExpressionInfo.FromString(string.Empty, ExpressionResultType.String);
            }

            var evaluator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ActiveReports.Core.Rendering.IExpressionEvaluatorService), context) as ActiveReports.Core.Rendering.IExpressionEvaluatorService;
            if (evaluator == null)
            {
                return expr;
            }

            if (!evaluator.IsValid(expr))
            {
                throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
            }
            // A non-constant expression can't be resolved to a culture here, so it is returned
            // without a lookup.
            if (!expr.IsConstant)
            {
                return expr;
            }

            // A constant must be a String; constants of any other type are rejected.
            if (expr.ResultType != ExpressionResultType.String)
            {
                throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
            }

            if (DesignerUtilities.IsEmptyExpression(expr))
            {
                throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
            }
            // The evaluated text may be either a display name or a culture name.
            var str = evaluator.Evaluate(expr) as string;

            // This lowercased copy is the prefix used by the neutral-culture fallback in the catch
            // block.
            string displayName = str.ToLower(CultureInfo.InstalledUICulture );
            try
            {
                CultureInfo newCulture;
                // The text is looked up as a display name first; otherwise it is treated as a
                // culture name, and the CultureInfo constructor throws for unknown names, which
                // leads into the catch block.
                if (!_specificCultures.TryGetValue(str, out newCulture))
                {
                    newCulture = new CultureInfo(str);
                }
                if (!_specificCultures.ContainsKey(newCulture.DisplayName))
                {
                    // The string typed or chosen from the PropertyGrid
                    // corresponds to a culture whose DisplayName
                    // is not listed in _specificCultures.
                    throw new CultureNotFoundException(str);
                }
                // The stored value is the culture's Name, so choosing a listed display name stores
                // a name such as "de-DE".
                return ExpressionInfo.FromString(newCulture.Name);
            }
            catch
            {
                // Any failure above, including the deliberate CultureNotFoundException, falls back
                // to the first neutral culture whose display name starts with the typed text,
                // ignoring case. If none matches, an ArgumentException is thrown.
                foreach (var neutralCulture in _neutralCultures)
                {
                    if (neutralCulture.DisplayName.StartsWith(displayName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return ExpressionInfo.FromString(neutralCulture.Name);
                    }
                }
                throw new ArgumentException(Resources.CommonResources.InvalidExpressionLanguage);
            }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Built once on first request and then cached. The first entry is the default text,
            // followed by each specific culture's Name, ordered by its display key under the
            // installed UI culture.
            if (_languageValues == null)
            {
                var standardValues = _specificCultures.Keys.ToArray();
                Array.Sort(standardValues, StringComparer.Create(CultureInfo.InstalledUICulture, false));
                var count = standardValues.Length;
                var standardValuesCollection = new ExpressionInfo[count + 1];
                standardValuesCollection[0] = ExpressionInfo.FromString(LanguageDefault);
                for (var i = 0; i < count; i++)
                {
                    // The values are culture names even though sorting uses display keys;
                    // ConvertTo turns each one back into the display text shown in the list.
                    standardValuesCollection[i + 1] = ExpressionInfo.FromString(_specificCultures[standardValues[i]].Name);
                }
                _languageValues = new TypeConverter.StandardValuesCollection(standardValuesCollection);
            }
            return _languageValues;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var expr = value as ExpressionInfo;
                if (expr != null)
                {
                    if (DesignerUtilities.IsEmptyExpression(expr))
                    {
                        return LanguageDefault;
                    }
                    else
                    {
                        // A String expression that doesn't start with a quote is a bare culture
                        // name, as stored by ConvertFrom, and is shown by its display name.
                        // Anything else is a quoted or computed expression and is shown in '='
                        // form.
                        if (expr.ResultType == ExpressionResultType.String && !expr.Expression.StartsWith("\""))
                        {
                            if (expr.Expression == LanguageDefault)
                            {
                                return LanguageDefault;
                            }
                            var temp = GetLanguage(expr.Expression, false);
                            if (!string.IsNullOrEmpty(temp))
                            {
                                return temp;
                            }
                            else
                            {
                                // A name that can't be resolved is shown exactly as stored.
                                return expr.Expression;
                            }
                        }
                        else
                        {
                            // Here GetLanguage returns ="Name" when the text resolves to a
                            // culture, so a quoted fr-FR is shown as ="fr-FR". Otherwise the raw
                            // expression gets a '=' prefix.
                            var temp = GetLanguage(expr.Expression, true);
                            if (!string.IsNullOrEmpty(temp))
                            {
                                return temp;
                            }
                            else
                            {
                                return "=" + expr.Expression;
                            }
                        }
                    }
                }
                if (value != null)
                {
                    return value.ToString();
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Converts a constant expression representing a culture name to a suitable display name 
        /// for the Report Explorer's Language property.
        /// A null return value means no conversion was possible.
        /// </summary>
        private string GetLanguage(string originalExpression, bool hasEqualToAppend)
        {
            // remChar records whether one surrounding pair of quotes was stripped, so that the
            // display branch can put the pair back.
            bool remChar = false;
            originalExpression = originalExpression.TrimStart(' ').TrimEnd(' ');
            var startIndexOfDoubleQuotes = originalExpression.IndexOf('"');
            var lastIndexOfDoubleQuotes = originalExpression.LastIndexOf('"');
            var expression = new StringBuilder(originalExpression);

            if (startIndexOfDoubleQuotes == 0)
            {
                if (lastIndexOfDoubleQuotes == (originalExpression.Length - 1))
                {
                    // Split yields three parts only when the text holds exactly two quotes, one at
                    // each end: a quoted en-US splits into empty, en-US and empty, and is
                    // unwrapped. Text with more quotes returns null, while text that starts with a
                    // quote but doesn't end with one is looked up unchanged.
                    if (originalExpression.Split('"', StringSplitOptions.None).Length == 3)
                    {
                        remChar = true;
                        expression = expression.Remove(lastIndexOfDoubleQuotes, 1);
                        expression = expression.Remove(0, 1);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            try
            {
                // Expression form: the text is resolved by display key or by culture name and
                // rebuilt by the inserts and append below into ="Name", e.g. ="fr-FR" from either
                // a quoted fr-FR or its display name.
                if (hasEqualToAppend)
                {
                    CultureInfo newCulture;
                    if (!_specificCultures.TryGetValue(expression.ToString(), out newCulture))
                    {
                        newCulture = new CultureInfo(expression.ToString());
                    }
                    expression = new StringBuilder(newCulture.Name);
                    expression = expression.Insert(0, '"');
                    expression = expression.Append('"');
                    expression = expression.Insert(0, '=');
                    return expression.ToString();
                }
                else
                {
                    string displayName;
                    // Display form: the culture name is turned into display text, which is
                    // re-quoted if quotes were stripped earlier.
                    if (!_specificCulturesNameToDisplay.TryGetValue(expression.ToString(), out displayName))
                    {
                        displayName = new CultureInfo(expression.ToString()).DisplayName;
                    }
                    var convertedExpression = new StringBuilder(displayName);
                    if (remChar)
                    {
                        convertedExpression.Insert(0, '"');
                        convertedExpression.Append('"');
                    }
                    return convertedExpression.ToString();
                }
            }
            catch (ArgumentException)
            {
                // CultureNotFoundException derives from ArgumentException, so unknown names end up
                // here, and the caller then shows the raw text instead.
                return null;
            }
        }
    }
}
