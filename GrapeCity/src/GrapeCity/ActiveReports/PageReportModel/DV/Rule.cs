using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Specifies chart's rule.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Gets the name of the Rule. 
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets or sets an expression that returns a Boolean value and defines when the rule is applied.
        /// </summary>
        public ExpressionInfo Condition { get; set; } = string.Empty;

        /// <summary>
        /// A public field, not a property, initialised to an empty collection.
        /// </summary>
        public Collection<RuleProperty> RuleProperties = new Collection<RuleProperty>();
    }
}
