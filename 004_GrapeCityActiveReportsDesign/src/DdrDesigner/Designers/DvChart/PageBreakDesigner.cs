/*
 * Exposes a page break's location and disabled flag in the property grid, and shows its new-page
 * option only when isRow is true. The properties are registered against the PageBreak object
 * itself, so this designer adds no state or validation of its own.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PageBreakDesigner : ItemDesignerBase
    {
        public PageBreakDesigner(PageBreak pageBreak, bool isRow)
        {
            this.AddProperty(pageBreak, x => x.BreakLocation,
                new DisplayNameAttribute(CommonResources.PropertyPageBreakLocation),
                new DescriptionAttribute(CommonResources.PropertyPageBreakDescription));

            if (isRow)
            {
                this.AddProperty(pageBreak, x => x.NewPage,
                    new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
                    new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription));
            }

            this.AddProperty(pageBreak, x => x.Disabled,
                new DisplayNameAttribute(CommonResources.PropertyPageBreakDisabled),
                new DescriptionAttribute(CommonResources.PageBreakDisabledDescription));
        }
    }
}
