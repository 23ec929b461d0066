/*
 * Hierarchical point data model that is also a tree node of its own type and a grouping over data
 * values. It reports its root, depth, value, three percentages, level value, path and name.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBaseHierarchicalPointDataModel : IPointDataModel, ITreeNode<IBaseHierarchicalPointDataModel>, IGrouping<DataValueType>
	{
		IRootHierarchicalPointDataModel _root();
		int _depth();
		double? _value();
		double _percentageDetail();
		double _percentageLevel();
		double _percentagePlot();
		double _levelValue(double depth);
		void _calcValue(IDimensionValue yValue);
		List<string> _path();
		string _valueDefinition();
		string _name();
	}
}
