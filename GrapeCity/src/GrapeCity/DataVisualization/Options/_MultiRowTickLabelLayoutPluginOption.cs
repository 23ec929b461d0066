/*
 * Holds the row count of a multi-row tick label layout plugin, set to 2 by the constructor before
 * any supplied JSON is deserialized into it.
 */
namespace GrapeCity.DataVisualization.Options {
	using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;


	public class _MultiRowTickLabelLayoutPluginOption: _Option, IMultiRowTickLabelLayoutPluginOption {
		private int _row;

		public _MultiRowTickLabelLayoutPluginOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode) {

			this._row = 2;


			if (option.HasValue) {
				OptionSerializer.deserialize(this, option, null);
			}
		}

		[JsonConverter(typeof(_IntegerConverter), false, 2), Validator(typeof(_IntegerValidator), false, 2, 0, null)]
		public int row {
			get {
				
				return this._row;
			}
			set {
				
				// What gets stored is the value returned by validate, not the raw argument.
				value = this.validate(value);
				
				if(this._row != value) {
					this._row = value;
				}
				
			}
		}
	}
}
