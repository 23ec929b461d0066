/*
 * Pairs an information panel kind with its width; PanelControlsMapper fills these and later
 * rescales Width in place.
 */
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal class InfoPanel
    {
        internal InfoPanelType Type { get; set; }
        internal Length Width { get; set; }
    }
}
