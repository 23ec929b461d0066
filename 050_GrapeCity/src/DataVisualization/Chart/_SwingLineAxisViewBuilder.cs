/*
 * Builds line axis views for cartesian coordinate systems. Horizontal definitions get a
 * _HorizontalLineAxisView and vertical ones a _SwingVerticalLineAxisView. Other coordinate systems
 * or orientations yield null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SwingLineAxisViewBuilder : IAxisViewBuilder, IQueryInterface
	{
		public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
		{
			if(!(coordinateSystemView is ICartesianCoordinateSystemView))
			{
				return null;
			}

			var cartesianCoordinateSystemView = coordinateSystemView as ICartesianCoordinateSystemView;

			if(axisDefinition._orientation == Orientation.Horizontal)
			{
				return new _HorizontalLineAxisView<ICoordinateSystemView>(cartesianCoordinateSystemView, axisDefinition);
			}
			else if(axisDefinition._orientation == Orientation.Vertical)
			{
				return new _SwingVerticalLineAxisView(cartesianCoordinateSystemView, axisDefinition);
			}

			return null;
		}

		/// <summary>
		/// Returns this builder only for the exact name "IAxisViewBuilder", and null for any other
		/// name.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if(name == "IAxisViewBuilder")
			{
				return this;
			}
			return null;
		}

	}
}
