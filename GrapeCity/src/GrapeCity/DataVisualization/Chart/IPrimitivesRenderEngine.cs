/*
 * Render engine that also acts as a style and can gather drawing into reference groups. A group is
 * created with createGroup and then opened with startReferenceGroup and closed with
 * endReferenceGroup.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPrimitivesRenderEngine : IRenderEngine, IStyle
	{
		IReferenceGroupRenderEngineElement createGroup(string className, IRegion clipping, IMatrix transform, IRectangle viewport, double width, double height);
		void startReferenceGroup(IReferenceGroupRenderEngineElement referenceGroupElement);
		void endReferenceGroup();
}
}
