/*
 * Extends data point styling with an adorners flag that defaults to false and may be loaded from
 * JSON. The property and the _getAdorners/_setAdorners pair read and write the same field; the
 * pair assigns without the equality check.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Text.Json;
	
	
	public class _SelectionStyleOption : _DataPointStyleOption, ISelectionStyleOption, IDataPointStyleOption, IOption, IInternalSelectionStyleOption, IInternalDataPointStyleOption
	{

		private System.Boolean a;

		[JsonConverter(typeof(_BooleanConverter), true, false)]
		public System.Boolean adorners
		{
			get
			{
				return this.a;
			}
			set
			{
				if (this.a != value)
				{
					this.a = value;
				}
			}
		}

		public System.Boolean _getAdorners()
		{
			return this.a;
		}

		public void _setAdorners(System.Boolean value)
		{
			this.a = value;
		}

		public _SelectionStyleOption(System.Nullable<JsonElement> option = null, System.Boolean strictMode = false) :
			base(null, strictMode)
		{
			// This default is set before deserialization, so a flag read from the JSON element is
			// kept rather than reset to false.
			this.a = false;
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_SelectionStyleOption>(this, option);
			}
		}
	}
}
