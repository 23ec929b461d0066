/*
 * Stores one category encoding, five legend-style encodings, and text and tooltip content lists
 * for a chart. Each slot is set once in the constructor. The type parameters let a subclass keep
 * stronger slot types for its own use, while the public getters return the slots as
 * `ICategoryEncodingDefinition` or `ILegendDefinition` for `IEncodingsDefinition` users. No
 * argument is validated, so any slot may hold null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;

    /// <summary>
    /// The constraints ensure every slot can be returned through the interface-typed getters below
    /// without a cast. A subclass picks narrower types, as the Cartesian definition does for its
    /// category.
    /// </summary>
    public class _EncodingsDefinition<TCategoryEncodingDefinition, TColorEncodingDefinition, TShapeEncodingDefinition, TSizeEncodingDefinition, TBackgroundColorEncodingDefinition, TLightnessEncodingDefinition> :
        IEncodingsDefinition
        where TCategoryEncodingDefinition : ICategoryEncodingDefinition
        where TColorEncodingDefinition : ILegendDefinition
        where TShapeEncodingDefinition : ILegendDefinition
        where TSizeEncodingDefinition : ILegendDefinition
        where TBackgroundColorEncodingDefinition : ILegendDefinition
        where TLightnessEncodingDefinition : ILegendDefinition
    {
        /// <summary>
        /// These fields are readonly and protected, so subclasses can read them with their specific
        /// types, but only this constructor can assign them.
        /// </summary>
        protected readonly TCategoryEncodingDefinition _categoryEncodingDefinition;
        protected readonly TColorEncodingDefinition _colorEncodingDefinition;
        protected readonly TShapeEncodingDefinition _shapeEncodingDefinition;
        protected readonly TSizeEncodingDefinition _sizeEncodingDefinition;
        protected readonly TBackgroundColorEncodingDefinition _backgroundColorEncodingDefinition;
        protected readonly TLightnessEncodingDefinition _lightnessEncodingDefinition;

        /// <summary>
        /// Arguments are stored exactly as passed: nulls stay null and lists are kept by reference.
        /// Changes a caller makes to a list afterward show up here.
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

        /// <summary>
        /// Each getter only upcasts its stored slot to the interface type. A null slot is returned
        /// as null.
        /// </summary>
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
        /// Text and tooltip lists can only be replaced inside this class. In the shown code that
        /// happens only in the constructor.
        /// </summary>
        public List<IContentEncodingDefinition> _textEncodingDefinitions { get; private set; }

        public List<IContentEncodingDefinition> _tooltipEncodingDefinitions { get; private set; }

    }
}
