/*
 * Enumerates four ordinal mapping kinds, valued 1, 2, 4 and 8.
 */
namespace GrapeCity.BI.Data.DataProviders.DataSet
{
    internal enum OrdinalMapKind
    {
        FieldOnly = 1,
        RelationOnly,
        FieldWithSingleRelation = 4,
        FieldWithNestedRelations = 8
    }
}
