namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	/// <summary>
	/// Defines methods for getting and setting the control's colorable elements (text, background etc).
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IColorableControl
	{
		/// <summary>
		/// Gets the control's elements that support coloring.
		/// </summary>
		/// <returns>
		/// A list of elements supported by the control for coloring.
		/// </returns>
		IEnumerable<ColorableElement> GetElements();

		/// <summary>
		/// Gets child controls which also should be colorized as a part of the control.
		/// </summary>
		/// <returns>Child controls.</returns>
		IEnumerable<IColorableControl> GetChildControls();

		/// <summary>
		/// Gets or sets the callback for reapplying the colors to all colorable controls.
		/// </summary>
		Action<IColorableControl> ReApplyColors { get; set; }
	}
}
