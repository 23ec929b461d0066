/*
 * Contract for building the three information text boxes a page header or footer can hold (report
 * name, page numbers and current date), each sized to a given panel width.
 */
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal interface IPageSettingsInfoPanelsFactory
    {
        TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth);
        TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length panelWidth);
        TextBox CreateCurrentDate(Length pageHeight, Length panelWidth);
    }
}
