namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.ComponentModel;

	/// <inheritdoc />
	/// <summary>
	/// Defines methods and properties for working with observable colorable controls.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IObservableColorableControl : IColorableControl
	{
		/// <summary>
		/// Gets or sets callback, which will be called after changing control's coloring.
		/// </summary>
		Action ColorsChanged { get; set; }
	}
}
