namespace GrapeCity.DataVisualization.Options
{
    using global::GrapeCity.DataVisualization.Chart;
    
    public class _ColorEncodingOption : global::GrapeCity.DataVisualization.Options._EncodingOption, global::GrapeCity.DataVisualization.Options.IColorEncodingOption
    {
        private global::System.Nullable<global::GrapeCity.DataVisualization.Options.Aggregate> _aggregate_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), true, typeof(global::GrapeCity.DataVisualization.Options.Aggregate))]
        public global::System.Nullable<global::GrapeCity.DataVisualization.Options.Aggregate> aggregate
        {
            get
            {
                return this._aggregate_;
            }
            set
            {
                if (this._aggregate_ != value)
                {
                    this._aggregate_ = value;
                }
            }
        }
        
        private global::GrapeCity.DataVisualization.Options.ISortEncodingOption _sort_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_SortEncodingOptionConverter), true)]
        public global::GrapeCity.DataVisualization.Options.ISortEncodingOption sort
        {
            get
            {
                return this._sort_;
            }
            set
            {
                if (this._sort_ != value)
                {
                    this._sort_ = value;
                }
            }
        }
        
        private global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Options.ILegendItemEncodingOption> _items_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), false, "_LegendItemEncodingOption")]
        public global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Options.ILegendItemEncodingOption> items
        {
            get
            {
                return this._items_;
            }
            set
            {
                if (this._items_ != value)
                {
                    this._items_ = value == null ? new global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Options.ILegendItemEncodingOption>() : value;
                }
            }
        }
        
		public _ColorEncodingOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>), bool strictMode = false): base(default(System.Nullable<System.Text.Json.JsonElement>), strictMode)
		{
			this._aggregate_ = default(global::System.Nullable<global::GrapeCity.DataVisualization.Options.Aggregate>);
			this._sort_ = default(global::GrapeCity.DataVisualization.Options.ISortEncodingOption);
			this._items_ = new global::System.Collections.Generic.List<global::GrapeCity.DataVisualization.Options.ILegendItemEncodingOption>();
			if (option.HasValue)
            {
				OptionSerializer.deserialize<global::GrapeCity.DataVisualization.Options._ColorEncodingOption>(this, option, default(global::GrapeCity.DataVisualization.Chart.JsonSerializerSettings));
			}
		}
    }
}
