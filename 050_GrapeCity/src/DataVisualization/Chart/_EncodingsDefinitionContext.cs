/*
 * Holds the intermediate state that an encodings builder fills while it runs. This is one legend
 * definition each for color, shape, size, background color and lightness, plus lists of text and
 * tooltip content definitions. The legend slots start null and are set only when assigned, while
 * both content lists start empty. Subclasses such as the Cartesian context add their own slots on
 * top of these.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _EncodingsDefinitionContext : IEncodingsDefinitionContext
    {
        /// <summary>
        /// This slot stays null unless a builder assigns it. The same holds for the other four
        /// legend slots, so any code reading them has to allow for null.
        /// </summary>
        private ILegendDefinition colorEncodingDefinition;

        public ILegendDefinition _colorEncodingDefinition
        {
            get { return this.colorEncodingDefinition; }
            set { this.colorEncodingDefinition = value; }
        }

        private ILegendDefinition shapeEncodingDefinition;

        public ILegendDefinition _shapeEncodingDefinition
        {
            get { return this.shapeEncodingDefinition; }
            set { this.shapeEncodingDefinition = value; }
        }

        private ILegendDefinition sizeEncodingDefinition;

        public ILegendDefinition _sizeEncodingDefinition
        {
            get { return this.sizeEncodingDefinition; }
            set { this.sizeEncodingDefinition = value; }
        }

        private ILegendDefinition backgroundColorEncodingDefinition;

        public ILegendDefinition _backgroundColorEncodingDefinition
        {
            get { return this.backgroundColorEncodingDefinition; }
            set { this.backgroundColorEncodingDefinition = value; }
        }

        private ILegendDefinition lightnessEncodingDefinition;

        public ILegendDefinition _lightnessEncodingDefinition
        {
            get { return this.lightnessEncodingDefinition; }
            set { this.lightnessEncodingDefinition = value; }
        }

        private List<IContentEncodingDefinition> textEncodingDefinitions;

        public List<IContentEncodingDefinition> _textEncodingDefinitions
        {
            get { return this.textEncodingDefinitions; }
            set { this.textEncodingDefinitions = value; }
        }

        private List<IContentEncodingDefinition> tooltipEncodingDefinitions;

        public List<IContentEncodingDefinition> _tooltipEncodingDefinitions
        {
            get { return this.tooltipEncodingDefinitions; }
            set { this.tooltipEncodingDefinitions = value; }
        }

        /// <summary>
        /// The content lists are created here so that a freshly created context never exposes null
        /// lists. The public setters can still replace them later, including with null.
        /// </summary>
        public _EncodingsDefinitionContext()
        {
            this._textEncodingDefinitions = new List<IContentEncodingDefinition>();
            this._tooltipEncodingDefinitions = new List<IContentEncodingDefinition>();
        }
    }
}
