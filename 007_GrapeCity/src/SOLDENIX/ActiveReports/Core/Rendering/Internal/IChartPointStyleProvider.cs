namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartPointStyleProvider
	{
		SeriesStyleOverride GetPointStyle(int index);
	}
}
