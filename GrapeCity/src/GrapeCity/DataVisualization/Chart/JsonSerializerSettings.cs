/*
 * Carries options that deserialize passes on to each converter's fromJson; strictMode starts as
 * null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class JsonSerializerSettings
    {
        public bool? strictMode { get; set; }

        public JsonSerializerSettings()
        {
            strictMode = null;
        }
    }
}
