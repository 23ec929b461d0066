using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Provides data for the <see cref="Viewer.HyperLinkClick"/> event.
	/// </summary>
	public sealed class HyperLinkEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HyperLinkEventArgs"/> class.
		/// </summary>
		/// <param name="button">The mouse button that was pressed.</param>
		/// <param name="hyperLink">The hyper link.</param>
		public HyperLinkEventArgs(MouseButtons button, string hyperLink)
		{
			// Both flags start false, and handlers set them to report back. HyperLink is settable,
			// so a handler can change the target.
			CreateNewTab = false;
			Handled = false;
			Button = button;
			HyperLink = hyperLink;
		}

		/// <summary>
		/// Gets which mouse button was pressed.
		/// </summary>
		public MouseButtons Button { get; private set; }

		/// <summary>
		/// Gets the hyper link.
		/// </summary>
		public string HyperLink { get; set; }

		/// <summary>
		/// Gets or sets if the event is handled.
		/// </summary>
		public bool Handled { get; set; }

		/// <summary>
		/// Gets a value indicating whether a navigation to a bookmark will take place in a new tab.
		/// </summary>
		public bool CreateNewTab { get; set; }
	}
}
