namespace GrapeCity.DataVisualization.Options
{
    using global::GrapeCity.DataVisualization.Chart;
    
    public class _ConcatOption : _Option, global::GrapeCity.DataVisualization.Options.IConcatOption
    {
        private global::GrapeCity.DataVisualization.Options.ConcatType _type_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), true, typeof(global::GrapeCity.DataVisualization.Options.ConcatType), global::GrapeCity.DataVisualization.Options.ConcatType.End)]
        public global::GrapeCity.DataVisualization.Options.ConcatType type
        {
            get
            {
                return this._type_;
            }
            set
            {
                if (this._type_ != value)
                {
                    this._type_ = value;
                }
            }
        }
        
        private global::System.Collections.Generic.List<int> _customArray_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberArrayConverter), true)]
        public global::System.Collections.Generic.List<int> customArray
        {
            get
            {
                return this._customArray_;
            }
            set
            {
                if (this._customArray_ != value)
                {
                    this._customArray_ = value == null ? new global::System.Collections.Generic.List<int>() : value;
                }
            }
        }
        
		public _ConcatOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>), bool strictMode = false): base(default(System.Nullable<System.Text.Json.JsonElement>), strictMode)
		{
			this._type_ = global::GrapeCity.DataVisualization.Options.ConcatType.End;
			this._customArray_ = new global::System.Collections.Generic.List<int>();
			if (option.HasValue)
            {
				OptionSerializer.deserialize<global::GrapeCity.DataVisualization.Options._ConcatOption>(this, option, default(global::GrapeCity.DataVisualization.Chart.JsonSerializerSettings));
			}
		}
    }
}
