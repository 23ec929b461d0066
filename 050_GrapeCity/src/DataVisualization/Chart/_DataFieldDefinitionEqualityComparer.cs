/*
 * Provides shared equality comparers for data field definitions: one for single definitions, and
 * an array comparer built on it for comparing lists of definitions.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinitionEqualityComparer : _ObjectEqualityComparer<IDataFieldDefinition>
    {
        public static readonly _DataFieldDefinitionEqualityComparer _dataFieldDefinitionEqualityComparer = new _DataFieldDefinitionEqualityComparer();
        public static readonly _ArrayEqualityComparer<IDataFieldDefinition> _dataFieldDefinitionArrayEqualityComparer = new _ArrayEqualityComparer<IDataFieldDefinition>(_dataFieldDefinitionEqualityComparer);
    }
}
