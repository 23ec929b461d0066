/*
 * Pairs an expression string, which evaluates against a view to an untyped result, with a builder
 * that creates one from a string.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRuleExpression
    {
        string _expression { get; }

        object _evaluate(IView current);
    }

    public interface IRuleExpressionBuilder
    {
        IRuleExpression build(string expression);
    }
}
