/*
 * Computes the key for a set of slices by aggregating the configured data field with
 * Aggregate.List through the shared default aggregate, so equal lists of values share one key.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemsQueryGroupingKeyBuilder : IDataSlicesGroupingKeyBuilder<DataValueType>
	{
        private readonly IDataField dataField;
        public _ItemsQueryGroupingKeyBuilder(IDataField dataField)
		{
            this.dataField = dataField;
        }
		public DataValueType _buildGroupingKey(_DataSlices dataSlices)
		{
			return _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, dataField, Aggregate.List);
		}
	}
}
