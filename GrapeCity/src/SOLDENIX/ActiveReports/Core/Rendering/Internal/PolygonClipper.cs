/*
 * Clips one polygon by another and returns either their intersection or the part of the subject
 * outside the clipper, as point arrays. Each input is wrapped as a one-contour polygon set with
 * its holes computed, then passed to the path clipper. Each resulting path is converted back to
 * PointF values. Results are yielded lazily, so no clipping runs until the sequence is enumerated.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using TelveVan.Geometry;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class PolygonClipper
	{
		public enum Operation
		{
		    Intersect,
		    Exclude,
		}

		public static IEnumerable<PointF[]> Process(PointF[] subject, PointF[] clipper, Operation operation)
		{
		    var s = new PathClipper();
		    var pathS = new PolygonSet();
		    var pathC = new PolygonSet();
		    var vertsS = new Polygon2(pathS);
		    var vertsC = new Polygon2(pathC);
		    foreach (var p in subject)
		    {
		        vertsS.Add(new Vector2(p.X, p.Y));
		    }
		    foreach (var p in clipper)
		    {
		        vertsC.Add(new Vector2(p.X, p.Y));
		    }
		    pathS.Add(vertsS);
		    pathC.Add(vertsC);
		    pathS.ComputeHoles();
		    pathC.ComputeHoles();
		    s.Subject = pathS;
		    s.Clipper = pathC;
		    var solution = s.Compute(operation == Operation.Intersect ? OperationType.Intersection : OperationType.Difference);
		    solution.ComputeHoles();
		    for (var i = 0; i < solution.GetNumPaths(); ++i)
		    {
		        var path = solution.GetPath(i);
		        yield return path.Points().Select(v => new PointF(v.X, v.Y)).ToArray();
		    }
		}
	}
}
