/*
 * Describes the polygonal Cartesian coordinate system with the type key "CartesianPolygonal", plus
 * horizontal and vertical alignment, and links it to the shared polygonal view builder that later
 * makes its view.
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


    public class _PolygonalCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public const string _type = "CartesianPolygonal";
        /// <summary>
        /// The literal given to the base must stay equal to _type, because the plugin compares
        /// requested types against _type; alignments may be null and are passed on as given.
        /// </summary>
        public _PolygonalCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign) : base(layoutDefinition, "CartesianPolygonal", hAlign, vAlign, _PolygonalCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }
    }
}
