/*
 * Maps the designer's primary selection to its section's surface, whether the selection is a
 * section itself or a control directly inside one.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal static class ReportDesignerHelper
    {
        internal static SectionSurface GetActiveSectionSurface(ReportDesigner designer)
        {
            var selectionService = designer.SelectionSevice;
            var designerView = designer.DesignerSurfaceView;
            // Without either the selection service or the surface view there is nothing to
            // resolve, so null is returned.
            if (selectionService == null || designerView == null)
                return null;
            if (selectionService.PrimarySelection is Section section)
            {
                return designerView.GetSectionSurface(section);
            }
            else if (selectionService.PrimarySelection is ARControl ctrl && ctrl.Parent is Section ctrlSection)
            {
                return designerView.GetSectionSurface(ctrlSection);
            }
            return null;
        }
    }
}
