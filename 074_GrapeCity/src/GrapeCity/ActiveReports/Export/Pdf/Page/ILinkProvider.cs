using System.Collections.Specialized;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary>
	/// Represents interface for link providing for Pdf
	/// </summary>
	public interface ILinkProvider
	{
		/// <summary>
		/// Returns bookmark link.
		/// </summary>
		/// <param name="action">Action that represents bookmark link.</param>
		/// <param name="settings">Export settings.</param>
		string BookmarkLink(IAction action, NameValueCollection settings);
		/// <summary>
		/// Returns drillthrough link.
		/// </summary>
		/// <param name="action">Action that represents drillthrough link.</param>
		/// <param name="settings">Export settings.</param>
		string DrillthroughLink(IAction action, NameValueCollection settings);
		/// <summary>
		/// Returns hyperlink link.
		/// </summary>
		/// <param name="action">Action that represents hyperlink link.</param>
		/// <param name="settings">Export settings.</param>
		string Hyperlink(IAction action, NameValueCollection settings);
	}
}
