/*
 * Layout item that wraps a single inner layout item.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ILayoutWrapper : ILayoutItem
	{
		ILayoutItem Content { get; }
	}
}
