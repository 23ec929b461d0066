namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// The context a table, its rows, cells and layout items are rendered into (ITableRender, ILayoutItem).
	/// </summary>
	public interface IRenderContext
	{
	}
}
