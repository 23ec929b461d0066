/*
 * A shape with a segment length that scores a point through a hit test returning a double, and
 * that checks whether another segment shape connects to it.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public interface ISegmentHittestShape : IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
    {
        double _segmentLength { get; }

        double _hittest(IPoint point);

        bool _isConnect(ISegmentHittestShape shape);
    }
}
