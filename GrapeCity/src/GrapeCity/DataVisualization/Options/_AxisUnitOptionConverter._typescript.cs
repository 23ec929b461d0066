/*
 * Reads an axis unit option from a bare number, an object or null, and reports any other JSON kind
 * through _processError.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _AxisUnitOptionConverter : _BaseOptionConverter<IAxisUnitOption>
	{
		public _AxisUnitOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		public override IAxisUnitOption fromJson(JsonElement json,JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNumber(json))
			{
				JsonElement? user = null;
				// The number form is flagged as default-user only when the settings' strictMode is
				// explicitly true; for example, 5 becomes value 5 with no dateMode.
				var isDefaultUser = !(settings.strictMode == null || settings.strictMode == false);
				return new _AxisUnitOption(user, isDefaultUser)
				{
					value = _JsonElementUtility._getAsDouble(json),
					dateMode = null
				};
			}

			if (_JsonElementUtility._isObject(json) || _JsonElementUtility._isNull(json))
			{
				JsonElement? user = null;
				var ret = new _AxisUnitOption(user, false);
				return OptionSerializer.deserialize<_AxisUnitOption>(ret, json, settings);
			}
			// Non-strict converters get null back here instead of an exception.
			_processError(json);
			return null;
		}
	}
}
