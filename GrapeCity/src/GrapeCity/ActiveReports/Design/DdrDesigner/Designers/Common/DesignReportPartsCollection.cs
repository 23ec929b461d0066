/*
 * Designer collection of report parts for one report. To add an item, it finds the body report
 * items in all sections that no existing part targets. It then asks each item's designer in turn
 * to build a part and takes the first one it gets.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportPartsCollection : DesignCollection<ReportPart, DesignReportPart>
    {
        private readonly Report _report;

        public DesignReportPartsCollection(Report report, ReportPartsCollection value)
        {
            _report = report;
            Initialize(value);
        }

        public override DesignReportPart CreateDesigner(ReportPart value)
        {
            return new DesignReportPart(value, this);
        }

        protected override ReportPart CreateItem(Type type)
        {
            // Fails early when every section's body is empty, which also covers a report with no
            // sections.
            if (_report.ReportSections.All(cp => cp.Body.ReportItems.Count == 0))
                throw new InvalidOperationException(Resources.CommonResources.CantAddReportPartDuetoReportIsEmpty);

            var freeReportItems = _report.ReportSections
                .SelectMany(cr => cr.Body.ReportItems)
                .Where(cs =>
                {
                    var item = cs;
                    // An item is free when no existing part's ReportItemName equals its name.
                    return this.All(by => by.Component.ReportItemName != item.Name);
                })
                .ToList()
                ;

            if (!freeReportItems.Any())
                throw new InvalidOperationException(Resources.CommonResources.CantAddReportPartDueToThereAreNoFreeItems);

            var uiSurface = _report.Container as DesignerHost2;
            foreach (var item in freeReportItems)
            {
                var designerItem = uiSurface.GetDesigner(item) as ReportItemDesigner;
                var status = designerItem.CreateReportPart(new object[0], out var parts);
                if (status.IsSupported && !status.HasExecutionErrors)
                {
                    // Returns the first part from the first item whose creation is supported and
                    // error-free; with free items A and B where A is unsupported, the part comes
                    // from B.
                    foreach (var cp in parts)
                        return (ReportPart)cp;
                }
            }

            throw new InvalidOperationException(Resources.CommonResources.CantAddReportPartBecauseThereAreNoSupportedItems);
        }
    }
}
