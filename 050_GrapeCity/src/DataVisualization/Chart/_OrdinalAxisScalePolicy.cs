/*
 * Makes the ordinal policy act as its own builder, returning the same instance only for the
 * ordinal scale type and null otherwise, with one shared instance created by the static
 * constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;

	public class _OrdinalAxisScalePolicy : _BaseOrdinalAxisScalePolicy, IAxisScalePolicyBuilder
	{
		public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
		{
			if (scaleType == ValueScaleType.Ordinal)
			{
				return this;
			}

			return null;
		}
		public static readonly _OrdinalAxisScalePolicy _ordinalAxisScalePolicy;
		/// <summary>
		/// The builder name resolves here, and any other name falls through to the base lookup.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IAxisScalePolicyBuilder")
			{
				return this as IQueryInterface;
			}
			return base.queryInterface(name);
		}
		static _OrdinalAxisScalePolicy()
		{
			_ordinalAxisScalePolicy = new _OrdinalAxisScalePolicy();
		}
	}
}
