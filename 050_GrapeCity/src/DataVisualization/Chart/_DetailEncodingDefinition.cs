/*
 * Holds the grouping mode and sort definition shared by detail encodings, and extends the base
 * encoding equality check with them. The constructor hands the plot definition to the base, then
 * stores the group and sort through private setters, so both are fixed once built. equalsWith
 * defers to the base comparison first, then requires a detail encoding with the same group, and
 * finally delegates the sort comparison to the shared sort equality comparer.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Detail encoding definition.
    /// </summary>
    public class _DetailEncodingDefinition : _EncodingDefinition, IDetailEncodingDefinition
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public _DetailEncodingDefinition(IPlotDefinition plotDefinition, Group group, ISortDefinition sortDefinition) : base(plotDefinition)
        {
            this._group = group;
            this._sortDefinition = sortDefinition;
        }

        Group groupValue;

        /// implement "IDetailEncodingDefinition._group".
        public Group _group
        {
            get
            {
                return this.groupValue;
            }
            private set
            {
                this.groupValue = value;
            }
        }

        ISortDefinition sortDefinitionValue;

        /// implement "IDetailEncodingDefinition._sortDefinition".
        public ISortDefinition _sortDefinition
        {
            get
            {
                return this.sortDefinitionValue;
            }
            private set
            {
                this.sortDefinitionValue = value;
            }
        }

        /// implement "IEncodingDefinition.equalsWith".
        public override bool equalsWith(IEncodingDefinition definition)
        {
            // A mismatch in the base fields returns false before any detail-specific check runs.
            if (!base.equalsWith(definition))
            {
                return false;
            }

            var x = this;
            // The as-cast yields null for a definition that is not a detail encoding, and that
            // null is rejected below.
            var y = definition as IDetailEncodingDefinition;

            if (y == null)
            {
                return false;
            }

            // A group mismatch ends the check before the sort comparer is reached.
            if (x._group != y._group)
            {
                return false;
            }

            return _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(x._sortDefinition, y._sortDefinition);
        }
    }
}
