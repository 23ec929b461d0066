/*
 * Limits a writing-mode property to the two listed values, which
 * ExtendedEnumExpressionInfoConverter accepts case-insensitively, and returns
 * DesignerDefaults.WritingMode for empty input.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class WritingModeExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
    {
        private static string[] _pseudoEnumValues = new[] { "lr-tb", "tb-rl" };

        protected override string[] GetPseudoEnums()
        {
            return _pseudoEnumValues;
        }

        protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
        {
            return DesignerDefaults.WritingMode;
        }
    }
}
