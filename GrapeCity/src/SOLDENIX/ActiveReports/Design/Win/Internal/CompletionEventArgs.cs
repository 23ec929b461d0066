using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Event data for an accepted completion item. The fields are public and writable so handlers
	/// can report back through Handled and change Text or the positions. Every field except
	/// UseIndent defaults to false, null or Point.Empty.
	/// </summary>
	class CompletionEventArgs : System.EventArgs
	{
		/// <summary>
		/// Indicates if autocomplete box is shown and item is selected
		/// </summary>
		public bool Accepted;
		/// <summary>
		/// Indicates if request for formatting needed
		/// </summary>
		public bool UseFormat;
		/// <summary>
		/// Indicates if current operation is finished
		/// </summary>
		public bool Handled;
		/// <summary>
		/// Completion content
		/// </summary>
		public string Text;
		/// <summary>
		/// Intellisense provider
		/// </summary>
		public CompletionProvider Provider;
		/// <summary>
		/// Indicates if new content need to be indented
		/// </summary>
		public bool UseIndent = true;
		/// <summary>
		/// Indicates relative position of start of selection
		/// </summary>
		public Point StartPosition;
		/// <summary>
		/// Indicates relative position of end of selection
		/// </summary>
		public Point EndPosition;

		/// <summary>
		/// Sets only Accepted and Provider. UseIndent stays true, and the other fields keep their
		/// default values until the caller sets them.
		/// </summary>
		public CompletionEventArgs(bool accepted, CompletionProvider provider)
		{
			Accepted = accepted;
			Provider = provider;
		}
	}
}
