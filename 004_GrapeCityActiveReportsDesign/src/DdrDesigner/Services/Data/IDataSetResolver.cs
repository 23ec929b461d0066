/*
 * Tests whether the object is a data set, and returns it or null.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    internal interface IDataSetResolver
    {
        bool IsDataSet();

        IDataSet? GetDataSet();
    }
}
