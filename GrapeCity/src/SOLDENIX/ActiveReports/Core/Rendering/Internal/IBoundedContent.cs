/*
 * Layout area with spanned content that also exposes integer bounds and whether it is interactive.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IBoundedContent : ILayoutArea, ISpannedContent
	{
		Rect<int> Bounds { get; }

		bool IsInteractive { get; }
	}
}
