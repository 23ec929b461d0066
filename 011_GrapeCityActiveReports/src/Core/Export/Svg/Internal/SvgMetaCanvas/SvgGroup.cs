using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas
{
	/// <summary>
	/// Describes a group of SVG elements that carries an action, a bookmark target or custom CSS classes.
	/// </summary>
	public class SvgGroup
	{
		public IAction Action { get; set; }

		public string BookmarkTarget { get; set; }

		public string CustomCSSClasses { get; set; }

		/// <summary>
		/// A group counts as empty only when all three are null; an empty string still makes it
		/// non-empty and so emitted.
		/// </summary>
		public bool IsEmpty => Action == null && BookmarkTarget == null && CustomCSSClasses == null;
	}
}
