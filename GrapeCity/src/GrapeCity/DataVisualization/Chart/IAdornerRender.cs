/*
 * Draws an adorner through an IRender along a given list of points.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAdornerRender
	{
		void render(IRender render, List<IPoint> points);
	}
}
