namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartPointNamer
	{
		object GetPointName(int index);
	}
}
