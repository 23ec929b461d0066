// Stand-in for the path, image and clip interfaces of GrapeCity.Documents.Drawing (the maker's document library is
// not served): each GcGraphics implements them for its own device.
using System;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.Documents.Drawing
{
    public struct ArcSegment
    {
        public PointF Point { get; set; }
        public SizeF Size { get; set; }
        public float RotationAngle { get; set; }
        public ArcSize ArcSize { get; set; }
        public SweepDirection SweepDirection { get; set; }
    }

    public interface IPath : IDisposable
    {
        void SetFillMode(FillMode fillMode);
        void BeginFigure(PointF point);
        void EndFigure(FigureEnd figureEnd);
        void CancelFigure();
        void Close();
        RectangleF GetBounds();
        RectangleF GetBounds(Matrix3x2 transform);
        void AddArc(ArcSegment arcSegment);
        void AddLine(PointF pointTo);
        void AddBezier(PointF p1, PointF p2, PointF endPoint);
        void AddQuadraticBezier(PointF p1, PointF endPoint);
        bool IsClosed { get; }
        bool FigureStarted { get; }
        bool FigureHasSegments { get; }
    }

    public interface IImage : IDisposable
    {
        int Width { get; }
        int Height { get; }
        float HorizontalResolution { get; }
        float VerticalResolution { get; }
    }

    public interface IClipRegion : IDisposable
    {
    }
}
