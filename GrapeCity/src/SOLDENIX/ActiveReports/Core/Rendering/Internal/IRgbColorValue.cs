/*
 * An RGB color given both as three CSS primitive channel values and as a System.Drawing Color.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Drawing;

	internal interface IRgbColorValue
	{
		ICssPrimitiveValue Red { get; }
		ICssPrimitiveValue Green { get; }
		ICssPrimitiveValue Blue { get; }
		Color Color { get; }
	}
}
