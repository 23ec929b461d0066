using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Model of one series, holding its x and y axes.
	/// </summary>
	public interface ICartesianSeriesModel : ISeriesModel, IViewModel, IModel, IQueryInterface
	{
		IAxisModel axisX { get; }
		IAxisModel axisY { get; }
		string valueDefinition { get; }
		DataValueType detail { get; }
	}
}
