/*
 * Decides whether two detail values are equal. It compares their keys with the shared data value
 * comparer and their definitions with an object comparer, and it is exposed as one static
 * instance.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DetailValueEqualityComparer : IEqualityComparer<IDetailValue>
    {
        public static readonly _DetailValueEqualityComparer _detailValueEqualityComparer;

        private static readonly _ObjectEqualityComparer<IEncodingDefinition> _encodingDefinitionEqualityComparer;

        public bool _equalsWith(IDetailValue a, IDetailValue b)
        {
            // The same reference, including two nulls, counts as equal, and exactly one null does
            // not.
            if (a == b) return true;
            if (a == null || b == null) return false;

            // Keys are checked first, so definitions are compared only once the keys match.
            if (!_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(a._key(), b._key()))
            {
                return false;
            }

            if (!_encodingDefinitionEqualityComparer._equalsWith(a._definition(), b._definition()))
            {
                return false;
            }

            return true;
        }

        static _DetailValueEqualityComparer()
        {
            _detailValueEqualityComparer = new _DetailValueEqualityComparer();
            _encodingDefinitionEqualityComparer = new _ObjectEqualityComparer<IEncodingDefinition>();
        }
    }
}
