/*
 * Exception for a map key rejected by the tile service; BingTileProvider raises it on HTTP
 * protocol errors, with its message taken from the BingMapsKeyIsInvalid resource.
 */
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TileProviderAuthException : TileProviderException
	{
		public TileProviderAuthException()
			: base(string.Format(GrapeCity.ActiveReports.Rendering.Properties.Resources.BingMapsKeyIsInvalid))
		{
		}

		protected TileProviderAuthException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
