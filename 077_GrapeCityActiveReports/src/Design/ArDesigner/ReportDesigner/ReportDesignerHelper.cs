/*
 * Finds the section surface for the designer's primary selection: a selected section maps
 * directly, a selected control maps through its parent section, and anything else yields null.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal static class ReportDesignerHelper
	{
		internal static SectionSurface GetActiveSectionSurface(ReportDesigner reportDesigner)
		{
			var selectionService = reportDesigner.SelectionSevice;
			var designerSurfaceView = reportDesigner.DesignerSurfaceView;
			// Without either service no surface can be resolved.
			if (selectionService == null || designerSurfaceView == null)
				return null;
			if (selectionService.PrimarySelection is Section section)
				return designerSurfaceView.GetSectionSurface(section);
			// A control whose parent is not a Section falls through to null.
			if (selectionService.PrimarySelection is ARControl control)
				if (control.Parent is Section control_section)
					return designerSurfaceView.GetSectionSurface(control_section);
			return null;
		}
	}
}
