/*
 * Describes the text-categories coordinate system with the type key "TextCategories" and optional
 * alignments, and ties it to the shared text-categories view builder.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _TextCategoriesCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public const string _type = "TextCategories";
        /// <summary>
        /// This literal has to match _type exactly, since the plugin builds this definition only
        /// when the requested type equals _type.
        /// </summary>
        public _TextCategoriesCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign) : base(layoutDefinition, "TextCategories", hAlign, vAlign, _TextCategoriesCoordinateSystemViewBuilder._viewBuilder)
        {
        }
    }
}
