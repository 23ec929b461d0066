/*
 * Represents a detail encoding as a grouping mode and an optional sort definition, both fixed at
 * construction through private setters. Its equality check extends the base encoding comparison,
 * and subclasses chain onto it to compare their own fields.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DetailEncodingDefinition : _EncodingDefinition, IDetailEncodingDefinition
    {
        private Group groupValue;
        private ISortDefinition sortDefinitionValue;

        /// <summary>
        /// Initializes a new instance of the _DetailEncodingDefinition class.
        /// </summary>
        public _DetailEncodingDefinition(IPlotDefinition plotDefinition, Group group, ISortDefinition sortDefinition) : base(plotDefinition)
        {
            _group = group;
            _sortDefinition = sortDefinition;
        }

        public Group _group
        {
            get
            {
                return groupValue;
            }
            private set
            {
                groupValue = value;
            }
        }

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

        /// <summary>
        /// Equal only when the base comparison passes, the other definition is also a detail
        /// encoding, the group values match and the shared sort comparer treats the two sort
        /// definitions as equal. The checks run in that order and stop at the first failure.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            IDetailEncodingDefinition x;

            if (!base.equalsWith(definition))
                return false;

            if (!(definition is IDetailEncodingDefinition))
                return false;

            x = definition as IDetailEncodingDefinition;

            return _group == x._group
              && _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(_sortDefinition, x._sortDefinition);
        }
    }
}
