using System;
namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides data for custom drawing events.
	/// </summary>
	public sealed class CustomDrawEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomDrawEventArgs"/> class.
		/// </summary>
		public CustomDrawEventArgs()
		{
		}
	}
}
