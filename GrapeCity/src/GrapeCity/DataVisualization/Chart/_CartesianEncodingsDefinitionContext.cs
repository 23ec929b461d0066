/*
 * Holds the encodings of a Cartesian plot while they are built: besides the legends and text and
 * tooltip contents kept by the base context, it carries one category encoding and lists of detail
 * and value encodings, which a builder fills before the final encodings definition is made from
 * it.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianEncodingsDefinitionContext :
        _EncodingsDefinitionContext, ICartesianEncodingsDefinitionContext
    {
        private ICartesianCategoryEncodingDefinition m__categoryEncodingDefinition;
        public ICartesianCategoryEncodingDefinition _categoryEncodingDefinition
        {
            get { return m__categoryEncodingDefinition; }
            set { m__categoryEncodingDefinition = value; }
        }
        private List<IDetailEncodingDefinition> m__detailEncodingDefinitions;
        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get { return m__detailEncodingDefinitions; }
            set { m__detailEncodingDefinitions = value; }
        }
        private List<IValueEncodingDefinition> m__valueEncodingDefinitions;
        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get { return m__valueEncodingDefinitions; }
            set { m__valueEncodingDefinitions = value; }
        }

        /// <summary>
        /// The base constructor runs first, so a new instance starts with four empty lists (text,
        /// tooltip, detail, value), while the category encoding stays null until assigned; each
        /// setter replaces a list as a whole and accepts null.
        /// </summary>
        public _CartesianEncodingsDefinitionContext()
        {
            _detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            _valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
    }
}
