/*
 * Cartesian overlay view for a reference line definition, holding its item views as a list.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineCartesianOverlayView : ICartesianOverlayView
	{
		IReferenceLineDefinition _referenceLineOverlayDefinition();
		List<ICartesianOverlayItemView> _itemViews();
	}
}
