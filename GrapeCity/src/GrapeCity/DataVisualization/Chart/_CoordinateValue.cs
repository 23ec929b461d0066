using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Chart value coordinate. Both x and y value is chart values. Like area point, relative position.
	/// </summary>
	public class _CoordinateValue: ICoordinateValue, IQueryInterface
	{
		public double x
		{
			get { return this.xValue; }
			// A NaN assignment is ignored and the previous value is kept.
			set
			{
				if (Functions.isNaN(value))
				{
					return;
				}
				this.xValue = value;
			}
		}
		public double y
		{
			get { return this.yValue; }
			set
			{
				if (Functions.isNaN(value))
				{
					return;
				}
				this.yValue = value;
			}
		}
		/// <summary>
		/// When set, x and y are NaN and must not be used.
		/// </summary>
		private readonly /** @type {boolean} */ bool isCenter;
		public bool _center()
		{
			return this.isCenter;
		}
		private /** @type {number} */ double xValue;
		private /** @type {number} */ double yValue;
		/// <summary>
		/// The constructor does not filter NaN, so a centred value keeps NaN for x and y.
		/// </summary>
		public _CoordinateValue(/** @type {boolean} */ bool __center, /** @type {number} */ double __x = double.NaN, /** @type {number} */ double __y = double.NaN)
		{
			this.isCenter = __center;
			this.xValue = __x;
			this.yValue = __y;
		}
		public string _toString()
		{
			if (this.isCenter)
			{
				return "center";
			}
			// Produces the same "x,y" form the builders accept, for example "10,-2.5".
			return NumberExtension.toString(this.xValue) + "," + NumberExtension.toString(this.yValue);
		}
		public ICoordinateValue _clone()
		{
			if (this.isCenter)
			{
				// The copy of a centred value gets fresh NaN coordinates instead of copying the
				// stored ones.
				return new _CoordinateValue(true, double.NaN, double.NaN);
			}
			return new _CoordinateValue(false, this.xValue, this.yValue);
		}
		/// <summary>
		/// "ICoordinateValues".
		/// </summary>
		public IQueryInterface queryInterface(/** @type {string} */ string name)
		{
			if (name == "ICoordinateValues")
			{
				return this;
			}
			return null;
		}
	}
}
