/*
 * Three map kinds valued 1, 2 and 8; no member has value 0 or 4.
 */
namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource {
	internal enum OrdinalMapKind {
		BaseObjectOnly = 1,
		PropertyOnly = 2,
		NestedProperty = 8
	}
}
