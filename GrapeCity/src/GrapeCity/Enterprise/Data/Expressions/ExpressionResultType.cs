namespace GrapeCity.Enterprise.Data.Expressions
{
    /// <summary>
    /// The type of value an expression gives, as worked out from its text when it is parsed, or
    /// the type a caller asks for when it parses one (written from its callers). The first nine
    /// are in the order of the rows of ExpressionInfo's operator tables; String is the default.
    /// </summary>
    public enum ExpressionResultType
    {
        String,
        Boolean,
        Integer,
        DateTime,
        Float,
        Binary,
        Variant,
        VariantArray,
        Error,
        Auto,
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
