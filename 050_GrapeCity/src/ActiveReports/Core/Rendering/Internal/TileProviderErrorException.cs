/*
 * Tile provider exception whose parameterless constructor takes its message from the
 * MapQuestMapsKeyIsInvalid resource; the other constructor restores it from serialized data.
 */
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TileProviderErrorException : TileProviderException
	{
		public TileProviderErrorException()
			: base(string.Format(GrapeCity.ActiveReports.Rendering.Properties.Resources.MapQuestMapsKeyIsInvalid))
		{
		}

		protected TileProviderErrorException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
