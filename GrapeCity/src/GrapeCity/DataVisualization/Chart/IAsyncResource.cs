/*
 * Asynchronous resource with a completion check and a Load that takes a completion callback.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAsyncResource
	{
		bool _isCompleted();
		void Load(AsyncResourceCompleteCallBack callback);
	}
}
