/*
 * Describes a line annotation overlay by its start and end strings, with type fixed to "Line". The
 * constructor sets defaults, then lets OptionSerializer.deserialize fill the object when JSON is
 * given.
 */
namespace GrapeCity.DataVisualization.Options {
	using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;


	public class _LineOverlayOption: _AnnotationOverlayOption, ILineOverlayOption {
		private string _start;
		private string _end;

		[JsonConverter(typeof(_StringConverter), true)]
		public override string type {
			get {
				return __type;
			}
			// Assignments are discarded, so type always returns the "Line" the constructor wrote
			// into __type.
			set {
				
			}
		}

		public _LineOverlayOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode) {
			__type = "Line";

			this._start = null;
			this._end = null;



			if (option.HasValue) {
				OptionSerializer.deserialize(this, option, null);
			}
		}

		[JsonConverter(typeof(_StringConverter), true)]
		public string start {
			get {
				
				return this._start;
			}
			set {
				
				if(this._start != value) {
					this._start = value;
				}
				
			}
		}

		[JsonConverter(typeof(_StringConverter), true)]
		public string end {
			get {
				
				return this._end;
			}
			set {
				
				if(this._end != value) {
					this._end = value;
				}
				
			}
		}
	}
}
