/*
 * Abstract legend data model that holds a list of itemized legend entries. The constructor creates
 * the list empty, and the __items property and the _items() method both return that same list.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendDataModel : _SingleLegendDataModel, IItemizedLegendDataModel
    {
        public List<_ItemizedLegendItemDataModel> __items
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }
        public _ItemizedLegendDataModel(ILegendDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, ILegendAdopter adopter = null)
            : base(encodingDefinition, legendOption, adopter)
        {
            // The list starts empty, so _items() is not null after construction. It only becomes
            // null if a caller later assigns null through the __items setter.
            __items = new List<_ItemizedLegendItemDataModel>();
        }

        private List<_ItemizedLegendItemDataModel> items;

        public List<_ItemizedLegendItemDataModel> _items()
        {
            return __items;
        }
    }
}
