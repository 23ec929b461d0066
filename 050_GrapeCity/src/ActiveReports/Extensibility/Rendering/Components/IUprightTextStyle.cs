namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Style capabilities to format upright in vertical text
	/// </summary>
	public interface IUprightTextStyle
	{
		/// <summary>
		/// A whitespace-separated list of character patterns (ranges of characters) that are rendered flipped 90° clockwise when they are part of vertical (TTB) text.
		/// </summary>
		string UprightInVerticalText { get; }
	}
}
