/*
 * Builds a page header or footer for the target page report from a Crystal report document. The
 * constructor puts the target report, source document, logger, field map and flag into inherited
 * builder state and starts a fresh HeaderFooterBand. ConvertToPageHeaderFooter then wraps the
 * items that band holds in a new page section.
 */
using rdlm = GrapeCity.ActiveReports.PageReportModel;
using CRE = CrystalDecisions.CrystalReports.Engine;
using GrapeCity.ActiveReports.Imports.Crystal.CustomControls;
using System.Drawing.Design;
using System.Collections.Generic;
using CrystalDecisions.CrystalReports.Engine;
using CRFE = CrystalDecisions.Shared;
using GrapeCity.ActiveReports.Imports.Crystal.AssemblyResources;
using CRDBFields = CrystalDecisions.CrystalReports.Engine.FieldDefinitions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using HeaderFooterBand = GrapeCity.ActiveReports.Imports.Crystal.CustomControls.HeaderFooterBand;


namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    internal sealed class HeaderFooterConverter : BandBuilderBase
    {
        public HeaderFooterConverter(PageReport targetReport, CRE.ReportDocument currentCrReport, ImportLogger messageLogger, Dictionary<string, string> fieldMap, bool isFpl)
        {
            pageReport = targetReport;
            reportDocument = currentCrReport;
            bandModel = new HeaderFooterBand();
            importContext = messageLogger;
            this.fieldMap = fieldMap;
            isNestedSubreport = isFpl;
        }

        /// <summary>
        /// Height comes from the band model, and the section is set to print on the first and last
        /// pages; each item in the band's ReportItems is added in order, so a band with no items
        /// gives an empty section.
        /// </summary>
        public GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter ConvertToPageHeaderFooter()
        {
            GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter retVal = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
            retVal.Height = bandModel.Height;
            retVal.PrintOnFirstPage = true;
            retVal.PrintOnLastPage = true;
            foreach (ReportItem item in bandModel.ReportItems)
            {
                retVal.ReportItems.Add(item);
            }
            return retVal;
        }
    }
}
