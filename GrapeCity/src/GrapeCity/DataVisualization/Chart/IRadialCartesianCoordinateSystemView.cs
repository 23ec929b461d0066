/*
 * Cartesian coordinate system view drawn in radial form. Its radial axis views can be walked in
 * two groups, ray axes and circle axes, each with a callback and context supplied by the caller.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialCartesianCoordinateSystemView : ICartesianCoordinateSystemView
	{
		void _traverseRayAxisView<TContext>(ITraverseViewCallBack<IRadialAxisView, TContext> callback, TContext context);
		void _traverseCircleAxisView<TContext>(ITraverseViewCallBack<IRadialAxisView, TContext> callback, TContext context);
	}
}
