/*
 * Needle overlay view that reuses the coordinate line overlay building unchanged and adds an
 * accessor returning the definition as _NeedleAnnotationOverlayDefinition, or null for another
 * type.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _NeedleCartesianLineCoordinateAnnotationOverlayView : _CartesianLineCoordinateAnnotationOverlayView
	{
		public _NeedleCartesianLineCoordinateAnnotationOverlayView(ICartesianPlotView ownerView, _NeedleAnnotationOverlayDefinition definition)
			:base(ownerView, definition)
		{

		}

		public _NeedleAnnotationOverlayDefinition _meedleAnnotationOverlayDefinition()
		{
			return this._definition as _NeedleAnnotationOverlayDefinition;
		}
	}
}
