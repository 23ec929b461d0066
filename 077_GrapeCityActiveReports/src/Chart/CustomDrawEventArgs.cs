using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides data for SeriesCustomDraw and SeriesValueCustomDraw events
	/// </summary>
	public sealed class CustomDrawEventArgs : EventArgs
	{
		/// <summary>
		/// Creates CustomDrawEventArgs object
		/// </summary>
		public CustomDrawEventArgs()
		{ }
	}
}
