/*
 * Marker interface with no members of its own, so a polar coordinate-system view can be identified
 * as the radial Sankey kind by its type.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ISankeyRadialCoordinateSystemView : IPolarCoordinateSystemView, ICoordinateSystemView, IView, IQueryInterface, IIdentityView, IDisposable, IModel
    {		
	}
}
