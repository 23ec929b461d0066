/*
 * Tells whether the object is a data field and builds the expression for a report item, optionally
 * aggregated or numeric, returning the data set name through an out parameter.
 */
using System.ComponentModel;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IDataFieldValueResolver
    {
        bool IsDataField();

        ExpressionInfo ResolveDataFieldValue(ReportItem reportItem, bool aggregate, bool isNumeral, out string dataSetName);
    }
}
