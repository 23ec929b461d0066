/*
 * Coder for PartItem. It first adds the common report-item properties with type name "partitem".
 * It then adds ReportPart, Library, an OverflowName that may be null, and a Properties collection
 * of name/expression pairs.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class PartItemCoders
    {
        /// <summary>
        /// Mapped property values use the empty-expression default, so an empty value is encoded as
        /// Undefined.
        /// </summary>
        private static readonly Coder2<MappedProperty> PropertyCoder = new ObjectCoderBuilder<MappedProperty>().Prop(x => x.Name, Coders.String).Prop(x => x.Value, CommonCoders.ExpressionDefEmpty).End();
        public static readonly Coder2<PartItem> Instance = ReportItemCoders.ReportItem(new ObjectCoderBuilder<PartItem>(), "partitem").Prop(x => x.ReportPart, Coders.String).Prop(x => x.Library, Coders.String).Prop(x => x.OverflowName, Coders.StringDefNull).Prop(x => x.Properties, Coders.CollectionDefNull<MappedProperty, MappedPropertiesCollection>(PropertyCoder)).End();
    }
}
