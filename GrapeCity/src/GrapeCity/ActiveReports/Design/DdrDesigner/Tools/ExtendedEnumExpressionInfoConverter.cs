/*
 * Base for converters of string properties whose constant values must come from a fixed list that
 * a subclass supplies through GetPseudoEnums. Empty text yields the subclass default. Other text
 * becomes an ExpressionInfo, and when the context provides an evaluator, that expression must be
 * valid. A constant must also match one list entry case-insensitively, or an ArgumentException
 * names the allowed values. GetStandardValues feeds the same list to the drop-down.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal abstract class ExtendedEnumExpressionInfoConverter : ExpressionInfoConverterBase
    {
        /// <summary>
        /// Built on the first GetStandardValues call and reused for the life of this converter
        /// instance, so GetPseudoEnums must return the same list every time.
        /// </summary>
        private StandardValuesCollection _standardValues;

        protected abstract string[] GetPseudoEnums();

        protected abstract ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                if (String.IsNullOrEmpty((string)value))
                {
                    return GetDefaultExpression(context);
                }
                var result = ExpressionInfo.FromString((string)value);
                if (context == null)
                {
                    return result;
                }
                var evaluator = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                if (evaluator != null)
                {
                    if (!evaluator.IsValid(result))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                    }
                    // Evaluated before the constant check. A result that is not a string becomes
                    // null and so matches no entry.
                    var ev = evaluator.Evaluate(result) as string;
                    if (result.IsConstant)
                    {
                        var pseudoEnums = GetPseudoEnums();
                        foreach (var pseudoEnum in pseudoEnums)
                        {
                            if (String.Compare(pseudoEnum, ev, true, CultureInfo.InvariantCulture) == 0)
                            {
                                // The stored value uses the list's spelling rather than the typed
                                // one.
                                return ExpressionInfo.Parse(pseudoEnum, ExpressionResultType.String);
                            }
                        }
                        // The allowed values are joined with the culture's list separator plus a
                        // space, giving "lr-tb, tb-rl" when the separator is a comma. culture must
                        // not be null at this point.
                        var sb = String.Join(culture.TextInfo.ListSeparator + " ", GetPseudoEnums());
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionEnumerator + sb);
                    }
                }
                // Non-constant expressions are returned without being checked against the list.
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var pseudoEnums = GetPseudoEnums();
            if (_standardValues == null)
            {
                var values = new object[pseudoEnums.Length];
                var i = 0;
                foreach (var pe in pseudoEnums)
                {
                    values[i++] = ExpressionInfo.Parse(pe, ExpressionResultType.String);
                }
                _standardValues = new StandardValuesCollection(values);
            }
            return _standardValues;
        }
    }
}
