/*
 * Fallback dimension builder that ignores all its inputs and returns a new _EmptyDimension on
 * every call. queryInterface answers only the exact name "IDimensionBuilder".
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EmptyDimensionBuilder : IDimensionBuilder, IQueryInterface
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices)
        {
            return (IDimension)new _EmptyDimension();
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IDimensionBuilder")
                return (IQueryInterface)this;
            return (IQueryInterface)null;
        }
    }
}
