/*
 * Abstract base that fixes ReportItemRenderer to the general ReportItem type and its program,
 * passing the program and data scope on unchanged.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class ReportItemProgramBase : ReportItemRenderer<ReportItem, IReportItemProgram<ReportItem>>
    {
        protected ReportItemProgramBase(IReportItemProgram<ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }
    }
}
