/*
 * Mutable rectangle set by its left, top, width and height, from which right, bottom, location,
 * center and size are read.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangle : ICloneable<IRectangle>, IEquatable<IRectangle>
	{
	    double left { get; set; }
		double top { get; set; }
		double width { get; set; }
		double height { get; set; }
		double right { get; }
		double bottom { get; }
		IPoint location { get; }
		IPoint center { get; }
		ISize size { get; }

		bool contains(IPoint point);
		bool intersectsWith(IRectangle other);
		/// <summary>
		/// inflate and offset return nothing, so they change this rectangle itself; callers that
		/// need the original should clone it first.
		/// </summary>
		void inflate(double dx, double dy);
		void offset(double dx, double dy);
	}
}
