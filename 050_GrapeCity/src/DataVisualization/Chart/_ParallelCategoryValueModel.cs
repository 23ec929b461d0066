/*
 * Holds one category of a parallel plot: its key value, display label, the value field definition,
 * the slices that fall in the category, and its position. Everything is fixed at construction
 * except the index, which _updateIndex can overwrite.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelCategoryValueModel : IParallelCategoryValueModel
    {
        private readonly DataValueType _value;
        private readonly string _label;
        /// <summary>
        /// The category plot model fills this with the value encoding's field, not the category
        /// field.
        /// </summary>
        private readonly IDataFieldDefinition _dataFieldDefintion;
        private readonly IDataSlices _dataSlices;
        private int _index;
        public _ParallelCategoryValueModel(DataValueType value, string label, IDataFieldDefinition dataFieldDefintion, IDataSlices dataSlices, int index)
        {
            this._value = value;
            this._label = label;
            this._dataFieldDefintion = dataFieldDefintion;
            this._dataSlices = dataSlices;
            this._index = index;
        }

        public DataValueType _getValue()
        {
            return this._value;
        }

        public string _getLabel()
        {
            return this._label;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return this._dataFieldDefintion;
        }

        public IDataSlices _getDataSlices()
        {
            return this._dataSlices;
        }

        public int _getIndex()
        {
            return this._index;
        }

        /// <summary>
        /// This is the only setter, so the position can change after construction while the
        /// category's value, label and slices stay the same.
        /// </summary>
        public void _updateIndex(int index)
        {
            this._index = index;
        }
    }
}
