/*
 * Acts as both the builder and the scale policy for linear Y axes: `buildAxisScalePolicy` returns
 * the plugin itself only when the axis is Y and the scale is linear, and returns null otherwise.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _YLinearAxisScalePolicyV1Plugin : _BaseLinearAxisScalePolicy,
		IAxisScalePolicyBuilder,
		IQueryInterface,
		IPlugin
	{
		/// <summary>
		/// Shared instance; because the builder returns itself, all axes served through this
		/// instance get the same policy object.
		/// </summary>
		public static readonly _YLinearAxisScalePolicyV1Plugin defaultPlugin = new _YLinearAxisScalePolicyV1Plugin();
		public _YLinearAxisScalePolicyV1Plugin()
		{
			this.name = "YLinearScalePolicyV1";
			this.type = "ScalePolicy";
			this.priority = 0;
		}
		public string name { get; private set; }
		public string type { get; private set; }
		public double priority { get; private set; }
		public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
		{
			if (owner.axisType != AxisType.Y || scaleType != ValueScaleType.Linear)
				return null;
			return this;
		}
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IPlugin" || name == "IAxisScalePolicyBuilder")
				return this;
			return base.queryInterface(name);
		}
	}
}
