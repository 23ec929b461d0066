/*
 * Holds one information panel's kind and width, as laid out for a page header or footer.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class InfoPanel
    {
        internal InfoPanelType Type { get; set; }
        internal Length Width { get; set; }
    }
}
