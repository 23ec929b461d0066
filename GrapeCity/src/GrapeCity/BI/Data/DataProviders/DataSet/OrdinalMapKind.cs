/*
 * Four map kinds with power-of-two values 1, 2, 4 and 8; zero, the default, names no member.
 */
namespace GrapeCity.BI.Data.DataProviders.DataSet {
	internal enum OrdinalMapKind {
		FieldOnly = 1,
		RelationOnly = 2,
		FieldWithSingleRelation = 4,
		FieldWithNestedRelations = 8
	}
}
