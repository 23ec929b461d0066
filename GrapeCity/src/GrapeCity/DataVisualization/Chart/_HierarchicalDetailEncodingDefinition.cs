/*
 * A detail encoding that also carries an ordered list of hierarchy field definitions and a
 * separate sort for data slices. Both are set only in the constructor, because the setters are
 * private. equalsWith adds them to the base comparison, so two definitions match only when the
 * base parts, the field lists and the slice sorts all agree.
 */
using GrapeCity.DataVisualization;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDetailEncodingDefinition : _DetailEncodingDefinition, IHierarchicalDetailEncodingDefinition, IDetailEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        /// <summary>
        /// The list is stored by reference, so later changes made through the caller's list show up
        /// here.
        /// </summary>
        public _HierarchicalDetailEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, GrapeCity.DataVisualization.Options.Group group, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition) : base(plotDefinition, group, sortDefinition) {
            _dataFieldDefinitions = dataFieldDefinitions;
            _dataSliceSortDefinition = dataSliceSortDefinition;
        }

        private List<IDataFieldDefinition> dataFieldDefinitions;
        public List<IDataFieldDefinition> _dataFieldDefinitions {
            get {
                return dataFieldDefinitions;
            }
            private set {
                dataFieldDefinitions = value;
            }
        }

        private ISortDefinition dataSliceSortDefinition;
        public ISortDefinition _dataSliceSortDefinition {
            get {
                return this.dataSliceSortDefinition;
            }
            private set {
                this.dataSliceSortDefinition = value;
            }
        }

        /// <summary>
        /// Checks run from cheapest to costliest, and the first mismatch returns false.
        /// </summary>
        public override Boolean equalsWith(IEncodingDefinition definition)
        {
            IHierarchicalDetailEncodingDefinition otherDefinition;
            if (base.equalsWith(definition) == false) return false;
            // The base check can pass for a plain detail encoding, so this test keeps the cast
            // below from yielding null.
            if (definition is IHierarchicalDetailEncodingDefinition == false) return false;
            otherDefinition = definition as IHierarchicalDetailEncodingDefinition;
            // The field lists are compared through the shared array comparer, so the order of
            // levels matters.
            if (_DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(_dataFieldDefinitions, otherDefinition._dataFieldDefinitions) == false) return false;
            if (_SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(_dataSliceSortDefinition, otherDefinition._dataSliceSortDefinition) == false) return false;
            return true;
        }
    }
}
