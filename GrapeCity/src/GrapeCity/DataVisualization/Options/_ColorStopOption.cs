namespace GrapeCity.DataVisualization.Options
{
    using global::GrapeCity.DataVisualization.Chart;
    
    public class _ColorStopOption : _Option, global::GrapeCity.DataVisualization.Options.IColorStopOption
    {
        private string _color_;
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), true)]
        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._StringColorValidator), true, false, true)]
        public string color
        {
            get
            {
                return this._color_;
            }
            set
            {
                value = this.validate(value);
                if (this._color_ != value)
                {
                    this._color_ = value;
                }
            }
        }
        
        private global::System.Nullable<double> _stop_;
        [global::GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), true)]
        public global::System.Nullable<double> stop
        {
            get
            {
                return this._stop_;
            }
            set
            {
                if (this._stop_ != value)
                {
                    this._stop_ = value;
                }
            }
        }
        
		public _ColorStopOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>), bool strictMode = false): base(default(System.Nullable<System.Text.Json.JsonElement>), strictMode)
		{
			this._color_ = default(string);
			this._stop_ = default(global::System.Nullable<double>);
			if (option.HasValue)
            {
				OptionSerializer.deserialize<global::GrapeCity.DataVisualization.Options._ColorStopOption>(this, option, default(global::GrapeCity.DataVisualization.Chart.JsonSerializerSettings));
			}
		}
    }
}
