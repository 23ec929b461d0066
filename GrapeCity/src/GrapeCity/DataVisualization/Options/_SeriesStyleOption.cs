/*
 * Adds series-level styling to data point styles: a value field name, a DataValueType key and an
 * optional symbols flag. Each one has a property and a _get/_set method pair backed by the same
 * field. The property setters assign only when the stored value is absent or differs, while the
 * pair assigns directly. The fields start unset and are then filled from the JSON element if one
 * is passed.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Text.Json;
	
	
	public class _SeriesStyleOption : _DataPointStyleOption, ISeriesStyleOption, IDataPointStyleOption, IOption, IInternalSeriesStyleOption, IInternalDataPointStyleOption
	{
		private System.String a;

		private GrapeCity.DataVisualization.Options.DataValueType b;

		private System.Nullable<System.Boolean> c;

		public System.String valueField
		{
			get
			{
				return this.a;
			}
			set
			{
				if (this.a == null || this.a != value)
				{
					this.a = value;
				}
			}
		}

		[JsonConverter(typeof(_DataValueTypeConverter), false)]
		public DataValueType key
		{
			get
			{
				return this.b;
			}
			set
			{
				if (this.b == null || this.b != value)
				{
					this.b = value;
				}
			}
		}

		[JsonConverter(typeof(_BooleanConverter), true)]
		public System.Nullable<System.Boolean> symbols
		{
			get
			{
				return this.c;
			}
			set
			{
				// This uses the lifted nullable comparison: an unset field is always replaced, and
				// null versus true counts as different.
				if (!this.c.HasValue || this.c != value)
				{
					this.c = value;
				}
			}
		}

		public System.String _getValueField()
		{
			return this.a;
		}

		public void _setValueField(System.String value)
		{
			this.a = value;
		}

		public GrapeCity.DataVisualization.Options.DataValueType _getKey()
		{
			return this.b;
		}

		public void _setKey(GrapeCity.DataVisualization.Options.DataValueType value)
		{
			this.b = value;
		}

		public System.Nullable<System.Boolean> _getSymbols()
		{
			return this.c;
		}

		public void _setSymbols(System.Nullable<System.Boolean> value)
		{
			this.c = value;
		}

		public _SeriesStyleOption(System.Nullable<JsonElement> option = default(System.Nullable<JsonElement>), System.Boolean strictMode = false) :
			base(null, strictMode)
		{
			// These resets come before deserialization, so fields left out of the JSON element
			// stay unset.
			this.a = null;
			this.b = null;
			this.c = default(System.Nullable<System.Boolean>);
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_SeriesStyleOption>(this, option);
			}
		}
	}
}
