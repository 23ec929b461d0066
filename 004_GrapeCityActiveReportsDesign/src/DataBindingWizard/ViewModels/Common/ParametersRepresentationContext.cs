using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    /// <summary>
    /// Provides methods and utilities for managing and preparing parameter representations within expressions
    /// </summary>
    internal static class ParametersRepresentationContext
    {
        /// <summary>
        /// Converts the expression to a pattern according to the parameters.
        /// </summary>
        /// <returns>Prepared expression.</returns>
        private static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ConvertExpressionToPattern(string expression,
                    IEnumerable<ParameterViewModel> parameters, string sourcePattern, string targetPattern)
        {
            // Null, empty and empty-expression input all give an empty string.
            if (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(expression??string.Empty).IsNullOrEmpty())
                return string.Empty;

            if (parameters == null || !parameters.Any())
                return expression;

            // Every occurrence of each parameter's source form is replaced; parameters whose form
            // does not occur are skipped.
            foreach (var changedParameter in parameters)
            {
                var source = string.Format(sourcePattern, changedParameter.Name);
                if (expression.Contains(source))
                {
                    var target = string.Format(targetPattern, changedParameter.Name);
                    expression = expression.Replace(source, target);
                }
            }
            return GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(expression);
        }

        /// <summary>
        /// Prepares expression value.
        /// </summary>
        /// <param name="expression">Expression text.</param>
        /// <param name="parameters">Parameters to be changed.</param>
        /// <returns>Prepared expression.</returns>
        internal static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PrepareExpression(string expression,
            IEnumerable<ParameterViewModel> parameters)
        {
            // With nothing to convert, the text is returned unchanged, so a null expression yields
            // a null result and no empty string.
            if (expression == null || parameters==null || !parameters.Any())
                return expression;

            // Converts the UI form {Name} into the expression form Parameters!Name.Value.
            return ConvertExpressionToPattern(expression, parameters,
                ParameterSubstitutionService.UIRepresentationParameterPattern, "Parameters!{0}.Value");
        }
    }
}
