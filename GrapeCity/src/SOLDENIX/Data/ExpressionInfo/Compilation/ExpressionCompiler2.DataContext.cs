namespace GrapeCity.Data.ExpressionInfo.Compilation
{
    internal static partial class ExpressionCompiler2
    {
        /// <summary>
        /// The data of an evaluation context. The constant expressions this compiler evaluates on
        /// their own have none, so it holds nothing. Written from its one user,
        /// EvaluationContext2.Data.
        /// </summary>
        internal sealed class DataContext
        {
        }
    }
}
