/*
 * Holds a point's label attachment data from PointAttachInfo plus four extra values with plain
 * get/set properties: whether the axes are swapped, the x and y placement values, and a radial
 * angle.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BELROVANPointAttachmenInfo : PointAttachInfo
	{
		private bool _swapped;
		private double _xposition;
		private double _yposition;
		private double _radialAngle;

		public bool swapped
		{
			get
			{
				return this._swapped;
			}
			set
			{
				this._swapped = value;
			}
		}
		public double xposition
		{
			get
			{
				return this._xposition;
			}
			set
			{
				this._xposition = value;
			}
		}
		public double yposition
		{
			get
			{
				return this._yposition;
			}
			set
			{
				this._yposition = value;
			}
		}
		/// <summary>
		/// The radial agent sets this only for horizontal labels; otherwise it keeps its default of
		/// 0.
		/// </summary>
		public double radialAngle
		{
			get
			{
				return this._radialAngle;
			}
			set
			{
				this._radialAngle = value;
			}
		}
		public _BELROVANPointAttachmenInfo(IPoint point, Vector xDir, Vector yDir, Vector xOffsetDir, Vector yOffsetDir) : base(point, xDir, yDir, xOffsetDir, yOffsetDir)
		{
		}
	}
}
