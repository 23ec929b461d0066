/*
 * Compares detail values for equality by key and encoding definition, and exposes one shared
 * comparer instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DetailValueEqualityComparer : IEqualityComparer<IDetailValue>
    {
        public static readonly _DetailValueEqualityComparer _detailValueEqualityComparer = new _DetailValueEqualityComparer();
        private static readonly _ObjectEqualityComparer<IEncodingDefinition> _encodingDefinitionEqualityComparer = new _ObjectEqualityComparer<IEncodingDefinition>();

        public bool _equalsWith(IDetailValue a, IDetailValue b)
        {
            // The same reference, including two nulls, counts as equal, while a single null is
            // unequal. Otherwise the keys must match under the data-value comparer before the
            // definitions are compared with the object comparer.
            if (a == b)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (!_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(a._key(), b._key()))
            {
                return false;
            }

            return _DetailValueEqualityComparer._encodingDefinitionEqualityComparer._equalsWith(a._definition(), b._definition());
        }
    }
}
