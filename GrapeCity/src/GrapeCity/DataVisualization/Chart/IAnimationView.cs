/*
 * View whose animation visibility can be read and set as a bool.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnimationView : IView, IQueryInterface
	{
		bool _animationVisible { get; set; }
	}
}
