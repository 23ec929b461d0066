/*
 * Accepts one MetaCanvas.CanvasItem per WriteItem call.
 */
namespace GrapeCity.ActiveReports.Drawing.Serialization
{
	public interface IMetaCanvasItemWriter
	{
		void WriteItem(MetaCanvas.CanvasItem item);
	}
}
