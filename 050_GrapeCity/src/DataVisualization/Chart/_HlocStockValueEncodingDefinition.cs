using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A value encoding definition for which stock values come from high, low, open and close data fields.
    /// </summary>
    public class _HlocStockValueEncodingDefinition : _ValueEncodingDefinition, IHlocStockValueEncodingDefinition, IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        /// <summary>
        /// Cached on first call to _getIdentifier; null means not yet computed, so the field
        /// definitions must not change afterwards.
        /// </summary>
        private string _identifier;

        /// <summary>
        /// Gets the field definition for the "high" stock values.
        /// May be null when not given or missing due to error.
        /// </summary>
        public INumberDataFieldDefinition _highFieldDefinition { get; private set; }

        /// <summary>
        /// Gets the field definition for the "low" stock values.
        /// May be null when not given or missing due to error.
        /// </summary>
        public INumberDataFieldDefinition _lowFieldDefinition { get; private set; }

        /// <summary>
        /// Gets the field definition for the "open" stock values.
        /// May be null when not given or missing due to error.
        /// </summary>
        public INumberDataFieldDefinition _openFieldDefinition { get; private set; }

        /// <summary>
        /// Gets the field definition for the "close" stock values.
        /// May be null when not given or missing due to error.
        /// </summary>
        public INumberDataFieldDefinition _closeFieldDefinition { get; private set; }

        /// <summary>
        /// Cached on first call to _getLabel in the same way as the identifier.
        /// </summary>
        private string _label;

        /// <summary>
        /// Initializes a new instance of the <see cref="_HlocStockValueEncodingDefinition"/> class.
        /// </summary>
        /// <param name="plotDefinition">Plot definition.</param>
        /// <param name="highField">High field definition.</param>
        /// <param name="lowField">Low field definition.</param>
        /// <param name="openField">Open field definition.</param>
        /// <param name="closeField">Close field definition.</param>
        /// <param name="excludeNulls">Whether to exclude nulls from the target value set when producing encoded outputs.</param>
        public _HlocStockValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            INumberDataFieldDefinition highField,
            INumberDataFieldDefinition lowField,
            INumberDataFieldDefinition openField,
            INumberDataFieldDefinition closeField,
            bool excludeNulls)
            : base(plotDefinition, excludeNulls, null)
        {
            // Both caches start empty so that the identifier and label are built lazily from
            // whichever fields are present.
            _identifier = null;
            _label = null;

            _highFieldDefinition = highField;
            _lowFieldDefinition = lowField;
            _openFieldDefinition = openField;
            _closeFieldDefinition = closeField;
        }

        /// <summary>
        /// The four parameters are not read; the label comes from the instance fields, in high,
        /// low, open, close order. Missing fields are skipped, so high "H" and low "L" alone give
        /// "H-L".
        /// </summary>
        private string _labelOfFieldDefinitions(IDataFieldDefinition highDefinition, IDataFieldDefinition lowDefinition, IDataFieldDefinition openDefinition, IDataFieldDefinition closeDefinition)
        {
            var fields = new List<string>();

            if (_highFieldDefinition != null)
            {
                fields.push(_highFieldDefinition._label);
            }

            if (_lowFieldDefinition != null)
            {
                fields.push(_lowFieldDefinition._label);
            }

            if (_openFieldDefinition != null)
            {
                fields.push(_openFieldDefinition._label);
            }

            if (_closeFieldDefinition != null)
            {
                fields.push(_closeFieldDefinition._label);
            }

            return fields.join("-");
        }

        /// <summary>
        /// Two nulls count as equal because of the reference check; one null and one non-null are
        /// unequal.
        /// </summary>
        private bool _fieldDefinitionEquals(INumberDataFieldDefinition left, INumberDataFieldDefinition right)
        {
            if (left == right)
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            return left.equalsWith((IDataFieldDefinition)right);
        }

        /// <summary>
        /// Gets non-empty string uniquely identifying the definition.
        /// </summary>
        /// <returns>An identifier string uniquely identifying the definition.</returns>
        public override string _getIdentifier()
        {
            // Only the non-null fields take part, so a definition with high and low only and one
            // with all four give different identifiers, e.g. "h-l" versus "h-l-o-c".
            if (_identifier == null)
            {
                var components = new List<string>();

                if (_highFieldDefinition != null)
                {
                    // Built from data field names rather than labels, so it stays independent of
                    // how fields are shown to the user.
                    components.push(_highFieldDefinition._dataField._name);
                }

                if (_lowFieldDefinition != null)
                {
                    components.push(_lowFieldDefinition._dataField._name);
                }

                if (_openFieldDefinition != null)
                {
                    components.push(_openFieldDefinition._dataField._name);
                }

                if (_closeFieldDefinition != null)
                {
                    components.push(_closeFieldDefinition._dataField._name);
                }

                _identifier = components.join("-");
            }

            return _identifier;
        }

        /// <summary>
        /// Gets a string to label the definition to user.
        /// </summary>
        /// <returns>A string to label the definition to user.</returns>
        public override string _getLabel()
        {
            if (_label == null)
            {
                _label = _labelOfFieldDefinitions((IDataFieldDefinition)_highFieldDefinition, (IDataFieldDefinition)_lowFieldDefinition, (IDataFieldDefinition)_openFieldDefinition, (IDataFieldDefinition)_closeFieldDefinition);
            }

            return _label;
        }

        /// <summary>
        /// Gets an filter which can filter null values, or null if no filter is needed.
        /// </summary>
        /// <returns>An filter which can filter null values, or null if no filter is needed.</returns>
        public override IFilter _getExcludeNullsFilter()
        {
            if (_excludeNulls)
            {
                // The filter is built with a null argument and the plot's plugin collection; when
                // nulls are kept, no filter is returned at all.
                return _BuildInFieldFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _plotDefinition._pluginCollection);
            }
            return null;
        }

        /// <summary>
        /// Determines whether the encoding definition equals with another object.
        /// </summary>
        /// <param name="definition">The definition to compare with the current definition.</param>
        /// <returns>true if the specified definition is equal to the current definition; otherwise, false.</returns>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }

            // The base comparison runs before the type check, so base state must match before the
            // field definitions are compared.
            if (!base.equalsWith(definition))
            {
                return false;
            }

            var definition2 = definition as IHlocStockValueEncodingDefinition;

            if (definition2 == null)
            {
                return false;
            }

            // All four slots are compared in order, so the same fields given in a different role
            // order are not equal.
            return _fieldDefinitionEquals(_highFieldDefinition, definition2._highFieldDefinition)
                && _fieldDefinitionEquals(_lowFieldDefinition, definition2._lowFieldDefinition)
                && _fieldDefinitionEquals(_openFieldDefinition, definition2._openFieldDefinition)
                && _fieldDefinitionEquals(_closeFieldDefinition, definition2._closeFieldDefinition);
        }
    }
}
