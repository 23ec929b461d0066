/*
 * Holds one category of a parallel plot: its raw value, its display label, a field definition, the
 * data slices that fall in it, and its position. Every field except the index is set once in the
 * constructor. The index can be changed later through _updateIndex.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelCategoryValueModel : IParallelCategoryValueModel
    {
        private readonly DataValueType _value;
        private readonly string _label;
        private readonly IDataFieldDefinition _dataFieldDefintion;
        private readonly IDataSlices _dataSlices;
        /// <summary>
        /// Not readonly, unlike the other fields, because _updateIndex can replace it after
        /// construction.
        /// </summary>
        private int _index;

        public _ParallelCategoryValueModel( DataValueType value, string label, IDataFieldDefinition dataFieldDefintion, IDataSlices dataSlices, int index)
        {
            _value = value;
            _label = label;
            _dataFieldDefintion = dataFieldDefintion;
            _dataSlices = dataSlices;
            _index = index;
        }

        public DataValueType _getValue()
        {
            return _value;
        }

        public string _getLabel()
        {
            return _label;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return _dataFieldDefintion;
        }

        public IDataSlices _getDataSlices()
        {
            return _dataSlices;
        }

        public int _getIndex()
        {
            return _index;
        }

        /// <summary>
        /// Overwrites the position as given, with no range check and no check against other
        /// category values holding the same index.
        /// </summary>
        public void _updateIndex(int index)
        {
            _index = index;
        }
    }
}
