/*
 * Holds a chart's encoding settings. A generic base keeps one category definition, five
 * legend-typed channels (color, shape, size, background color, lightness) and lists of text and
 * tooltip definitions. All are set once in the constructor and read back through getter methods
 * typed as interfaces. The Cartesian subclass fixes the category type to
 * ICartesianCategoryEncodingDefinition and every legend type to ILegendDefinition, and it adds
 * detail and value lists. A shared empty instance leaves the category and every channel null but
 * supplies empty lists, so callers can iterate its lists yet must handle null channels.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataVisualization.Chart
    {
        /// <summary>
        /// Closes the base's type parameters so the category is always Cartesian and every
        /// legend-backed channel is a plain ILegendDefinition.
        /// </summary>
        public class _CartesianEncodingsDefinition : _EncodingsDefinition<ICartesianCategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, ICartesianEncodingsDefinition
        {
            /// <summary>
            /// One instance is shared by all callers. Its four lists are ordinary mutable List
            /// objects, so anything added to them is seen wherever this instance is used.
            /// </summary>
            public static readonly _CartesianEncodingsDefinition _emptyEncodingsDefinition = new _CartesianEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());

            /// <summary>
            /// The detail and value lists sit between the category and color arguments here but are
            /// kept by this class. Every other argument is forwarded to the base in its own order.
            /// </summary>
            public _CartesianEncodingsDefinition(ICartesianCategoryEncodingDefinition categoryEncodingdefinition, List<IDetailEncodingDefinition> detailEncodingDefinitions, List<IValueEncodingDefinition> valueEncodingDefinitions, ILegendDefinition colorEncodingDefinition, ILegendDefinition shapeEncodingDefinition, ILegendDefinition sizeEncodingDefinition, ILegendDefinition backgroundColorEncodingDefinition, ILegendDefinition lightnessEncodingDefinition, List<IContentEncodingDefinition> textEncodingDefinitions, List<IContentEncodingDefinition> tooltipEncodingDefinitions) : base(categoryEncodingdefinition, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
            {
                _detailEncodingDefinitions = detailEncodingDefinitions;
                _valueEncodingDefinitions = valueEncodingDefinitions;
            }

            /// <summary>
            /// Returns the same field as _getCategoryEncodingDefinition, but typed as the Cartesian
            /// interface without a cast, because this class fixes the type parameter.
            /// </summary>
            public ICartesianCategoryEncodingDefinition _getCartesianCategoryEncodingDefinition()
            {
                return _categoryEncodingDefinition;
            }

            /// <summary>
            /// The list reference is stored as given, and only the constructor assigns it, so
            /// changes callers make to the list show through this property.
            /// </summary>
            public List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; private set; }

            public List<IValueEncodingDefinition> _valueEncodingDefinitions { get; private set; }
        }

        /// <summary>
        /// Each type parameter is constrained to a base interface, which lets the getters below
        /// return the fields as ICategoryEncodingDefinition or ILegendDefinition with no cast.
        /// </summary>
        public class _EncodingsDefinition<TCategoryEncodingDefinition, TColorEncodingDefinition, TShapeEncodingDefinition, TSizeEncodingDefinition, TBackgroundColorEncodingDefinition, TLightnessEncodingDefinition> : IEncodingsDefinition 
        where TCategoryEncodingDefinition : ICategoryEncodingDefinition 
        where TColorEncodingDefinition : ILegendDefinition
        where TShapeEncodingDefinition : ILegendDefinition
        where TSizeEncodingDefinition : ILegendDefinition
        where TBackgroundColorEncodingDefinition : ILegendDefinition
        where TLightnessEncodingDefinition : ILegendDefinition
        {

            /// <summary>
            /// The readonly fields are assigned only in the constructor, and subclasses may read
            /// them directly.
            /// </summary>
            protected readonly TCategoryEncodingDefinition _categoryEncodingDefinition;

            protected readonly TColorEncodingDefinition _colorEncodingDefinition;

            protected readonly TShapeEncodingDefinition _shapeEncodingDefinition;

            protected readonly TSizeEncodingDefinition _sizeEncodingDefinition;

            protected readonly TBackgroundColorEncodingDefinition _backgroundColorEncodingDefinition;

            protected readonly TLightnessEncodingDefinition _lightnessEncodingDefinition;

            /// <summary>
            /// Arguments are stored with no null checks, so any channel may be null, as the shared
            /// empty Cartesian instance shows.
            /// </summary>
            public _EncodingsDefinition(TCategoryEncodingDefinition categoryEncodingDefinition, TColorEncodingDefinition colorEncodingDefinition, TShapeEncodingDefinition shapeEncodingDefinition, TSizeEncodingDefinition sizeEncodingDefinition, TBackgroundColorEncodingDefinition backgroundColorEncodingDefinition, TLightnessEncodingDefinition lightnessEncodingDefinition, List<IContentEncodingDefinition> textEncodingDefinitions, List<IContentEncodingDefinition> tooltipEncodingDefinitions)
            {
                _categoryEncodingDefinition = categoryEncodingDefinition;
                _colorEncodingDefinition = colorEncodingDefinition;
                _shapeEncodingDefinition = shapeEncodingDefinition;
                _sizeEncodingDefinition = sizeEncodingDefinition;
                _backgroundColorEncodingDefinition = backgroundColorEncodingDefinition;
                _lightnessEncodingDefinition = lightnessEncodingDefinition;
                _textEncodingDefinitions = textEncodingDefinitions;
                _tooltipEncodingDefinitions = tooltipEncodingDefinitions;
            }

            public ICategoryEncodingDefinition _getCategoryEncodingDefinition()
            {
                return _categoryEncodingDefinition;
            }

            public ILegendDefinition _getColorEncodingDefinition()
            {
                return _colorEncodingDefinition;
            }

            public ILegendDefinition _getShapeEncodingDefinition()
            {
                return _shapeEncodingDefinition;
            }

            public ILegendDefinition _getSizeEncodingDefinition()
            {
                return _sizeEncodingDefinition;
            }

            public ILegendDefinition _getBackgroundColorEncodingDefinition()
            {
                return _backgroundColorEncodingDefinition;
            }

            public ILegendDefinition _getLightnessEncodingDefinition()
            {
                return _lightnessEncodingDefinition;
            }

            /// <summary>
            /// Like the channel fields, this list is set only by the constructor and kept by
            /// reference.
            /// </summary>
            public List<IContentEncodingDefinition> _textEncodingDefinitions { get; private set; }

            public List<IContentEncodingDefinition> _tooltipEncodingDefinitions { get; private set; }
        }
    }
