/*
 * Presents several legend data models as one combined legend. The constructor takes the adopter
 * and option from the first legend, ORs every legend's kind flags together and merges each
 * legend's label builder into one. The definition and visual type also come from the first legend.
 * Plot-view lookup collects plot definitions from single and merged legends and keeps only the
 * plot views whose definition matches, while refresh is passed on to every legend. The item list
 * starts empty and is returned as is.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CombinedLegendDataModel : ICombinedLegendDataModel, ILegendDataModel, IQueryInterface, IItemizedLegendDataModel
    {
        private int __kind;
        public List<ILegendDataModel> _legends { get; private set; }
        public ILegendAdopter _adopter { get; private set; }
        public ILegendOption _option { get; private set; }
        public _LegendLabelBuilder _labelBuilder { get; private set; }
        public List<_ItemizedLegendItemDataModel> __items { get; private set; }
        public _CombinedLegendDataModel(List<ILegendDataModel> legends)
        {
            this._legends = legends;
            // With an empty legend list, adopter and option stay null instead of failing.
            this._adopter = legends.Count > 0 ? legends.get(0)._adopter : null;
            this._option = legends.Count > 0 ? legends.get(0)._option : null;
            this.__items = new List<_ItemizedLegendItemDataModel>();

            this._labelBuilder = new _LegendLabelBuilder();

            // Kind starts at zero so that the combined value is exactly the union of the legends'
            // flags.
            this.__kind = 0;
            foreach (var l in legends)
            {
                // Kinds are OR-ed as bit flags, for example legends of kind 1 and kind 2 give a
                // combined kind of 3.
                this._applyKind(l._kind());
                this._labelBuilder._addLabelBuilder(l._labelBuilder);
            }

        }
        public string _visualType()
        {
            return this._getDefinition()._legendVisualType;
        }
        public void _applyKind(int kind)
        {
            // Only adds bits and never clears them, so calling it again with the same kind changes
            // nothing.
            this.__kind = this.__kind | kind;
        }
        public bool _getAvailable()
        {
            return true;
        }
        public int _kind()
        {
            return this.__kind;
        }
        /// <summary>
        /// Reads the first legend, so it relies on the list holding at least one legend, unlike the
        /// constructor.
        /// </summary>
        public ILegendDefinition _getDefinition()
        {
            return this._legends.get(0)._getDefinition();
        }
        public List<_ItemizedLegendItemDataModel> _items()
        {
            return this.__items;
        }
        /// <summary>
        /// Legends that are neither single nor merged add no definitions, so their plot views are
        /// not matched.
        /// </summary>
        public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView)
        {
            var plotDefinitions = new List<IPlotDefinition>();
            foreach (var legend in this._legends)
            {
                if (legend is ISingleLegendDataModel)
                {
                    var singleLeged = (ISingleLegendDataModel)legend;
                    plotDefinitions.push(singleLeged._definition._plotDefinition);
                }
                else if (legend is IMergedLegendDataModel)
                {
                    plotDefinitions.push(TypeScript.ArrayExtension.toArray( TypeScript.ArrayExtension.map(((IMergedLegendDataModel)legend)._definitions, (a) => a._plotDefinition)));
                }
            }
            // Matching compares the definition objects themselves through `indexOf`, keeping only
            // plot views whose definition was collected above.
            return TypeScript.ArrayExtension.filter(plotAreaView._getPlotViews(), (a) => plotDefinitions.indexOf(a._getDefinition()) >= 0);
        }
        public void _refresh(IPlotAreaView plotAreaView)
        {
            foreach (var l in this._legends)
            {
                l._refresh(plotAreaView);
            }
        }
        /// <summary>
        /// Only the "IColorLegend" interface name is answered, with this instance, and any other
        /// name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IColorLegend")
            {
                return this;
            }
            return null;
        }
    }
}
