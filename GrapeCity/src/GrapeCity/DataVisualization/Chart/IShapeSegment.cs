/*
 * A segment between a previous and a next Cartesian point view, comparable for equality.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IShapeSegment : IEquatable<IShapeSegment>
    {
        ICartesianPointView _prev { get; }
        ICartesianPointView _next { get; }
    }
}
