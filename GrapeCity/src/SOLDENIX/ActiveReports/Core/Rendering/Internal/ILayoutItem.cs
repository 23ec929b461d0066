/*
 * Item placed by layout, with integer width and height, a combined size and an Arrangement2.
 */
using GrapeCity.ActiveReports.Layout;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ILayoutItem
	{
		object Item { get; }

		int Width { get; }

		int Height { get; }

		Size<int> Size { get; }

		Arrangement2 Arrangement { get; }
	}
}
