/*
 * Smart-panel type editor for Report objects whose only setup is handing
 * ReportCommands.ReportReferences to its base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportReferencesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportReferencesUiTypeEditor() : base(ReportCommands.ReportReferences) { }
    }
}
