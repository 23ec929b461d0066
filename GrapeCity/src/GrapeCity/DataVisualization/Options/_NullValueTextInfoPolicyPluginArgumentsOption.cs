/*
 * Carries a single DataValueType argument for a null-value text info policy plugin, null until
 * OptionSerializer.deserialize sets it from the given JSON.
 */
namespace GrapeCity.DataVisualization.Options {
	using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;


	public class _NullValueTextInfoPolicyPluginArgumentsOption: _Option, INullValueTextInfoPolicyPluginArgumentsOption {
		private DataValueType _value;

		public _NullValueTextInfoPolicyPluginArgumentsOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode) {

			this._value = null;


			if (option.HasValue) {
				OptionSerializer.deserialize(this, option, null);
			}
		}

		[JsonConverter(typeof(_DataValueTypeConverter), true)]
		public DataValueType value {
			get {
				
				return this._value;
			}
			set {
				
				// Assigning a value that compares equal leaves the stored field as it is.
				if(this._value != value) {
					this._value = value;
				}
				
			}
		}
	}
}
