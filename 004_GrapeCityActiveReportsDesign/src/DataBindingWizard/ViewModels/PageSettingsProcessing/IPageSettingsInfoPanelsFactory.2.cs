/*
 * Builds TextBox items for a page's information panels: a report name, page numbers and the
 * current date. Each is sized from page dimensions and the panel width, but the date omits page
 * width.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal interface IPageSettingsInfoPanelsFactory
    {
        TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth);

        TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length panelWidth);

        TextBox CreateCurrentDate(Length pageHeight, Length panelWidth);
    }
}
