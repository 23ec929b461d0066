/*
 * Merges two legend data models into one that also keeps a typed list of itemized legend items and
 * a map from data values to point views. The concrete subclass fixes the item type to value-name
 * items.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedValuesNameLegendDataModel: _MergedItemizedLegendDataModel<_ItemizedValuesNameLegendItem>
    {
        public _MergedValuesNameLegendDataModel(ILegendDataModel first, ILegendDataModel second) :
            base(first, second)
        {

        }
    }

    public abstract class _MergedItemizedLegendDataModel<T> : _MergedLegendDataModel, IDataPointItemizedLegendDataModel where T : _ItemizedLegendItemDataModel
    {
        public List<T> __items { get; set; }
        /// <summary>
        /// Keyed by data value; starts empty and can be reassigned only inside this class.
        /// </summary>
        public _Map<DataValueType, List<IPointView>> _dataPointKeysMap { get; private set; }

        public _MergedItemizedLegendDataModel(ILegendDataModel first, ILegendDataModel second) :
            base(first, second)
        {
            __items = new List<T>();
            _dataPointKeysMap = new _Map<DataValueType, List<IPointView>>();
        }

        /// <summary>
        /// Exposes the typed items as the base item type through asArray.
        /// </summary>
        public List<_ItemizedLegendItemDataModel> _items()
        {
            return __items.asArray<_ItemizedLegendItemDataModel>();
        }
    }
}
