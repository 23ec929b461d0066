/*
 * Kinds of report part a library item can depend on, from data sources to calculated fields.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.ReportsLibrary;

internal enum ReportsLibraryItemDependencyType
{
	DataSource,
	DataSet,
	EmbeddedImage,
	EmbeddedStylesheet,
	ReportParameter,
	BoundedField,
	CalculatedField
}
