namespace GrapeCity.DataVisualization.Options
{
    using global::GrapeCity.DataVisualization.Chart;
    
    public class _CategoryEncodingOption : _Option, global::GrapeCity.DataVisualization.Options.ICategoryEncodingOption
    {
        private string _field_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), false)]
        public string @field
        {
            get
            {
                return this._field_;
            }
            set
            {
                if (this._field_ != value)
                {
                    this._field_ = value;
                }
            }
        }
        
        private string _label_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), true)]
        public string label
        {
            get
            {
                return this._label_;
            }
            set
            {
                if (this._label_ != value)
                {
                    this._label_ = value;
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
        
        private bool _excludeNulls_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool excludeNulls
        {
            get
            {
                return this._excludeNulls_;
            }
            set
            {
                if (this._excludeNulls_ != value)
                {
                    this._excludeNulls_ = value;
                }
            }
        }
        
        private bool _onlySortBeforeGrouping_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool onlySortBeforeGrouping
        {
            get
            {
                return this._onlySortBeforeGrouping_;
            }
            set
            {
                if (this._onlySortBeforeGrouping_ != value)
                {
                    this._onlySortBeforeGrouping_ = value;
                }
            }
        }
        
		public _CategoryEncodingOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>), bool strictMode = false): base(default(System.Nullable<System.Text.Json.JsonElement>), strictMode)
		{
			this._field_ = default(string);
			this._label_ = default(string);
			this._sort_ = default(global::GrapeCity.DataVisualization.Options.ISortEncodingOption);
			this._excludeNulls_ = false;
			this._onlySortBeforeGrouping_ = false;
			if (option.HasValue)
            {
				OptionSerializer.deserialize<global::GrapeCity.DataVisualization.Options._CategoryEncodingOption>(this, option, default(global::GrapeCity.DataVisualization.Chart.JsonSerializerSettings));
			}
		}
    }
}
