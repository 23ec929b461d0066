/*
 * Serializes SubReport controls through the shared control converter, except that CloseBorder is
 * always written.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal class SubreportCodeDomConverter : ARControlDomConverter
    {
        public static readonly SubreportCodeDomConverter Instance = new SubreportCodeDomConverter();

        protected override DesignerSerializationVisibility GetPropertySerializationVisibility(
            object obj,
            PropertyDescriptor property)
        {
            // CloseBorder is forced visible whatever the base visibility would be; every other
            // property keeps the base decision.
            if (property.Name == nameof(SubReport.CloseBorder))
            {
                return DesignerSerializationVisibility.Visible;
            }

            return base.GetPropertySerializationVisibility(obj, property);
        }
    }
}
