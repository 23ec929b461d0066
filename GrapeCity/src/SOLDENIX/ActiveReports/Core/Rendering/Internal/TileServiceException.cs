/*
 * Declares map tile exceptions whose fixed messages come from resource strings; the tile provider
 * throws TileServiceException when the imagery service answers with an HTTP error status.
 */
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
    internal class TileServiceException : MapTileException
    {
        public TileServiceException() : base(string.Format(Resources.BingMapsKeyIsInvalid))
        {
        }
    }

    internal class TileConfigurationException : MapTileException
    {
        public TileConfigurationException() : base(string.Format(Resources.MapQuestMapsKeyIsInvalid))
        {
        }
    }
}
