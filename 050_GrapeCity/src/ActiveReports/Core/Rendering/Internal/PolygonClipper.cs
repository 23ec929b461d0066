/*
 * Clips one polygon against another using an external geometry processor and returns either their
 * intersection or the subject minus the clip region. Each input point array becomes a single
 * contour in its own path. Holes are computed on both paths before the operation and again on the
 * result. Each resulting path is then converted back into a PointF array. Because the method is an
 * iterator, no work happens until the caller starts enumerating.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// intersect is like an AND,exclue is like a NOT
	/// </summary>
	internal static class PolygonClipper
	{
		public enum Operation
		{
			Intersect,
			Exclude
		}

		public static IEnumerable<PointF[]> Process(PointF[] subj, PointF[] clip, Operation operation)
		{
			var aProcessor = new TelveVan.Geometry.Processor();
			var aSubjectPath = new TelveVan.Geometry.Path();
			var aClipPath = new TelveVan.Geometry.Path();

			var aSubjectContour = new TelveVan.Geometry.Contour(aSubjectPath);
			var aClipContour = new TelveVan.Geometry.Contour(aClipPath);

			foreach (var p in subj)
				aSubjectContour.Add(new System.Numerics.Vector2(p.X, p.Y));
			foreach (var p in clip)
				aClipContour.Add(new System.Numerics.Vector2(p.X, p.Y));

			aSubjectPath.Add(aSubjectContour);
			aClipPath.Add(aClipContour);

			aSubjectPath.ComputeHoles();
			aClipPath.ComputeHoles();

			aProcessor.Subject = aSubjectPath;
			aProcessor.Clipper = aClipPath;

			// Every value other than Intersect, which here means Exclude, maps to a difference of
			// the subject minus the clip.
			var aResult = aProcessor.Compute(operation == Operation.Intersect ? TelveVan.Geometry.OperationType.Intersection : TelveVan.Geometry.OperationType.Difference);

			aResult.ComputeHoles();

			for (int aIndex = 0; aIndex < aResult.GetNumPaths(); aIndex++)
			{
				var aContour = aResult.GetPath(aIndex);

				yield return aContour.Points().Select(a => new PointF(a.X, a.Y)).ToArray();
			}
		}
	}
}
