/*
 * Agent with a type string, an object filter and an attach hook.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAttachmentAgent
	{
		string _type();
		bool _filter(IQueryInterface obj);
		void _onAttached(IOverlayItemView overlayItemView);
	}
}
