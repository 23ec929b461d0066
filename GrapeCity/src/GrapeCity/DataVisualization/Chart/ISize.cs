/*
 * A mutable width and height pair that can be cloned and compared for equality.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISize : ICloneable<ISize>, IEquatable<ISize>
    {
        double width { get; set; }
        double height { get; set; }
    }
}
