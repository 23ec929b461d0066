namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	/// <summary>
	/// Defines the type of a <see cref="ColorableElement"/> element.
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// An element that represents the color of control's background.
		/// </summary>
		Background,
		/// <summary>
		/// An element that represents the color of text in control.
		/// </summary>
		Text,
		/// <summary>
		/// An element that represents the color of borders and lines, including underlines for hyperlinks.
		/// </summary>
		Border,
		/// <summary>
		/// An element that represents the color of control's shadow.
		/// </summary>
		Shadow
	}
}
