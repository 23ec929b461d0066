/*
 * Supplies the enum-style expression converter with three named values and a default expression
 * taken from DesignerDefaults.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class UprightTextModeExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
    {
        /// <summary>
        /// A static array shared by every instance; the same array object is returned on each call.
        /// </summary>
        private static string[] _pseudoEnumValues = new[] { "None", "Digits", "DigitsAndLatinLetters", };

        protected override string[] GetPseudoEnums()
        {
            return _pseudoEnumValues;
        }

        protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
        {
            return DesignerDefaults.UprightInVerticalText;
        }
    }
}
