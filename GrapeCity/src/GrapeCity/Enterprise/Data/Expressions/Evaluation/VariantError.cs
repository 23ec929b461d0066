namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// The error value of an evaluated expression, which the data entry checks for before a query
    /// parameter's value goes to the provider. This version's evaluator throws
    /// <see cref="InvalidVariantOperationException"/> where another version returns this value.
    /// </summary>
    public sealed class VariantError
    {
    }
}
