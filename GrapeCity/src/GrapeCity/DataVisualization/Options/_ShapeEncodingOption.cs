/*
 * Configures a shape encoding with an optional aggregate and an optional sort option. Both stay
 * null unless the JSON element passed to the constructor supplies them. The aggregate is converted
 * through _EnumConverter with the Aggregate type, and the sort through its own converter.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Text.Json;
	
	
	public class _ShapeEncodingOption : _EncodingOption, IShapeEncodingOption, IEncodingOption, IOption
	{
		private System.Nullable<Aggregate> a;

		private ISortEncodingOption b;

		[JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
		public System.Nullable<Aggregate> aggregate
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

		[JsonConverter(typeof(_SortEncodingOptionConverter), true)]
		public ISortEncodingOption sort
		{
			get
			{
				return this.b;
			}
			set
			{
				// Interface-typed != compares references, so assigning the same sort instance
				// again leaves the field as it is.
				if (this.b != value)
				{
					this.b = value;
				}
			}
		}

		public _ShapeEncodingOption(System.Nullable<JsonElement> option = null, System.Boolean strictMode = false) :
			base(null, strictMode)
		{
			this.a = default(System.Nullable<Aggregate>);
			this.b = null;
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_ShapeEncodingOption>(this, option);
			}
		}
	}
}
