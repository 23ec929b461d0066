/*
 * Callback handed an IAsyncResource; IAsyncResource.Load takes one as its argument.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void AsyncResourceCompleteCallBack(IAsyncResource resource);
}
