/*
 * Turns a page report into a master report by changing the given PageReport in place and then
 * serializing it to an XML string. It drops any existing IsMaster or MasterReport custom
 * properties and strips ContentPlaceHolder items from each section's header, footer and body. It
 * then adds IsMaster set to True and clears the report parts before saving.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal static class ReportConverter
    {
        public static string ConvertCplToMaster(PageReport report)
        {
            //remove custom properties
            foreach (var prop in report.Report.CustomProperties.Where(ce => ce.Name.ToLower() == "ismaster" || ce.Name.ToLower() == "masterreport").ToList())
                report.Report.CustomProperties.Remove(prop);

            //remove content placeholder report items from sections
            foreach (var section in report.Report.ReportSections)
            {
                if (section.Page.PageHeader != null)
                    section.Page.PageHeader.ReportItems.RemoveContentPlaceHolders();

                if (section.Page.PageFooter != null )
                    section.Page.PageFooter.ReportItems.RemoveContentPlaceHolders();

                section.Body.ReportItems.RemoveContentPlaceHolders();
            }

            //set IsMaster
            report.Report.CustomProperties.Add(new CustomPropertyDefinition("IsMaster", (ExpressionInfo)"True"));

            //remove report parts
            report.Report.ReportParts?.Clear();

            // The returned string reflects the mutated report; the caller's PageReport object
            // keeps these changes.
            return SaveToString(report);
        }

        private static void RemoveContentPlaceHolders(this ReportItemCollection reportItems)
        {
            // Items that are not CustomReportItem give a null Type through the "as" cast and so
            // are kept. The ToList snapshot allows Remove inside the loop.
            foreach (var reportItem in reportItems.Where(cc => (cc as CustomReportItem)?.Type == "ContentPlaceHolder").ToList())
                reportItems.Remove(reportItem);
        }

        public static string SaveToString(this PageReport report)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = new XmlTextWriter(stringWriter);

            report.Save(xmlWriter);

            return stringWriter.ToString();
        }
    }
}
