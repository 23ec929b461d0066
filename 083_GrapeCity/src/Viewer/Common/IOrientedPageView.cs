using System.ComponentModel;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// Represents a page view with orientation information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IOrientedPageView
	{
		/// <summary>
		/// Gets an orientation of the current page.
		/// </summary>
		Orientation? Orientation { get; }
	}
}
