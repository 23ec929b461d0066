namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System.ComponentModel;

	/// <summary>
	/// Defines methods and properties to add control to colorable controls and remove control from colorable controls.	
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IThemeManager
	{
		/// <summary>
		/// Adds control to colorable controls and applies control colors.
		/// </summary>
		/// <param name="control">The control to apply colors.</param>
		void AddControl(IColorableControl control);

		/// <summary>
		/// Removes control from the colorable controls collection.
		/// </summary>
		/// <param name="control">The control to remove the colorable controls.</param>
		void RemoveControl(IColorableControl control);
	}
}
