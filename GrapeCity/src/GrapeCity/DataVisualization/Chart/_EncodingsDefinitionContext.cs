/*
 * Keeps the shared results of building encodings: one legend definition each for color, shape,
 * size, background color and lightness, plus lists of text and tooltip content definitions. A
 * builder writes these slots through plain get and set properties, and the filled context is then
 * used to make the final encodings definition. The class is abstract, and the Cartesian context
 * adds category, detail and value encodings on top.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _EncodingsDefinitionContext :
        IEncodingsDefinitionContext
    {
        /// <summary>
        /// Each legend slot is null until a builder assigns it, and it may still hold null
        /// afterwards if the legend builder returns null.
        /// </summary>
        private ILegendDefinition m__colorEncodingDefinition;
        public ILegendDefinition _colorEncodingDefinition
        {
            get { return m__colorEncodingDefinition; }
            set { m__colorEncodingDefinition = value; }
        }

        private ILegendDefinition m__shapeEncodingDefinition;
        public ILegendDefinition _shapeEncodingDefinition
        {
            get { return m__shapeEncodingDefinition; }
            set { m__shapeEncodingDefinition = value; }
        }

        private ILegendDefinition m__sizeEncodingDefinition;
        public ILegendDefinition _sizeEncodingDefinition
        {
            get { return m__sizeEncodingDefinition; }
            set { m__sizeEncodingDefinition = value; }
        }

        private ILegendDefinition m__backgroundColorEncodingDefinition;
        public ILegendDefinition _backgroundColorEncodingDefinition
        {
            get { return m__backgroundColorEncodingDefinition; }
            set { m__backgroundColorEncodingDefinition = value; }
        }

        private ILegendDefinition m__lightnessEncodingDefinition;
        public ILegendDefinition _lightnessEncodingDefinition
        {
            get { return m__lightnessEncodingDefinition; }
            set { m__lightnessEncodingDefinition = value; }
        }

        private List<IContentEncodingDefinition> m__textEncodingDefinitions;
        public List<IContentEncodingDefinition> _textEncodingDefinitions
        {
            get { return m__textEncodingDefinitions; }
            set { m__textEncodingDefinitions = value; }
        }

        private List<IContentEncodingDefinition> m__tooltipEncodingDefinitions;
        public List<IContentEncodingDefinition> _tooltipEncodingDefinitions
        {
            get { return m__tooltipEncodingDefinitions; }
            set { m__tooltipEncodingDefinitions = value; }
        }

        /// <summary>
        /// Only the two lists are made here, so a new context offers empty text and tooltip lists,
        /// which a builder may later replace with null when the options have no such list.
        /// </summary>
        public _EncodingsDefinitionContext()
        {
            _textEncodingDefinitions = new List<IContentEncodingDefinition>();
            _tooltipEncodingDefinitions = new List<IContentEncodingDefinition>();
        }
    }
}
