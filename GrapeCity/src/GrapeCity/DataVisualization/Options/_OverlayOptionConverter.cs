/*
 * Turns JSON into a generic _OverlayOption: null yields null, an object goes to the constructor
 * with strict mode on only when settings.strictMode is true, and any other kind returns null
 * without reporting an error.
 */
namespace GrapeCity.DataVisualization.Options
{
    public class _OverlayOptionConverter : _BaseOptionConverter<IOverlayOption>
    {
        public _OverlayOptionConverter(bool strictMode)
            : base(strictMode)
        {
        }

        public override IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                return new _OverlayOption(json, settings.strictMode == true);
            }

            return null;
        }
    }
}
