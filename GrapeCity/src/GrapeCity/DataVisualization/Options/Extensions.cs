/*
 * Gives every IDvOption a ToJson extension that serializes it with a fresh OptionJsonSerializer
 * and returns the resulting string.
 */
using System.Text.Json;
using System.Xml.Linq;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public static class Extensions
    {
        public static string ToJson(this IDvOption dvOption)
        {
            return new OptionJsonSerializer().Serialize(dvOption);
        }
    }
}
