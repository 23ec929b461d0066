/*
 * Holds a run of text with its size; location stays unset until something assigns it.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _TextInline
	{
		public string text { get; set; }
		public ISize size { get; set; }
		public IPoint location { get; set; }

		public _TextInline(string text, ISize size)
		{
			this.text = text;
			this.size = size;
		}
	}
}
