/*
 * Turns a list of detail encoding options into detail encoding definitions by asking a fixed,
 * ordered list of builders for each option. For every option the builders are tried in list order
 * and the first non-null definition wins, and options that no builder accepts are dropped. A flag
 * set at construction can limit the work to the first option only.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DetailEncodingDefinitionListBuilder : IDetailEncodingDefinitionListBuilder
    {
        private readonly List<IDetailEncodingDefinitionBuilder> _detailEncodingDefinitionBuilders;

        /// <summary>
        /// When true, only the first option is considered and the rest are ignored.
        /// </summary>
        private readonly bool _onlyChooseFirstDefinition;

        public _DetailEncodingDefinitionListBuilder(List<IDetailEncodingDefinitionBuilder> detailEncodingDefinitionBuilders, bool onlyChooseFirstDefinition = false) { var fn = this;
            _detailEncodingDefinitionBuilders = detailEncodingDefinitionBuilders;
            _onlyChooseFirstDefinition = onlyChooseFirstDefinition;
        }

        /// <summary>
        /// Returns null when the builder list is empty or every builder returns null for this
        /// option.
        /// </summary>
        protected IDetailEncodingDefinition _buildDetailEncodingDefinition(IPlotDefinition plotDefinition, IDetailEncodingOption option) { var fn = this;
            IDetailEncodingDefinition detailEncodingDefinition = default;

            foreach (var detailEncodingDefinitionBuilder in fn._detailEncodingDefinitionBuilders)
            {
                detailEncodingDefinition = detailEncodingDefinitionBuilder._buildDetailEncodingDefinition(plotDefinition, option);

                if (detailEncodingDefinition != null)
                {
                    return detailEncodingDefinition;
                }
            }

            return null;
        }

        public virtual List<IDetailEncodingDefinition> _buildDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions) { var fn = this;
            var detailEncodingDefinitions = new List<IDetailEncodingDefinition>();

            if (fn._onlyChooseFirstDefinition)
            {
                // An empty option list yields an empty result rather than an out-of-range read.
                if (encodingOptions.Count > 0)
                {
                    IDetailEncodingDefinition detailEncodingDefinition = _buildDetailEncodingDefinition(plotDefinition, encodingOptions.get(0));

                    if (detailEncodingDefinition != null)
                    {
                        detailEncodingDefinitions.push(detailEncodingDefinition);
                    }
                }

                return detailEncodingDefinitions;
            }

            // Output order follows option order but can be shorter: with three options where no
            // builder accepts the second, two definitions come back.
            foreach (var encodingOption in encodingOptions)
            {
                IDetailEncodingDefinition detailEncodingDefinition = _buildDetailEncodingDefinition(plotDefinition, encodingOption);

                if (detailEncodingDefinition != null)
                {
                    detailEncodingDefinitions.push(detailEncodingDefinition);
                }
            }

            return detailEncodingDefinitions;
        }
    }
}
