/*
 * Models a linear gradient as two endpoints in a chosen unit space, an optional angle and an
 * ordered list of color stops. Every instance passes through the constructor, which checks the
 * stops, whether built directly or through one of the two static factories. One factory turns an
 * angle into endpoints in object-bounding-box units; the other copies another gradient's geometry
 * and swaps in new stops. Equality compares units, endpoints and stop lists.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LinearGradientColor : ILinearGradientColor, IColor, IEquatable<IColor>
	{
		private ColorType _type;
		private double _degree;
		private GradientUnits _gradientUnits;
		private double _x1;
		private double _y1;
		private double _x2;
		private double _y2;
		private List<IColorStop> _colorStops;
		/// <summary>
		/// The angle helper's list is read as x1, y1, x2, y2 in order, and the angle is also kept
		/// on the result.
		/// </summary>
		public static ILinearGradientColor _fromDegree(double degree, List<IColorStop> colorStops)
		{
			List<double> positionByDegree;
			positionByDegree = _GradientColorUtility._degree2position(degree);
			return new _LinearGradientColor(GradientUnits.ObjectBoundingBox, ArrayExtension.get<double>(positionByDegree, 0), ArrayExtension.get<double>(positionByDegree, 1), ArrayExtension.get<double>(positionByDegree, 2), ArrayExtension.get<double>(positionByDegree, 3), colorStops, degree);
		}
		/// <summary>
		/// Keeps units, endpoints and angle, and swaps in the given stops, which are checked again
		/// by the constructor.
		/// </summary>
		public static _LinearGradientColor _cloneWithColorStops(_LinearGradientColor color, List<IColorStop> colorStops)
		{
			return new _LinearGradientColor(color.gradientUnits, color.x1, color.y1, color.x2, color.y2, colorStops, color.degree);
		}
		public ColorType type
		{
			get
			{
				return _type;
			}
			private set
			{
				_type = value;
			}
		}
		public double degree
		{
			get
			{
				return _degree;
			}
			private set
			{
				_degree = value;
			}
		}
		public GradientUnits gradientUnits
		{
			get
			{
				return _gradientUnits;
			}
			private set
			{
				_gradientUnits = value;
			}
		}
		public double x1
		{
			get
			{
				return _x1;
			}
			private set
			{
				_x1 = value;
			}
		}
		public double y1
		{
			get
			{
				return _y1;
			}
			private set
			{
				_y1 = value;
			}
		}
		public double x2
		{
			get
			{
				return _x2;
			}
			private set
			{
				_x2 = value;
			}
		}
		public double y2
		{
			get
			{
				return _y2;
			}
			private set
			{
				_y2 = value;
			}
		}
		public List<IColorStop> colorStops
		{
			get
			{
				return _colorStops;
			}
			private set
			{
				_colorStops = value;
			}
		}
		/// <summary>
		/// The angle defaults to NaN when the gradient is built from coordinates rather than from
		/// an angle.
		/// </summary>
		public _LinearGradientColor(GradientUnits gradientUnits, double x1, double y1, double x2, double y2, List<IColorStop> colorStops, double degree = double.NaN)
		{
			int count;
			double previousStop;
			double stop;
			int i;
			this.gradientUnits = gradientUnits;
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
			this.degree = degree;
			count = colorStops.Count;
			// An empty stop list is rejected, because a gradient needs at least one color.
			if(count <= 0)
			{
				throw new RuntimeError(ErrorCode.InvalidArgument, new object[]{ colorStops });
			}
			previousStop = ArrayExtension.get<IColorStop>(colorStops, 0).stop;
			// Stops must not decrease, but equal neighbours are allowed. For example, 0, 0.5, 0.5,
			// 1 is accepted, while 0, 0.6, 0.4 throws at i = 2.
			for(i = 1; i < count; i++)
			{
				stop = ArrayExtension.get<IColorStop>(colorStops, i).stop;
				if(previousStop > stop)
				{
					throw new RuntimeError(ErrorCode.InvalidArgument, new object[]{ colorStops });
				}
				previousStop = stop;
			}
			this.colorStops = colorStops;
		}
		/// <summary>
		/// Only another _LinearGradientColor can be equal, and the checks return false at the first
		/// field that differs.
		/// </summary>
		public bool equalsWith(IColor other)
		{
			if(other == null)
			{
				return false;
			}
			if((object)this == (object)other)
			{
				return true;
			}
			_LinearGradientColor otherColor = other as _LinearGradientColor;
			if(otherColor == null)
			{
				return false;
			}
			if(this.gradientUnits != otherColor.gradientUnits)
			{
				return false;
			}
			// Coordinates go through the shared number comparer, not through ==.
			if(!_NumberEqualityComparer._numberEqualityComparer._equalsWith(new double?(x1), new double?(otherColor.x1)))
			{
				return false;
			}
			if(!_NumberEqualityComparer._numberEqualityComparer._equalsWith(new double?(y1), new double?(otherColor.y1)))
			{
				return false;
			}
			if(!_NumberEqualityComparer._numberEqualityComparer._equalsWith(new double?(x2), new double?(otherColor.x2)))
			{
				return false;
			}
			if(!_NumberEqualityComparer._numberEqualityComparer._equalsWith(new double?(y2), new double?(otherColor.y2)))
			{
				return false;
			}
			// Stop lists are compared by a dedicated comparer for color stop arrays.
			return _ColorStopEqualityComparer._colorStopArrayEqualityComparer._equalsWith(colorStops, otherColor.colorStops);
		}
	}
}
