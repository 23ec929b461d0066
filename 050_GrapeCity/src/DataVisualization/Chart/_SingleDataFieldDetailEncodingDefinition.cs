/*
 * Adds a single data field and a null-exclusion flag to a detail encoding, and serves as the base
 * class for the cluster, stack and mirror group variants. Both values are set once in the
 * constructor through private setters. equalsWith chains its checks in order: base detail equality
 * (including group and sort), then the other definition's type, then the exclusion flag, and last
 * the data field's own equalsWith.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Single data field detail encoding definition.
    /// </summary>
    public class _SingleDataFieldDetailEncodingDefinition : _DetailEncodingDefinition, ISingleDataFieldDetailEncodingDefinition
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public _SingleDataFieldDetailEncodingDefinition(
            IPlotDefinition plotDefinition, 
            IDataFieldDefinition dataFieldDefinition,
            Group group,
            bool excludeNulls, 
            ISortDefinition sortDefinition) : base(plotDefinition, group, sortDefinition)
        {
            this._excludeNulls = excludeNulls;
            this._dataFieldDefinition = dataFieldDefinition;
        }

        IDataFieldDefinition dataFieldDefinitionValue;

        /// implement "ISingleDataFieldDetailEncodingDefinition._dataFieldDefinition".
        public IDataFieldDefinition _dataFieldDefinition
        {
            get
            {
                return this.dataFieldDefinitionValue;
            }
            private set
            {
                this.dataFieldDefinitionValue = value;
            }
        }

        bool excludeNullsValue;

        /// implement "ISingleDataFieldDetailEncodingDefinition._excludeNulls".
        public bool _excludeNulls
        {
            get
            {
                return this.excludeNullsValue;
            }
            private set
            {
                this.excludeNullsValue = value;
            }
        }

        /// implement "IEncodingDefinition.equalsWith".
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }

            var x = this;
            // Any detail definition that does not implement the single-field interface compares
            // unequal here.
            var y = definition as ISingleDataFieldDetailEncodingDefinition;

            if (y == null)
            {
                return false;
            }

            // Two definitions that differ only in whether nulls are excluded are treated as
            // different encodings.
            if (x._excludeNulls != y._excludeNulls)
            {
                return false;
            }

            // The field comparison runs last and is called on this instance's field, so that field
            // must be non-null whenever equality is checked.
            return x._dataFieldDefinition.equalsWith(y._dataFieldDefinition);
        }
    }
}
