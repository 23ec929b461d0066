/*
 * A Y-axis linear scale policy that also serves as its own builder: buildAxisScalePolicy hands
 * back this same instance only for a linear scale on a Y axis and null otherwise, and one shared
 * instance is kept in the static defaultPlugin field.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _YLinearAxisScalePolicyV1Plugin:_BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface, IPlugin
	{
		public static readonly _YLinearAxisScalePolicyV1Plugin defaultPlugin = new _YLinearAxisScalePolicyV1Plugin();
		public _YLinearAxisScalePolicyV1Plugin()
		{
			this.PluginName = "YLinearScalePolicyV1";
			this.PluginType = "ScalePolicy";
			this.priority = 0;
		}

		public string PluginName
		{
			get;
			private set;
		}

		public string PluginType
		{
			get;
			private set;
		}

		public double priority
		{
			get;
			private set;
		}

		public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
		{
			switch(scaleType)
			{
				case ValueScaleType.Linear:
					if (owner.axisType != AxisType.Y)
						return null;
					return this;
			}
			return null;
		}

		/// <summary>
		/// Names other than the two plugin interfaces fall through to the base policy's lookup.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
				case "IAxisScalePolicyBuilder":
					return this;
			}
			return base.queryInterface(name);
		}
	}
}
