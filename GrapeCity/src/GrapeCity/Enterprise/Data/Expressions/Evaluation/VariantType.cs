namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// The kind of value a <see cref="Variant"/> holds, one per marker of Variant.VariantTypeClass
    /// and Array for arrays (written from its callers).
    /// </summary>
    public enum VariantType
    {
        Null,
        Bool,
        Int32,
        Int64,
        UInt64,
        Enum,
        Float,
        Double,
        Decimal,
        TimeSpan,
        Date,
        Object,
        String,
        Array
    }
}
