using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Defines the resizing behavior of a report item after double-clicking on a fixed-size glyph.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum FixedSizeGlyphBehavior
	{
		/// <summary>
		/// Changes the size of the report item only along the y-axis.
		/// </summary>
		AdjustOnlyHeight,
		/// <summary>
		/// Changes the size of the report item by adjusting the width and height properties to match the width and height of the changed data collection.
		/// </summary>
		AdjustWidthAndHeight
	}
}
