/*
 * Supplies the property grid drop-down for a data set name: it finds the designer host through the
 * type descriptor context, gets the report from that host, and lists the name of every data set in
 * that report, in the report's order.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// DataSetNameConverter class.
    /// </summary>
    public sealed class DataSetNameConverter : StringConverter
    {
        /// <summary>
        /// Overrides GetStandardValuesSupported method.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>True if supported, otherwise false.</returns>
        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Overrides GetStandardValues method.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>StandardValues collection.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // This list is filled only when a context is present; with no context the caller gets
            // an empty collection rather than null, so the drop-down shows nothing.
            StringCollection queryTypes = new StringCollection();

            if (context == null)
            {
                return new StandardValuesCollection(queryTypes);
            }

            IDesignerHost host = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            PageReportModel.Report report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportFromServiceProvider(host);
            foreach (DataSet dataset in report.DataSets)
            {
                // Names are added as they are, so a duplicated name appears twice.
                queryTypes.Add(dataset.Name);
            }

            return new StandardValuesCollection(queryTypes);
        }
    }
}
