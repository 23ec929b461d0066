/*
 * Converts built report item descriptors into control responses, each carrying the item type name,
 * the descriptor's description and the report item serialized to a JSON element. The serializer
 * options are built once, in the static constructor. Conversion is lazy and runs item by item as
 * the result is enumerated.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.ActiveReports.AI.Web.Models;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Rdl.Json;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal static class ReportItemConverter
    {
        private static readonly JsonSerializerOptions _serializerOptions;

        static ReportItemConverter()
        {
            //To serialize Chart we need to add ReportItem assemly(the measure will be nuget) of Chart to the Jsonserializer that is done in Registry.
            ChartReportItemRegistrar.Register();
            _serializerOptions = ReportJsonSerializer.GetSerializerOptions(false);
        }

        public static IEnumerable<ControlResponse> Convert(ReportItemType reportItemType, IEnumerable<ReportItemDescriptor> reportItems)
        {
            // The enum name, for example Chart, becomes the type string of every response in the
            // batch.
            var itemType = reportItemType.ToString();

            foreach (var item in reportItems)
            {
                yield return ConvertOne(itemType, item);
            }
        }

        private static ControlResponse ConvertOne(string reportItemType, ReportItemDescriptor descriptor)
        {
            var json = JsonSerializer.SerializeToElement(descriptor.ReportItem, _serializerOptions);
            return new ControlResponse(reportItemType, descriptor.Description, json);
        }
    }
}
