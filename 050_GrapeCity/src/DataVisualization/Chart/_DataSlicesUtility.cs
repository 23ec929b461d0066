/*
 * Set operations on data slices, which are lists of indexes into a data source. Intersection and
 * merge only combine slices whose sources compare equal through equalsWith. The inclusion test
 * compares indexes alone.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlicesUtility
    {
        /// <summary>
        /// Keeps A's order. For example, A 1, 3, 5 and B 3, 5, 7 give 3, 5. Returns null when the
        /// sources differ.
        /// </summary>
        public static IDataSlices _intersection(IDataSlices dataSlicesA, IDataSlices dataSlicesB)
        {
            if (dataSlicesA._dataSource.equalsWith(dataSlicesB._dataSource))
            {
                // Each index of A is looked up linearly in B, so the cost grows with the product
                // of the two lengths.
                var intersetctionIndexes = dataSlicesA._indexes.filter(a => !(dataSlicesB._indexes.indexOf(a) == -1));

                return new _DataSlices(dataSlicesA._dataSource, intersetctionIndexes);
            }

            return null;
        }

        /// <summary>
        /// The first slice fixes the data source. Later slices on other sources are skipped, and no
        /// deduplication is done here.
        /// </summary>
        public static IDataSlices _merge(List<IDataSlices> dataSlices)
        {
            List<int> indexes = new List<int>();

            IDataSource dataSource = null;

            foreach (var ds in dataSlices)
            {
                if (dataSource == null)
                {
                    dataSource = ds._dataSource;
                }
                else
                {
                    if (!ds._dataSource.equalsWith(dataSource))
                    {
                        continue;
                    }
                }

                indexes.push(ds._indexes.toArray());
            }

            // Null for an empty list.
            if (dataSource != null)
            {
                return new _DataSlices(dataSource, indexes);
            }

            return null;
        }

        /// <summary>
        /// True when every target index also appears in the source. An empty target gives true. The
        /// data sources are not compared.
        /// </summary>
        public static bool _includes(IDataSlices dataSlicesSource, IDataSlices dataSlicesTarget)
        {
            var result = dataSlicesTarget._indexes.filter(a => dataSlicesSource._indexes.indexOf(a) == -1);

            return result.Count == 0;
        }
    }
}
