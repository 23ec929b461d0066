/*
 * Shows a page break's settings in the property grid in this order: break location, then the
 * new-page option for row groupings only, then the disabled flag.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Borders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Formatting;
using GrapeCity.ActiveReports.Design.DdrDesigner.ViewModel.Formatting;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class PageBreakDesigner : ItemDesignerBase
	{
		public PageBreakDesigner(PageBreak pageBreak, bool isRow)
		{
			// These descriptors carry no category attribute, unlike the grouping entries.
			AddProperty(pageBreak, x => x.BreakLocation,
				new DisplayNameAttribute(CommonResources.PropertyPageBreakLocation),
				new DescriptionAttribute(CommonResources.PropertyPageBreakDescription));
			// When isRow is false, NewPage is never registered and the grid shows two entries
			// instead of three.
			if (isRow)
			{
				AddProperty(pageBreak, x => x.NewPage,
					new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
					new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription));
			}
			AddProperty(pageBreak, x => x.Disabled,
				new DisplayNameAttribute(CommonResources.PropertyPageBreakDisabled),
				new DescriptionAttribute(CommonResources.PageBreakDisabledDescription));
		}
	}
}
