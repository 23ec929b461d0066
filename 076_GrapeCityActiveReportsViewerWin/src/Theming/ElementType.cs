namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System.ComponentModel;

	/// <summary>
	/// Defines control elements.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ElementType
	{
		/// <summary>
		/// Background color.
		/// </summary>
		Background,

		/// <summary>
		/// Text color.
		/// </summary>
		Text,

		/// <summary>
		/// Border color.
		/// </summary>
		Border,

		/// <summary>
		/// Shadow color.
		/// </summary>
		Shadow,

		/// <summary>
		/// The color of a control's highlighted part (the filled part of a track bar).
		/// </summary>
		Highlight,
		// The ruler's arrow border (016 Theming/ColorHelper paints it as the ruler's border).
		ArrowBorder,

		// The designer's controls name the same elements under these names.
		BackColor = Background,
		BackgroundColor = Background,
		ForeColor = Text,
		Foreground = Text,
		ForegroundColor = Text,
		TextColor = Text,
		BorderColor = Border
	}
}
