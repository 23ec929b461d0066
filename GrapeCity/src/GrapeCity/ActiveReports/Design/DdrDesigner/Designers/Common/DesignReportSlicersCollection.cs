/*
 * Designer collection of report slicers. A new slicer gets a name generated from the existing
 * slicer names and starts single-valued, and each designer receives this collection for name
 * validation.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportSlicersCollection : DesignCollection<ReportSlicer, DesignReportSlicer>
    {
        public DesignReportSlicersCollection(ReportSlicersCollection value)
        {
            Initialize(value);
        }

        protected override ReportSlicer CreateItem(Type type)
        {
            return new ReportSlicer
            {
                Name = GetNextName(by => by.Component.Name),
                MultiValue = false
            };
        }

        public override DesignReportSlicer CreateDesigner(ReportSlicer value)
        {
            return new DesignReportSlicer(this, value);
        }
    }
}
