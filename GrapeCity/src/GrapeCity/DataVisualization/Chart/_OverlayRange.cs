/*
 * Stores optional minimum and maximum bounds for x and y. Each may be null, and the setters keep
 * values as given, with no check that a minimum lies below its maximum.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Runtime.CompilerServices;
	using GrapeCity.DataVisualization.TypeScript;

	public class _OverlayRange : IOverlayRange
	{
		private double? _minX;
		private double? _maxX;
		private double? _minY;
		private double? _maxY;
		public double? minX
		{
			get
			{
				return this._minX;
			}
			set
			{
				this._minX = value;
			}
		}

		public double? maxX
		{
			get
			{
				return this._maxX;
			}
			set
			{
				this._maxX = value;
			}
		}

		public double? minY
		{
			get
			{
				return this._minY;
			}
			set
			{
				this._minY = value;
			}
		}

		public double? maxY
		{
			get
			{
				return this._maxY;
			}
			set
			{
				this._maxY = value;
			}
		}
	}
}
