using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides data for a custom draw event.
	/// </summary>
	public sealed class CustomDrawEventArgs : EventArgs
	{
		/// <summary>
		/// Creates new instance of <c>CustomDrawEventArgs</c> class.
		/// </summary>
		public CustomDrawEventArgs()
		{
			
		}
	}
}
