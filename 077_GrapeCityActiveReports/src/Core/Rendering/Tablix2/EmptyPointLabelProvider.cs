/*
 * Point label provider that returns the same placeholder name for every point index.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal class EmptyPointLabelProvider: PointLabelProviderBase
	{
		public object GetPointName(int pointNo)
		{
			return "<empty>";
		}
	}
}
