/*
 * Holds shared comparers for field definitions: one for single definitions and an array comparer
 * built over it, used to compare definition lists.
 */
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinitionEqualityComparer : _ObjectEqualityComparer<IDataFieldDefinition>
    {
        public static readonly _DataFieldDefinitionEqualityComparer _dataFieldDefinitionEqualityComparer = new _DataFieldDefinitionEqualityComparer();
        public static readonly _ArrayEqualityComparer<IDataFieldDefinition> _dataFieldDefinitionArrayEqualityComparer = new _ArrayEqualityComparer<IDataFieldDefinition>(_dataFieldDefinitionEqualityComparer);
    }
}
