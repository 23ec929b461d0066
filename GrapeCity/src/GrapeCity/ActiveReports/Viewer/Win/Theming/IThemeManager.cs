namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	/// <summary>
	/// Provides methods that help to set or update the color scheme of elements in controls.
	/// </summary>
	public interface IThemeManager
	{
		/// <summary>
		/// Updated the color theme of elements in a control.
		/// </summary>
		/// <param name="control">Color-scheme-enabled control.</param>
		void AddControl(IColorableControl control);

		/// <summary>
		/// Removes element-themed controls from the element dictionary.
		/// </summary>
		/// <param name="control">Color-scheme-enabled control.</param>
		void RemoveControl(IColorableControl control);
	}
}
