using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Provides arguments when a new page rendering starts.
	/// </summary>
	public sealed class RenderingPageEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="currentPage">The page number.</param>
		public RenderingPageEventArgs(int currentPage)
		{
			// The page number is set once; only Cancel can be changed by a handler.
			CurrentPage = currentPage;
		}

		/// <summary>
		/// The current page (absolute page number, not relative to page number start).
		/// </summary>
		public int CurrentPage { get; private set; }

		/// <summary>
		/// Set to true to cancel the rendering.
		/// </summary>
		public bool Cancel { get; set; }
	}

}
