/*
 * Holds a gradient position as a keyword plus a numeric offset, defaulting to Center and 0, and
 * fills both from an optional JSON element through OptionSerializer. The base constructor receives
 * no JSON, so reading the element happens only here, after the defaults are set. _setOption checks
 * the value already held by option() before it hands the new value to the base class.
 */
namespace GrapeCity.DataVisualization.Options {
	public class _GradientPositionOption : _Option, IGradientPositionOption, IOption {
		GradientPositionKeyword _keyword;
		double _offset;
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[]{
		true, 
		typeof(GradientPositionKeyword), 
		GradientPositionKeyword.Center})]
		public GradientPositionKeyword keyword {
			get {return this._keyword;}
			set {if (this._keyword != value) {this._keyword=value;}}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[]{
		true, 
		0})]
		public double offset {
			get {return this._offset;}
			set {if (this._offset != value) {this._offset=value;}}
		}
		public _GradientPositionOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>),bool strictMode = false) : base(default(System.Nullable<System.Text.Json.JsonElement>),strictMode) {
			// Defaults come before deserialize, so a property the JSON leaves out keeps Center or
			// 0.
			this._keyword = GradientPositionKeyword.Center;
			this._offset = 0;
			if (option != null) {
				OptionSerializer.deserialize<_GradientPositionOption>(this, option, null);
			}
		}
		public override void _setOption(System.Nullable<System.Text.Json.JsonElement> option) {
			System.Nullable<System.Text.Json.JsonElement> current = this.option();
			// A missing held value passes. A held value that _isObject rejects throws OptionError
			// with UnexpectedValue, and base._setOption is never reached.
			if (current.HasValue && !GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(current.Value)) {
				throw new GrapeCity.DataVisualization.Chart.OptionError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue, new object[] {this.option()});
			}
			base._setOption(option);
		}
	}
}
