using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// CompiledRegion, the clip region of the renderer: rectangles are cut by their own rules,
    /// polygons go through the polygon clipper.
    /// </summary>
    public class RegionTests
    {
        private static PointF[] Square(float x, float y, float size) =>
            new[] { new PointF(x, y), new PointF(x + size, y), new PointF(x + size, y + size), new PointF(x, y + size) };

        private static float Area(PointF[] p) =>
            System.Math.Abs(Enumerable.Range(0, p.Length).Sum(i => p[i].X * p[(i + 1) % p.Length].Y - p[(i + 1) % p.Length].X * p[i].Y)) / 2;

        [Fact]
        public void PolygonsAreClippedToTheirCommonAndRemainingArea()
        {
            var common = new CompiledRegion();
            common.Union(Square(0, 0, 10));
            common.Intersect(Square(5, 5, 10));
            var rest = new CompiledRegion();
            rest.Union(Square(0, 0, 10));
            rest.Exclude(Square(5, 5, 10));

            var overlap = common.Entities.Single().Points;
            Assert.Equal(25f, Area(overlap));
            Assert.All(overlap, p => Assert.True(p.X >= 5 && p.Y >= 5));
            Assert.Equal(75f, Area(rest.Entities.Single().Points));
        }

        [Fact]
        public void ExcludingARectangleLeavesTheStripsAroundIt()
        {
            var region = new CompiledRegion();
            region.Union(new RectangleF(0, 0, 10, 10));

            region.Exclude(new RectangleF(2, 2, 3, 3));

            Assert.Equal(new[] { new RectangleF(0, 0, 10, 2), new RectangleF(0, 5, 10, 5), new RectangleF(0, 2, 2, 3), new RectangleF(5, 2, 5, 3) },
                region.Entities.Select(e => e.Rectangle));
        }

        [Fact]
        public void ARectangleCutByAPolygonBecomesAPolygon()
        {
            var region = new CompiledRegion();
            region.Union(new RectangleF(0, 0, 10, 10));

            region.Exclude(new[] { new PointF(0, 0), new PointF(10, 0), new PointF(0, 10) });

            var rest = region.Entities.Single();
            Assert.False(rest.IsRect);
            Assert.Equal(50f, Area(rest.Points));
            Assert.Contains(new PointF(10, 10), rest.Points);
        }

        /// <summary>
        /// A path of two separate figures clips the region to both figures, not to their (empty) common area.
        /// </summary>
        [Fact]
        public void IntersectingWithAPathOfTwoFiguresKeepsThePartInsideEither()
        {
            var region = new CompiledRegion();
            region.Union(new RectangleF(0, 0, 10, 10));
            var path = new PathEx();
            path.AddRectangle(new RectangleF(0, 0, 4, 4));
            path.AddRectangle(new RectangleF(6, 6, 4, 4));

            region.Intersect(path);

            Assert.Equal(32d, (double)region.Entities.Sum(e => e.IsRect ? e.Rectangle.Width * e.Rectangle.Height : Area(e.Points)), 3);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RegionsThatDoNotMeetLeaveNothingOnIntersect(bool polygon)
        {
            var region = new CompiledRegion();
            region.Union(new RectangleF(0, 0, 10, 10));
            region.Union(Square(0, 0, 10));

            if (polygon)
                region.Intersect(Square(20, 20, 5));
            else
                region.Intersect(new RectangleF(20, 20, 5, 5));

            Assert.Empty(region.Entities);
        }

        [Fact]
        public void UnitingARegionKeepsItsExcludeToItsOwnShapes()
        {
            var region = RegionEx.CreateRegion(new RectangleF(0, 0, 10, 10));
            var other = RegionEx.CreateRegion(new RectangleF(20, 0, 10, 10));
            other.Exclude(new RectangleF(0, 0, 5, 5));

            region.Union(other);

            Assert.True(region.IsVisible(new PointF(2, 2)));
            Assert.True(region.Compile().Entities.Any(e => e.IsRect && e.Rectangle.Contains(new PointF(2, 2))));
        }

        [Fact]
        public void ReversingAPathEndsTheLineAfterACurveAtTheCurvesEndPoint()
        {
            var path = new PathEx();
            path.AddBeziers(new Vector2(0, 0), new Vector2(1, 5), new Vector2(4, 5), new Vector2(5, 0));
            path.AddLineTo(new Vector2(9, 0));

            path.Reverse();

            Assert.Equal(new[] { new Vector2(9, 0), new Vector2(5, 0), new Vector2(4, 5), new Vector2(1, 5), new Vector2(0, 0) }, path.PathPoints);
        }
    }
}
