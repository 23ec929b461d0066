/*
 * Looks up an attachment agent by type string for a given object.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAttachmentAgentManager
	{
		IAttachmentAgent _queryAttachmentAgent(string type, IQueryInterface obj);
	}
}
