/*
 * Two paper size unit systems; US is 0 and so the default value.
 */
namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	public enum PaperSizeUnit
	{
		US,
		Metric
	}
}
