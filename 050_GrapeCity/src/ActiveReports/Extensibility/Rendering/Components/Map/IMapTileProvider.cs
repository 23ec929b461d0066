using System;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	/// <summary>
	/// Provider that returns tiles through callbacks.
	/// </summary>
	public interface IMapTileProvider
	{
		NameValueCollection Settings { get; }
		/// <summary>
		/// Results come back through success or error callbacks, not a return value.
		/// </summary>
		void GetTile(MapTileKey key, Action<IMapTile> success, Action<Exception> error);
		string Copyright { get; }
	}
}
