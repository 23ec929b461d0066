/*
 * Resolves a report item's data-field value into an expression, which can be aggregated or
 * numeric. The dataset name comes back through an out parameter, and IsDataField says whether the
 * value is a data field.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

public interface IDataFieldValueResolver
{
	bool IsDataField();

	ExpressionInfo ResolveDataFieldValue(ReportItem reportItem, bool aggregate, bool isNumeral, out string dataSetName);
}
