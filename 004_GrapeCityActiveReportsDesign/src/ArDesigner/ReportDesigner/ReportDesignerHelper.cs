/*
 * Resolves the section surface the user is editing from the primary selection: either a selected
 * Section, or the Section that owns a selected ARControl.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal static class ReportDesignerHelper
    {
        internal static SectionSurface GetActiveSectionSurface(ReportDesigner reportDesigner)
        {
            var selectionService = reportDesigner.SelectionSevice;
            var designerSurfaceView = reportDesigner.DesignerSurfaceView;

            // Null is returned when either service is missing, for any other kind of selection, or
            // for a control whose parent is not a Section.
            if (selectionService == null || designerSurfaceView == null)
                return null;

            if (selectionService.PrimarySelection is Section section)
                return designerSurfaceView.GetSectionSurface(section);

            if (selectionService.PrimarySelection is ARControl control &&
                control.Parent is Section controlParentSection)
                return designerSurfaceView.GetSectionSurface(controlParentSection);

            return null;
        }
    }
}
