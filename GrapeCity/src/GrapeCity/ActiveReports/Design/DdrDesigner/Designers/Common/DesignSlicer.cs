/*
 * Describes a slicer item to the designer's property grid. The constructor attaches type
 * converters to its Name, Type and Value properties, and the nested converter fills the Name
 * drop-down with the names of slicers defined on the report being designed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignSlicer : ItemDesignerBase<PageReportModel.Slicer>
    {
        public DesignSlicer(PageReportModel.Slicer slicer)
            : base(slicer)
        {
            ComponentProperty(s => s.Name, new TypeConverterAttribute(typeof(SlicerNameTypeConverter)));
            ComponentProperty(s => s.Type, new TypeConverterAttribute(typeof(EnumConverter)));
            ComponentProperty(s => s.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
        }

        private sealed class SlicerNameTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            /// <summary>
            /// Gets the designer host through the grid's context, asks it for the report, and lists
            /// each ReportSlicers entry's Name in collection order. GetStandardValuesExclusive is
            /// not overridden, so a typed name outside the list is still accepted.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
                var reports = ReportDesignHelpers.GetReportFromServiceProvider(service);
                return new StandardValuesCollection(reports.ReportSlicers.Select(by => by.Name).ToArray());
            }
        }
    }
}
