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
		Shadow
	}
}
