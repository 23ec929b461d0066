namespace GrapeCity.Enterprise.Data.Expressions
{
    /// <summary>
    /// The type of value an expression gives, as worked out from its text when it is parsed, or
    /// the type a caller asks for when it parses one (written from its callers).
    /// </summary>
    public enum ExpressionResultType
    {
        Variant,
        String,
        Integer,
        Float,
        Boolean,
        DateTime,
        VariantArray,
        Error,
        Auto,
        Binary,
        Constant,
        Decimal,
        DiscreteDataset,
        Double,
        Number,
        Object,
        Text,
        Undefined,
        Unsupported,
        Value
    }
}
