namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	/// <summary>
	/// One colourable part of a control: the theme colour of <see cref="ControlType"/> and
	/// <see cref="ElementType"/> is handed to <see cref="ApplyColor"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ColorableElement
	{
		/// <summary>
		/// Gets or sets the kind of control whose theme colour the element takes.
		/// </summary>
		public ControlType ControlType { get; set; }

		/// <summary>
		/// Gets or sets the part of the control (background, text, border ...) the element colours.
		/// </summary>
		public ElementType ElementType { get; set; }

		/// <summary>
		/// Gets or sets the action that sets the theme colour on the control.
		/// </summary>
		public Action<Color> ApplyColor { get; set; }

		/// <summary>
		/// Gets or sets the callback that asks the theme manager to apply the element's colour again.
		/// </summary>
		public Action<ColorableElement> ReApplyColor { get; set; }
	}
}
