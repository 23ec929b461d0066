/*
 * Wraps a slice action and its slicers in designer objects for editing on the design surface.
 * DesignSliceAction builds a collection over the action's Slicers and exposes it as a property.
 * The collection creates a DesignSlicer for each slicer, which exposes Name, Type and Value with
 * converters. The Name converter offers the names of the slicers the report declares, found
 * through the designer host.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignSliceAction : ItemDesignerBase<SliceAction>
    {
        
        public DesignSliceAction(SliceAction component) : base(component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            Slicers = new DesignSliceActionSlicersCollection(component.Slicers);

            this.AddProperty<DesignSliceAction>(this, x => x.Slicers);
        }

        public DesignSliceActionSlicersCollection Slicers { get; }
    }

    internal class DesignSliceActionSlicersCollection : DesignCollection<Slicer, DesignSlicer>
    {
        public DesignSliceActionSlicersCollection(SlicersCollection slicers)
        {
            Initialize(slicers);
        }

        public override DesignSlicer CreateDesigner(Slicer component) => new DesignSlicer(component);
    }

    internal class DesignSlicer : ItemDesignerBase<Slicer>
    {
        /// <summary>
        /// Only standard-values support is overridden here. Exclusivity keeps the TypeConverter
        /// default of false, so the names are offered as suggestions and other text can still be
        /// entered.
        /// </summary>
        private sealed class SlicerNameTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            /// <summary>
            /// Resolves the designer host from the context and the report from that host, then
            /// returns every report slicer name in the report's order.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var designerHost = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
                var report = DesignerHelpers.GetReportFromServiceProvider(designerHost);
                var names = report.ReportSlicers.Select(parameter => parameter.Name).ToArray();

                return new StandardValuesCollection(names);
            }
        }

        public DesignSlicer(Slicer component) : base(component)
        {
            ComponentProperty(x => x.Name, new TypeConverterAttribute(typeof(SlicerNameTypeConverter)));
            ComponentProperty(x => x.Type, new TypeConverterAttribute(typeof(EnumConverter)));
            ComponentProperty(x => x.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
        }
    }
}
