/*
 * Gives map layer field properties a drop-down of field names, chosen by the kind of layer field
 * each converter asks for. The abstract base stores a LayerFieldType and an optional name
 * formatter, and passes both to MapFieldsResolver.GetMapLayerFields each time standard values are
 * requested. The subclasses only fix those two arguments, except the dataset converter, which also
 * changes how strings are converted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal abstract class MapFieldListStringExpressionInfoConverter : StringExpressionInfoConverter
    {
        private readonly LayerFieldType _layerFieldType;
        /// <summary>
        /// Null when the one-argument constructor is used, in which case the resolver receives
        /// null.
        /// </summary>
        private readonly Func<string, string> _spatialFieldFormatter;

        protected MapFieldListStringExpressionInfoConverter(LayerFieldType a) :
            this(a, null)
        {
        }

        protected MapFieldListStringExpressionInfoConverter(LayerFieldType a, Func<string, string> b)
        {
            _layerFieldType = a;
            _spatialFieldFormatter = b;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
        {
            // The list is built anew on every call, so it follows the layers' current fields.
            return new StandardValuesCollection(MapFieldsResolver.GetMapLayerFields(a, _layerFieldType, _spatialFieldFormatter));
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext a)
        {
            return true;
        }
    }
    internal class CombinedFieldListTypeConverter : MapFieldListStringExpressionInfoConverter
    {
        /// <summary>
        /// Asks for all fields and formats names with a leading '#', so a field called Area is
        /// offered as #Area.
        /// </summary>
        public CombinedFieldListTypeConverter() : base(LayerFieldType.All, a => $"#{a}")
        {
        }
    }
    internal class AnalyticalFieldListTypeConverter : MapFieldListStringExpressionInfoConverter
    {
        public AnalyticalFieldListTypeConverter() : base(LayerFieldType.Analytical)
        {
        }
    }
    internal class SpatialFieldListTypeConverter : MapFieldListStringExpressionInfoConverter
    {
        public SpatialFieldListTypeConverter() : base(LayerFieldType.Spatial)
        {
        }
    }
    internal class DatasetFieldListTypeConverter : MapFieldListStringExpressionInfoConverter
    {
        public DatasetFieldListTypeConverter() : base(LayerFieldType.Dataset)
        {
        }

        /// <summary>
        /// Strings are returned as they are, so a typed or picked dataset field name stays a plain
        /// string instead of going through the base expression conversion. Every other input still
        /// goes to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c)
        {
            if (!(c is string))
                return base.ConvertFrom(a, b, c);
            return c;
        }
    }

}
