/*
 * Defines the mirrored polygonal Cartesian coordinate system. It passes the layout, the optional
 * alignments, its type string and the shared mirror polygonal view builder to the base definition.
 */
using System;
using GcCore = GrapeCity.DataVisualization.Core;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MirrorPolygonalCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        /// <summary>
        /// Keep this equal to the literal passed to the base constructor below.
        /// </summary>
        public const string _type = "MirrorCartesianPolygonal";
        public _MirrorPolygonalCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition
           , System.Nullable<GrapeCity.DataVisualization.Options.HAlign> hAlign
           , System.Nullable<GrapeCity.DataVisualization.Options.VAlign> vAlign
           ) : base(layoutDefinition, "MirrorCartesianPolygonal"
                       , hAlign
                       , vAlign
                       , _MirrorPolygonalCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }
    }
}
