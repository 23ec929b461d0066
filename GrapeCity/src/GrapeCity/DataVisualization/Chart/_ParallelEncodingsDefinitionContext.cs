/*
 * Mutable holder that the parallel encodings builder fills step by step and then reads to create
 * the final definition. It adds the detail list, the value list and the parallel category to the
 * shared context fields.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

    public class _ParallelEncodingsDefinitionContext : _EncodingsDefinitionContext, IParallelEncodingsDefinitionContext
    {
        /// <summary>
        /// Both lists start empty rather than null, so a context read before the build step still
        /// yields empty lists.
        /// </summary>
        public _ParallelEncodingsDefinitionContext()
        {
            _detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            _valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }

        private List<IDetailEncodingDefinition> detailEncodingDefinitions;
        private List<IValueEncodingDefinition> valueEncodingDefinitions;
        private IParallelCategoryEncodingDefinition categoryEncodingDefinition;


        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get
            {
                return detailEncodingDefinitions;
            }

            set
            {
                detailEncodingDefinitions = value;
            }
        }

        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get
            {
                return valueEncodingDefinitions;
            }

            set
            {
                valueEncodingDefinitions = value;
            }
        }

        /// <summary>
        /// Stays null until the builder assigns it, because the constructor leaves it unset.
        /// </summary>
        public IParallelCategoryEncodingDefinition _categoryEncodingDefinition
        {
            get
            {
                return categoryEncodingDefinition;
            }

            set
            {
                categoryEncodingDefinition = value;
            }
        }
    }
}
