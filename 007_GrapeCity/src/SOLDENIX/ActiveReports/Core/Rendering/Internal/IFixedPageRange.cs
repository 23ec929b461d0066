using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IFixedPageRange : IFixedPageLayoutRange, IContentRange
	{
		IRenderedPage Page { get; }
	}
}
