/*
 * Needle variant of the coordinate line item: its annotation is a _LineGaugeAnnotation whose width
 * and endOffset are copied from the owner's annotation option, read as INeedleOverlayOption.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _CartesianLineCoordinateGaugeAnnotationOverlayItemView : _CartesianLineCoordinateAnnotationOverlayItemView, INeedleOverlayItemModel
	{
		public _CartesianLineCoordinateGaugeAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			:base(overlayView, overlayGroupView)
		{
		}

		/// <override />
		protected override IAnnotation _createAnnotation()
		{
			var annotation = new _LineGaugeAnnotation();

			var option = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.INeedleOverlayOption;
			annotation.width = option.width;
			annotation.endOffset = option.endOffset;

			return annotation;
		}


    }
}
