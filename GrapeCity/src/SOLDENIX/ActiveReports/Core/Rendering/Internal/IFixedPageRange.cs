/*
 * Fixed page layout range that is also a content range and exposes the rendered page it belongs
 * to.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IFixedPageRange : IFixedPageLayoutRange, IContentRange
	{
		IRenderedPage Page { get; }
	}
}
