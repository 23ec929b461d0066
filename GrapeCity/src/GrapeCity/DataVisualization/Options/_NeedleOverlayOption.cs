/*
 * Describes a needle annotation overlay with start and end strings, a width defaulting to 0 and an
 * end offset defaulting to 10, with type fixed to "Needle". Defaults are assigned first, and
 * OptionSerializer.deserialize runs on the object only when JSON is supplied.
 */
namespace GrapeCity.DataVisualization.Options {
	using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;


	public class _NeedleOverlayOption: _AnnotationOverlayOption, INeedleOverlayOption {
		private string _start;
		private string _end;
		private double _width;
		private double _endOffset;

		/// <summary>
		/// The base receives null instead of option; deserializing here, after the defaults, keeps
		/// those assignments from overwriting values read from JSON.
		/// </summary>
		public _NeedleOverlayOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode) {
			__type = "Needle";

			this._start = null;
			this._end = null;
			this._width = 0;
			this._endOffset = 10;



			if (option.HasValue) {
				OptionSerializer.deserialize(this, option, null);
			}
		}

		[JsonConverter(typeof(_StringConverter), true)]
		public override string type {
			get {
				return __type;
			}
			// Assigned values are dropped, so type stays "Needle".
			set {
				
			}
		}

		[JsonConverter(typeof(_NumberConverter), true, 10d)]
		public double endOffset {
			get {
				
				return this._endOffset;
			}
			set {
				
				if(this._endOffset != value) {
					this._endOffset = value;
				}
				
			}
		}

		[JsonConverter(typeof(_NumberConverter), true, 0)]
		public double width {
			get {
				
				return this._width;
			}
			set {
				
				if(this._width != value) {
					this._width = value;
				}
				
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
