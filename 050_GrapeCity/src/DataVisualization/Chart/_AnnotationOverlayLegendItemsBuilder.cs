/*
 * Builds legend items for annotation overlays by delegating the work to the overlay view itself.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
	{
		#region Constructor and Destructor
		public _AnnotationOverlayLegendItemsBuilder(IAnnotationOverlayDefinition definition)
			: base(definition)
		{
		}
		#endregion

		#region _buildLegendItemDataModels
		/// <summary>
		/// Only views implementing IAnnotationOverlayView produce items; any other view yields null
		/// rather than an empty list, so callers must handle null.
		/// </summary>
		public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
		{
			if (overlayView is IAnnotationOverlayView)
			{
				return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
			}
			return null;
		}
		#endregion
	}
}
