/*
 * Reads a labels position enum and adds a boolean shorthand to the base enum converter: true gives
 * null, false gives 0, and any other input goes to the base.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _LabelsPositionConverter: _EnumConverter {
		public _LabelsPositionConverter(bool strictMode, Type enumType, Int32? defaultValue = null) : base(strictMode, enumType, defaultValue) 
		{
		}
		public override Int32? fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isBoolean(json))
				return _JsonElementUtility._getAsBoolean(json) ? (Int32?)null : 0;
			return base.fromJson(json, settings);
		}
	}
}
