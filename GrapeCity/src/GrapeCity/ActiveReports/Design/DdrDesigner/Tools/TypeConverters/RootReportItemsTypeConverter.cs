/*
 * Limits a report part's item name to a drop-down of top-level report item names that no report
 * part has claimed yet. Only listed values are allowed, and the list is rebuilt on each request
 * from the designer host. Without a host, or when the edited instance is not a report part, the
 * list is empty.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal sealed class RootReportItemsTypeConverter : ClsNameTypeConverter
    {
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetReportItemsNames(context));
        }

        private string[] GetReportItemsNames(ITypeDescriptorContext context)
        {
            if (ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) is IDesignerHost host)
            {
                if (context.Instance is DesignReportPart currentPart)
                {
                    var reportPartsCollection = currentPart.ParentCollection;
                    var reportParts = ReportDesignHelpers.GetReportFromServiceProvider(host);
                    var reportDesigner = host.GetDesigner(reportParts) as ReportDesigner;

                    // Gathers the item names already claimed by report parts registered on the
                    // report designer, skipping parts that have no item name.
                    var inaccessibleItems = reportDesigner.DesignerProperties.ReportParts
                                            .Where(rp => rp.Component.ReportItemName != null)
                                            .Select(rp => rp.Component.ReportItemName)
                                            .ToList();

                    // Also adds names from the edited part's own parent collection that were not
                    // gathered yet, including the part's own current name, so all of them are
                    // excluded too.
                    inaccessibleItems.AddRange( reportPartsCollection
                                                .Where(rp => !inaccessibleItems.Any(item => item == rp.Component.ReportItemName))
                                                .Select(rp => rp.Component.ReportItemName));

                    // Candidates are the items of every section body, flattened into one sequence.
                    // Except removes the claimed names and also drops duplicate names.
                    return reportParts.ReportSections.SelectMany(e => e.Body.ReportItems)
                                                     .Select(s => s.Name)
                                                     .Except(inaccessibleItems)
                                                     .ToArray();
                }
            }
            return new string[0];
        }
    }
}
