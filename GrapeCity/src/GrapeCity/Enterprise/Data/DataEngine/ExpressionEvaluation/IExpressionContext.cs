using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation
{
    /// <summary>
    /// What the program hands to expression evaluation: the objects an expression names
    /// (Parameters, Globals, ...) through GetValue and Invoke, and the culture values are
    /// formatted and parsed in. Written from its implementers and callers.
    /// </summary>
    public interface IExpressionContext : IDynamicObject
    {
        CultureInfo Culture { get; }
    }
}
