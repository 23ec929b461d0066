/*
 * Edits a Slicer in the designer by attaching type converters to its Name, Type and Value. The
 * Name converter lists the names of the report's slicers, read from the report that the designer
 * host supplies. Unlike the parameter name converter, it does not override
 * GetStandardValuesExclusive. The default is false, so a name not in the list can also be typed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignSlicer : ItemDesignerBase<Slicer>
    {
        public DesignSlicer(Slicer component)
            : base(component)
        {
            ComponentProperty(x => x.Name, new TypeConverterAttribute(typeof(SlicerNameTypeConverter)));
            ComponentProperty(x => x.Type, new TypeConverterAttribute(typeof(EnumConverter)));
            ComponentProperty(x => x.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
        }

        private sealed class SlicerNameTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) =>
                true;

            /// <summary>
            /// Resolves IDesignerHost from the descriptor context, gets the report, and takes the
            /// Name of each report slicer.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
                new(DesignerUtilities.GetReportFromServiceProvider(
                    DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as
                        IDesignerHost).ReportSlicers.Select(x => x.Name).ToArray());
        }
    }
}
