namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	/// <summary>
	/// The overrides a layout element applies to its report item's style (IStyledLayoutElement.OverrideStyle).
	/// </summary>
	internal sealed class LayoutStyleOverride
	{
		/// <summary>
		/// The borders are drawn by an enclosing cell, not by the element.
		/// </summary>
		public bool NoBorders { get; set; }
	}
}
