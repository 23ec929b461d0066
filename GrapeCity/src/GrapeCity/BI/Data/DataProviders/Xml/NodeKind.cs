/*
 * Three node kinds valued 1 to 3; the default value 0 matches no member.
 */
namespace GrapeCity.BI.Data.DataProviders.Xml
{
	internal enum NodeKind
	{
		ChildDataSet = 1,
		SingleValue = 2,
		ArrayOfValues = 3
	}
}
