/*
 * Extends the shared control converter for subreports so that the CloseBorder property is always
 * serialized. The serialization manager returns Instance only for the exact SubReport type.
 */
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.RoslynSerializer.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Implement conversion from the SubReport control to the CodeDom and vice versa.
    /// </summary>
    internal class SubreportCodeDomConverter : ARControlDomConverter
    {
        public static readonly SubreportCodeDomConverter Instance = new SubreportCodeDomConverter();

        protected override DesignerSerializationVisibility GetPropertySerializationVisibility(
            object obj, PropertyDescriptor property)
        {
            // CloseBorder is forced visible regardless of its value or what the base would decide;
            // every other property keeps the visibility the base control converter gives it.
            switch (property.Name)
            {
                case "CloseBorder":
                    return DesignerSerializationVisibility.Visible;
            }

            return base.GetPropertySerializationVisibility(obj, property);
        }
    }
}
