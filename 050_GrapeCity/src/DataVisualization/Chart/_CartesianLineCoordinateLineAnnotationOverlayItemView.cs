/*
 * Plain line variant of the coordinate line item: it only supplies a new _LineAnnotation and
 * leaves endpoints, attachment and interface lookup to the base class.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _CartesianLineCoordinateLineAnnotationOverlayItemView : _CartesianLineCoordinateAnnotationOverlayItemView
	{
		public _CartesianLineCoordinateLineAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			:base(overlayView, overlayGroupView)
		{
		}

		/// <override />
		protected override IAnnotation _createAnnotation()
		{
			return new _LineAnnotation();
		}
	}
}
