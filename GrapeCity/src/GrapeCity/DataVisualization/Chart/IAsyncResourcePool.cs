/*
 * Pool that loads resources, reports completion and waits with a callback.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAsyncResourcePool
	{
		bool completed { get; }
		void load(IAsyncResource resource);
		void wait(AsyncResourcePoolCompleteCallBack callback);
	}
}
