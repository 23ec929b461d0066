/*
 * Encodes a value as a range between two fields, plus a label range, an optional aggregate and an
 * excludeNulls flag. The field setter keeps a range only when both of its bounds are set. The
 * label setter turns null into an empty range option. The constructor starts every member as null
 * or false and then deserializes any supplied JSON onto the instance.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;

public class _RangeFieldValueEncodingOption : _ValueEncodingOption, IRangeFieldValueEncodingOption, IValueEncodingOption, IOption
{
	private IRangeFieldOption _field;

	private IRangeFieldOption _label;

	private Aggregate? _aggregate;

	private bool _excludeNulls;

	public override string type => "IRangeFieldValueEncodingOption";

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_RangeFieldOption" })]
	public IRangeFieldOption field
	{
		get
		{
			return _field;
		}
		set
		{
			if (_field != value)
			{
				_field = value;
				// A half-set range is dropped: a field with lower set and upper null leaves _field
				// null. This check runs only when a different object is assigned.
				if (value != null && (value.upper == null || value.lower == null))
				{
					_field = null;
				}
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_RangeFieldOption" })]
	public IRangeFieldOption label
	{
		get
		{
			return _label;
		}
		set
		{
			if (_label != value)
			{
				if (value == null)
				{
					value = new _RangeFieldOption((JsonElement?)null, false);
				}
				_label = value;
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Aggregate) })]
	public Aggregate? aggregate
	{
		get
		{
			return _aggregate;
		}
		set
		{
			Aggregate? current = _aggregate;
			Aggregate? incoming = value;
			// Comparing both the value and HasValue makes a switch between null and the enum's
			// default value count as a change.
			if (current.GetValueOrDefault() != incoming.GetValueOrDefault() || current.HasValue != incoming.HasValue)
			{
				_aggregate = value;
			}
		}
	}

	[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_BooleanConverter), new object[] { true, false })]
	public bool excludeNulls
	{
		get
		{
			return _excludeNulls;
		}
		set
		{
			if (_excludeNulls != value)
			{
				_excludeNulls = value;
			}
		}
	}

	public _RangeFieldValueEncodingOption(JsonElement? option = null, bool strictMode = false)
		: base((JsonElement?)null, strictMode)
	{
		_field = null;
		// Unlike the setter, the constructor leaves label null; only assignments replace null with
		// an empty _RangeFieldOption.
		_label = null;
		_aggregate = null;
		_excludeNulls = false;
		if (option.HasValue)
		{
			OptionSerializer.deserialize<_RangeFieldValueEncodingOption>(this, option, (JsonSerializerSettings)null);
		}
	}
}
