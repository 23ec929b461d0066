/*
 * Designer collection of report part properties. New entries get a name generated from the
 * existing ones, and each designer is handed this collection so renames can check uniqueness.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportPartPropertiesCollection : DesignCollection<ReportPartProperty, DesignReportPartProperty>
    {
        public DesignReportPartPropertiesCollection(ReportPartPropertiesCollection value)
        {
            Initialize(value);
        }

        protected override ReportPartProperty CreateItem(Type type)
             => new ReportPartProperty { Name = GetNextName(by => by.Component.Name) };

        public override DesignReportPartProperty CreateDesigner(ReportPartProperty value)
        {
            return new DesignReportPartProperty(value, this);
        }
    }
}
