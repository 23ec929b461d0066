using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents an error that occurs while retrieving map tiles.
	/// </summary>
	internal class MapTileException : ApplicationException
	{
		/// <summary>
		/// Carries a message meant for display; tile fetch failures are reported through this type.
		/// </summary>
		public MapTileException(string message) : base(message)
		{
		}
	}
}
