/*
 * Enumerates ordinal mapping kinds; PropertyOnly is implicitly 2 and NestedProperty 8.
 */
namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource
{
    internal enum OrdinalMapKind
    {
        BaseObjectOnly = 1,
        PropertyOnly,
        NestedProperty = 8
    }
}
