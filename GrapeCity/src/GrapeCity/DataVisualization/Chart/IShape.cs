/*
 * A query-able, comparable and cloneable shape identified by a type string.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public interface IShape : IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
    {
        string type { get; }
    }
}
