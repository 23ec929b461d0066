/*
 * Shows a page break's settings in the property grid: its break location and whether it is
 * disabled, plus the new-page setting when the break belongs to a group.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.Resources;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class PageBreakDesigner : ItemDesignerBase
	{
		/// <summary>
		/// All three properties are read and written directly on the given page break object.
		/// </summary>
		public PageBreakDesigner(PageBreak pageBreak, bool isGroupPageBreak)
		{
			this.AddProperty(pageBreak, x => x.BreakLocation,
					   new DisplayNameAttribute(CommonResources.PropertyPageBreakLocation),
					   new DescriptionAttribute(CommonResources.PropertyPageBreakDescription));
			// Only group page breaks offer the new-page setting; other breaks show location and
			// disabled alone.
			if (isGroupPageBreak)
			{
				this.AddProperty(pageBreak, x => x.NewPage,
							   new DisplayNameAttribute(Ddr.Resources.PropertyNewPage),
							   new DescriptionAttribute(Ddr.Resources.PropertyNewPageDescription));
			}
			this.AddProperty(pageBreak, x => x.Disabled,
						   new DisplayNameAttribute(CommonResources.PropertyPageBreakDisabled),
						   new DescriptionAttribute(CommonResources.PageBreakDisabledDescription));
		}
	}
}
