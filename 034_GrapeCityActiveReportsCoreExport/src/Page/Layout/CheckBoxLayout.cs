namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A check box: its text paragraph with the box glyph.
	/// </summary>
	internal sealed class CheckBoxLayout : TextLayout
	{
		public CheckBoxLayout(ICheckBox item) : base(item)
		{
		}
	}
}
