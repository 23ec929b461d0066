/*
 * Callback handed an IAsyncResourcePool; the pool's wait method takes one as its argument.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void AsyncResourcePoolCompleteCallBack(IAsyncResourcePool pool);
}
