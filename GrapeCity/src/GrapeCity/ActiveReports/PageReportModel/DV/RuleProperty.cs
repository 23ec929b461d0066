using TargetPropertyType = GrapeCity.ActiveReports.PageReportModel.DV.TargetProperty;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// One property override applied when the owning rule's condition holds; Value is interpreted
    /// according to TargetProperty.
    /// </summary>
    public class RuleProperty
    {
        /// <summary>
        /// Gets or sets the name of the target property.
        /// </summary>
        public TargetPropertyType TargetProperty { get; set; }


        /// <summary>
        /// Gets and sets the value. The type of value depends on the target property. For example, for Color, the type is string.
        /// </summary>
        public ExpressionInfo Value { get; set; } = ExpressionInfo.EmptyString;
    }
}
