/*
 * Describes one parallel value dimension made from an ordered list of data fields. The builder
 * below creates it only when at least two fields resolve. Its identifier and label are derived
 * from the fields on first request and then cached. Equality requires the base comparison to pass
 * and the field lists to match element by element in the same order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines an encoding of a value dimension.
    /// This is immutable.
    /// </summary>
    public class _ParallelValueEncodingDefinition : _ValueEncodingDefinition, IParallelValueEncodingDefinition
    {
        /// <summary>
        /// Keeps the order of the fields as given; identifier, label and equality all depend on it.
        /// </summary>
        private readonly IDataFieldDefinition[] _fieldDefinitions;

        /// <summary>
        /// Holds the raw label text passed by the builder, or null; when null it is filled on first
        /// use by _getLabel.
        /// </summary>
        private string _label;

        /// <inheritdoc />
        public _ParallelValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            List<IDataFieldDefinition> fieldDefinitions,
            bool excludeNulls,
            string label) : base(plotDefinition, excludeNulls, null)
        {
            _label = label;
            _fieldDefinitions = fieldDefinitions.toArray();
        }

        /// <inheritdoc />
        public IDataFieldDefinition[] _getFieldDefinitions()
        {
            return _fieldDefinitions;
        }

        /// <summary>
        /// Lazily built cache; stays null until _getIdentifier first runs.
        /// </summary>
        private string _identifier;

        /// <inheritdoc />
        public override string _getIdentifier()
        {
            if (_identifier == null)
            {
                // For data fields named "sales" and "profit" the identifier is "sales-profit".
                var names = _fieldDefinitions.map(f => f._dataField._name);
                _identifier = names.join("-");
            }

            return _identifier;
        }

        /// <inheritdoc />
        public override string _getLabel()
        {
            // A label given at construction is returned as is and is never rebuilt from the field
            // labels.
            if (_label == null)
            {

                // Field labels can be null when fewer labels than fields were supplied, so the
                // joined text may contain empty parts.
                var labels = _fieldDefinitions.map(f => f._label);
                _label = labels.join("-");
            }

            return _label;
        }

        /// <inheritdoc />
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }

            // The base check runs first, so the field lists are compared only when the shared
            // value-encoding settings already agree.
            var rtn = base.equalsWith(definition);
            if (rtn == false)
            {
                return false;
            }

            if (!(definition is IParallelValueEncodingDefinition))
            {
                return false;
            }

            var defObj = definition as IParallelValueEncodingDefinition;
            if (defObj == null)
            {
                return false;
            }

            // The same array instance, or both arrays being null, counts as equal without
            // comparing elements.
            if (_getFieldDefinitions() == defObj._getFieldDefinitions())
            {
                return true;
            }

            if (_getFieldDefinitions() == null)
            {
                return false;
            }
            if (defObj._getFieldDefinitions() == null)
            {
                return false;
            }


            if (_getFieldDefinitions().Length !=
                defObj._getFieldDefinitions().Length)
            {
                return false;
            }

            // The comparison is positional: fields [a, b] and [b, a] are not equal, even though
            // they hold the same fields.
            for (var i = 0; i < _getFieldDefinitions().Length; i++)
            {
                if (_getFieldDefinitions()[i].equalsWith(defObj._getFieldDefinitions()[i]) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
