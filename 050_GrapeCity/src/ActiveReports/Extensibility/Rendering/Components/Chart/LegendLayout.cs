/*
 * Ways a chart legend can arrange its entries: column, row or table.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum LegendLayout
	{
		Column,
		Row,
		Table,
	}
}
