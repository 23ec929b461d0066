/*
 * Sets up inherited band-building state for a report body: the target page report, source Crystal
 * document, logger, field map and flag, with a new DetailBand as the band model. Unlike
 * HeaderFooterConverter, this class declares nothing beyond its constructor.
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


namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    internal sealed class PageBodyConverter : BandBuilderBase
    {
        public PageBodyConverter(PageReport targetReport, CRE.ReportDocument currentCrReport, ImportLogger messageLogger, Dictionary<string, string> fieldMap, bool isFpl)
        {
            pageReport = targetReport;
            bandModel = new DetailBand();
            importContext = messageLogger;
            reportDocument = currentCrReport;
            this.fieldMap = fieldMap;
            isNestedSubreport = isFpl;
        }
    }
}
