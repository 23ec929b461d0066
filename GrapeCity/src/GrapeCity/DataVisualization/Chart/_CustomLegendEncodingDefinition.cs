/*
 * Holds a custom legend definition: a list of item options and an optional sort definition added
 * on top of the base legend encoding, which is built with the encoding name "Default" and a null
 * last argument. equalsWith extends the base comparison by also matching the sort definitions and
 * the items' titles and rule types, position by position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLegendEncodingDefinition : _LegendEncodingDefinition, ICustomLegendEncodingDefinition
    {
        private readonly List<ILegendItemEncodingOption> _legendItems;
        public _CustomLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            LegendType type,
            List<ILegendItemEncodingOption> legendItems,
            string label,
            ISortDefinition sortDefinition,
            ILegendDataModelBuilder legendDataModelBuilder
        ) : base(plotDefinition, type, "Default", label, legendDataModelBuilder, null) {
            this._legendItems = legendItems;
            this._sortDefinition = sortDefinition;
        }

        public ISortDefinition _sortDefinition { get; private set; }

        /// <summary>
        /// Returns the list object passed to the constructor, so changes made through it show up in
        /// this definition.
        /// </summary>
        public List<ILegendItemEncodingOption> _getCustomLegendItems()
        {
            return this._legendItems;
        }

        public override bool equalsWith(ILegendDefinition definition)
        {
            //base ILegendEncodingDefinition
            if (!base.equalsWith(definition)) {
                return false;
            }
            // Anything that is not a custom legend definition is unequal, which also lets the cast
            // below succeed.
            if (!(definition is ICustomLegendEncodingDefinition)) {
                return false;
            }
            var legendDefinition = (definition as ICustomLegendEncodingDefinition);

            //ICustomLegendEncodingDefinition

            if (!(this._sortDefinition == null && legendDefinition._sortDefinition == null || this._sortDefinition != null && legendDefinition._sortDefinition != null && this._sortDefinition.equalsWith(legendDefinition._sortDefinition))) {
                return false;
            }

            // Items are compared by index on title and ruleType only, so the same items in a
            // different order make the definitions unequal.
            if (this._getCustomLegendItems().Count != legendDefinition._getCustomLegendItems().Count)
                return false;
            var isEqual = false;
            for (var i = 0; i < this._getCustomLegendItems().Count; i++) {
                if (this._getCustomLegendItems()[i].title != legendDefinition._getCustomLegendItems()[i].title ||
                    this._getCustomLegendItems()[i].ruleType != legendDefinition._getCustomLegendItems()[i].ruleType
                ) {
                    isEqual = false;
                    break;
                }
                isEqual = true;
            }
            return isEqual;
        }
    }
}
