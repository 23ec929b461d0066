/*
 * Lists the groups that chart types fall into, plus an All entry.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal enum ChartTypeGroup
	{
		All,
		Bar,		
		Area,   		
		Line,
		PointBubble,
		Financial,
		Doughnut,		
	}
}
