/*
 * Pairs a grouping key with the data slices gathered for it, folding each new batch of slices into
 * what was already collected.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GroupingInfo<TKey>
    {
        private IDataSlices? dataSlices;
        private TKey key;

        public _GroupingInfo(TKey key)
        {
            _key = key;
            dataSlices = null;
        }

        public TKey _key
        {
            get => key;
            private set => key = value;
        }

        public IDataSlices? _dataSlices => dataSlices;

        /// <summary>
        /// The first call stores the given slices as they are. Later calls replace them with the
        /// merge of the current and new slices, in that order.
        /// </summary>
        public void _mergeDataSlices(IDataSlices dataSlices)
        {
            if (this.dataSlices == null)
            {
                this.dataSlices = dataSlices;
                return;
            }

            this.dataSlices = _DataSlicesUtility._merge(new List<IDataSlices>() { this.dataSlices, dataSlices });
        }
    }
}
