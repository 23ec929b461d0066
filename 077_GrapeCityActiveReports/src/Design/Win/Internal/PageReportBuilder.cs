/*
 * Loads the default report layout for the wizard's chosen report type into a new PageReport. It
 * fetches the culture-specific layout as text from the global DesignerCultureService and throws if
 * that service is not registered. The result is returned as object, so callers must cast it back
 * to PageReport.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class PageReportBuilder : IReportBuilder
    {
        public object Build(ReportWizardReportType wizardReportType)
        {
            DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService == null)
            {
                throw new Exception("cultureService");
            }
            ReportType reportType = ReportTypeMapper.MapDdrReportType(wizardReportType);
            // The wizard type is first mapped to the DDR report type, then its default layout text
            // is parsed through a StringReader.
            return new PageReport(new System.IO.StringReader(designerCultureService.GetDefaultReportStructure(reportType, string.Empty)));
        }
    }
}
