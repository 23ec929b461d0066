using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The rules.
    /// </summary>
    public interface IRule
    {
        /// <summary>
        /// The name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The condition to match.
        /// </summary>
        ExpressionInfo Condition { get; }

        /// <summary>
        /// The properties to apply.
        /// </summary>
        IItemCollection<IRuleProperty> Properties { get; }
    }
}
