/*
 * Builds the list of detail encodings for a cartesian plot. Each option is turned into a
 * definition by the inherited single-builder logic, and only single-data-field results are kept.
 * Cluster and stack groups are limited to one between them, a mirror group is limited to one and
 * placed first, and every other kept definition is appended in option order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianDetailEncodingDefinitionListBuilder : _DetailEncodingDefinitionListBuilder
    {
        /// <summary>
        /// A shared instance created by the static constructor, so callers can use it without
        /// constructing their own.
        /// </summary>
        public static readonly _CartesianDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder;

        static _CartesianDetailEncodingDefinitionListBuilder()
        {
            _detailEncodingDefinitionListBuilder = new _CartesianDetailEncodingDefinitionListBuilder();
        }

        /// <summary>
        /// The base class receives exactly one builder, the single-data-field one, together with a
        /// flag whose effect lives in the base.
        /// </summary>
        public _CartesianDetailEncodingDefinitionListBuilder()
            : base(new List<IDetailEncodingDefinitionBuilder>(){ _SingleDataFieldDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder }, true)
        {

        }

        public override List<IDetailEncodingDefinition> _buildDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions)
        {
            var detailEncodingDefinitions = new List<IDetailEncodingDefinition>();

            // A null or empty option list gives an empty result rather than null.
            if (encodingOptions != null && encodingOptions.Count > 0)
            {
                foreach (var encodingOption in encodingOptions)
                {
                    var test = _buildDetailEncodingDefinition(plotDefinition, encodingOption);

                    // Results that are not single-data-field definitions, including a null result,
                    // are dropped without notice.
                    if (test is ISingleDataFieldDetailEncodingDefinition)
                    {
                        var arg = (ISingleDataFieldDetailEncodingDefinition)test;
                        // Cluster and stack groups exclude each other, and only the first such
                        // group survives. For options [stack, cluster, color], the result is
                        // [stack, color].
                        if (arg is IClusterGroupDetailEncodingDefintion || arg is IStackGroupDetailEncodingDefintion)
                        {
                            if (!detailEncodingDefinitions.some(a => a is IClusterGroupDetailEncodingDefintion || a is IStackGroupDetailEncodingDefintion))
                            {
                                detailEncodingDefinitions.push(arg);
                            }
                        }
                        else if (arg is IMirrorGroupDetailEncodingDefinition)
                        {
                            // Only the first mirror group is kept, and it goes to the front. For
                            // options [color, mirror], the result is [mirror, color].
                            if (!detailEncodingDefinitions.some(a => a is IMirrorGroupDetailEncodingDefinition))
                            {
                                detailEncodingDefinitions.unshift(arg);
                            }
                        }
                        else
                        {
                            // Other definitions are appended in option order, and duplicates are
                            // allowed.
                            detailEncodingDefinitions.push(arg);
                        }
                    }


                }
            }
            return detailEncodingDefinitions;
        }
    }
}
