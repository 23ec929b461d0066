/*
 * Data model for one point, with an extra kind string, a settable filtered flag, a numeric data
 * index, and a dictionary of DataValueType values keyed by string.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointDataModel : IDataModel
	{
		string additionalKind { get; set; }
		bool _filtered { get; set; }

		Dictionary<string, DataValueType> GetDataValueTypes();
		double _dataIndex { get; }
	}
}
