/*
 * Group element of the kind returned by IPrimitivesRenderEngine.createGroup, with a style context,
 * viewport, width and height, and settable x and y offsets; it also exposes dirty and flush.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceGroupRenderEngineElement : IGroupRenderEngineElement
	{
		IStyle styleContext { get; }
		IRectangle viewport { get; }
		double width { get; }
		double height { get; }
		double offsetX { get; set; }
		double offsetY { get; set; }

		void flush();
		void dirty();
	}
}
