/*
 * Four CSS primitive values for the edges of a rect, one per side.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IRectValue
	{
		ICssPrimitiveValue Left { get; }
		ICssPrimitiveValue Bottom { get; }
		ICssPrimitiveValue Right { get; }
		ICssPrimitiveValue Top { get; }
	}
}
