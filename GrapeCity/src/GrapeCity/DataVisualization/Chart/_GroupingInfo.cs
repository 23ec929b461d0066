/*
 * Pairs a grouping key with the data slices collected for it, and accumulates further slices for
 * that key across repeated merge calls.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _GroupingInfo<TKey>
    {
        private IDataSlices _dataSlicesInternal;
        private TKey _keyInternal;

        public _GroupingInfo(TKey key)
        {
            this._key = key;
            this._dataSlicesInternal = null;
        }

        public TKey _key
        {
            get
            {
                return this._keyInternal;
            }
            private set
            {
                this._keyInternal = value;
            }
        }

        /// <summary>
        /// Returns null until the first call to _mergeDataSlices.
        /// </summary>
        public IDataSlices _dataSlices
        {
            get
            {
                return this._dataSlicesInternal;
            }
        }

        /// <summary>
        /// The first call stores the slices as they are. Each later call replaces the stored value
        /// with _DataSlicesUtility._merge of the existing slices followed by the new ones. For
        /// example, calls with A, B and C give merge(merge(A, B), C).
        /// </summary>
        public void _mergeDataSlices(IDataSlices dataSlices)
        {
            if (this._dataSlicesInternal == null)
            {
                this._dataSlicesInternal = dataSlices;
                return;
            }
            this._dataSlicesInternal = _DataSlicesUtility._merge(new List<IDataSlices>() { this._dataSlicesInternal, dataSlices });
        }
    }
}
