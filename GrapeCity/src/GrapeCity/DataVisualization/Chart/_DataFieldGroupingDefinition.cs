/*
 * Pairs a data field definition with an optional sorter and filter to describe a grouping. Its
 * label is the field's label. Two groupings count as equal when their field definitions match;
 * sorter and filter are not compared. The generic parameters only type the sorter argument, which
 * is then stored as a plain ISorter.
 */
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldGroupingDefinition<TKey, TGrouping> : IDataFieldGroupingDefinition
        where TGrouping : IGrouping<TKey>
    {
        /// <summary>
        /// Sorter and filter default to null, so a grouping can be made from the field alone.
        /// </summary>
        public _DataFieldGroupingDefinition(IDataFieldDefinition fieldDefinition, _GroupingsSorter<TKey, TGrouping> sorter = null, IFilter filter = null)
        {
            _dataFieldDefinition = fieldDefinition;
            _sorter = sorter;
            _filter = filter;
        }
        public ISorter _sorter { get; private set; }
        public IFilter _filter { get; private set; }
        public IDataFieldDefinition _dataFieldDefinition { get; private set; }

        public string _getLabel()
        {
            return _dataFieldDefinition._label;
        }
        /// <summary>
        /// Equality rests only on the field definition, so two groupings with different sorters or
        /// filters still compare equal.
        /// </summary>
        public bool equalsWith(IGroupingDefinition definition)
        {
            if (!(definition is IDataFieldGroupingDefinition))
            {
                return false;
            }

            if (this == definition)
            {
                return true;
            }

            var Xdefinition = definition as IDataFieldGroupingDefinition;
            // Defers to the field definition's own equalsWith for the actual comparison.
            return this._dataFieldDefinition.equalsWith(Xdefinition._dataFieldDefinition);
        }

        public IQueryInterface queryInterface(string name)
        {
            // Exposes no extra interfaces; every name yields null.
            return null;
        }
    }
}
