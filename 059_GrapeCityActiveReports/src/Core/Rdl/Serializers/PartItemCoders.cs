/*
 * Defines the JSON coder for part items. It starts from the shared report item properties, tagged
 * "partitem", and adds the report part, library, overflow name and mapped properties.
 */
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Json;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class PartItemCoders
    {
        /// <summary>
        /// Coder for one mapped property, a name paired with an expression value; it is private and
        /// serves only as the element coder of the Properties collection below.
        /// </summary>
        private static readonly JsonCoder<MappedProperty> PropertyCoder = new JsonObjectCoderBuilder<MappedProperty>()
            .Prop<string>(x => x.Name, JsonCoders.String, null)
            .Prop<ExpressionInfo>(x => x.Value, JsonReportCoders.ExpressionDefEmpty, null)
            .End();

        /// <summary>
        /// Coder of the part item.
        /// </summary>
        public static readonly JsonCoder<PartItem> Instance = ReportItemBaseCoder.ReportItem(new JsonObjectCoderBuilder<PartItem>(), "partitem")
            .Prop<string>(x => x.ReportPart, JsonCoders.String, null)
            .Prop<string>(x => x.Library, JsonCoders.String, null)
            .Prop<string>(x => x.OverflowName, JsonCoders.StringDefNull, null)
            .Prop<MappedPropertiesCollection>(x => x.Properties, JsonCoders.CollectionDefNull<MappedProperty, MappedPropertiesCollection>(PropertyCoder), null)
            .End();
    }
}
