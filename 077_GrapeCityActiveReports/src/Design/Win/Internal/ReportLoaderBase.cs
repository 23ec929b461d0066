/*
 * Base for loaders that put a report into a Designer, holding the wizard model that subclasses
 * read through WizardModel. LoadReport serializes a report through a caller-supplied save callback
 * into an in-memory UTF-8 XML buffer. It then reads that buffer back with an XmlTextReader and
 * passes it to the designer along with a default report name chosen by report type.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ReportLoaderBase
    {
        private DataSourceWizardModel wizardModel;

        protected ReportLoaderBase(DataSourceWizardModel model)
        {
            wizardModel = model;
        }

        protected DataSourceWizardModel WizardModel => wizardModel;

        /// <summary>
        /// Each subclass decides how the designer receives its report.
        /// </summary>
        internal abstract void Load(Designer designer);

        /// <summary>
        /// Rdl and RdlMultiSection share the same default name. Any type not listed, such as one
        /// added to the enum later, throws ApplicationException.
        /// </summary>
        private string GetDefaultReportName(DesignerReportType reportType)
        {
            switch (reportType)
            {
                case DesignerReportType.Section:
                    return AdvancedResources.DefaultReportNameRpx;
                case DesignerReportType.Rdl:
                case DesignerReportType.RdlMultiSection:
                    return AdvancedResources.DefaultReportNameRdl;
                case DesignerReportType.RdlDashboard:
                    return AdvancedResources.DefaultReportNameRdlDashboard;
                case DesignerReportType.Page:
                    return AdvancedResources.DefaultReportNameRdlx;
                default:
                    throw new System.ApplicationException($"Unsupported report type: {reportType.ToString()}");
            }
        }

        protected void LoadReport(DesignerReportType reportType, Designer designer, Action<XmlWriter> saveReport)
        {
            using (MemoryStream memoryStream0 = new MemoryStream())
            {
                XmlTextReader xmlTextReader0;
                // The writer is disposed before the buffer is copied so that all written XML is in
                // the stream when ToArray runs.
                using (XmlTextWriter xmlTextWriter0 = new XmlTextWriter(memoryStream0, Encoding.UTF8))
                {
                    saveReport((XmlWriter)xmlTextWriter0);
                }

                memoryStream0.Flush();
                // The bytes are copied into a separate stream for reading, which leaves the
                // writer's stream free to close independently.
                xmlTextReader0 = new XmlTextReader(new MemoryStream(memoryStream0.ToArray()));
                try
                {
                    string textBoxIdentity = GetDefaultReportName(reportType);
                    // The reader is disposed in finally even if the designer throws while loading.
                    designer.LoadReport(xmlTextReader0, reportType, textBoxIdentity, true);
                }
                finally
                {
                    if (xmlTextReader0 != null)
                    {
                        ((System.IDisposable)xmlTextReader0).Dispose();
                    }
                }

                memoryStream0.Close();
            }
        }
    }
}
