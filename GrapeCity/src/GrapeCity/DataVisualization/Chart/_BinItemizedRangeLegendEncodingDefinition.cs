/*
 * Defines a legend built from a bin field on a color or size encoding. The numeric field info
 * comes from the field behind the bins, not from the bins themselves. Equality checks the concrete
 * type first, then reference identity, and only then the shared base comparison.
 */
using GrapeCity.DataVisualization.Options;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// from sizeencoding or coloringencoding
    /// </summary>
    public class _BinItemizedRangeLegendEncodingDefinition : _NumbericBaseLegendEncodingDefinition
    {
        /// <summary>
        /// Passes "Default" as the legend visual type, so callers cannot choose another one for
        /// binned legends.
        /// </summary>
        public _BinItemizedRangeLegendEncodingDefinition(IPlotDefinition plotDefinition,
                                                        LegendType type,
                                                        IBinDataFieldDefinition fieldDefinition,
                                                        Aggregate aggregate,
                                                        ISortDefinition sortDefinition,
                                                        ILegendDataModelBuilder legendDataModelBuilder)
            : base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
        {
        }
        public override INumberDataField _numberFieldInfo()
        {
            // Steps from the bin definition to its bin data field and then to the original field.
            // The bins are derived values, so their number info lives on that source field.
            var field = _binFieldDefinition().binDataField().originalField();

            // Yields null whenever the source field is not a _NumberDataField, so callers must
            // handle a binned legend that has no number info.
            if (field is _NumberDataField)
            {
                return field as _NumberDataField;
            }

            return null;
        }

        /// <summary>
        /// The constructor accepts only an IBinDataFieldDefinition, which is what this cast expects
        /// the base to return.
        /// </summary>
        public IBinDataFieldDefinition _binFieldDefinition()
        {
            return this._fieldDefinition() as IBinDataFieldDefinition;
        }

        public override bool equalsWith(ILegendDefinition definition)
        {
            // Rejects definitions of any other type, including other legend types that share the
            // same base.
            if (!(definition is _BinItemizedRangeLegendEncodingDefinition))
            {
                return false;
            }

            if (this == definition)
            {
                return true;
            }

            return base.equalsWith(definition as _BinItemizedRangeLegendEncodingDefinition);
        }
    }
}
