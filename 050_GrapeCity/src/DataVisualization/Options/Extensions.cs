/*
 * Adds a ToJson extension method that turns any IDvOption into a JSON string through
 * JsonSerializer.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;

    public static class Extensions
    {
        /// <summary>
        /// A new serializer is built on each call, and the option is passed to it unchanged.
        /// </summary>
        public static string ToJson(this IDvOption dvOption)
        {
            return new JsonSerializer().serialize(dvOption);
        }
    }

}
