using ThreadingTimer = System.Threading.Timer;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
	/// <summary>
	/// Indicates specific view(s) of the viewer.
	/// </summary>
	/// <remarks>Used to distinguish whether a particular operation is to be performed on a particular view or on both the views.</remarks>
	public enum TargetView
	{
		/// <summary>
		/// Indicates the primary view.
		/// </summary>
		Primary,
		/// <summary>
		/// Indicates the secondary view.
		/// </summary>
		Secondary,
	}
}
