namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows.Controls;

	/// <summary>
	/// Represents search panel control.
	/// </summary>
	[DesignTimeVisible(false)]
	public class SearchPanel : Control
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SearchPanel" /> class.
		/// </summary>
		public SearchPanel()
		{
			// Look is supplied entirely by the default style keyed on this type.
			DefaultStyleKey = typeof(SearchPanel);
		}
	}
}
