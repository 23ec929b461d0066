/*
 * Extends the axis option with an optional x-direction view size, a title position defaulting to
 * Start and an optional title gap. The constructor sets the inherited type to AxisType.Y, then its
 * own defaults, and deserializes any JSON last, so JSON values replace these defaults rather than
 * the reverse.
 */
namespace GrapeCity.DataVisualization.Options {
	using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;


	public class _ParallelAxisOption: _AxisOption, IParallelAxisOption {
		private double? _xDirectionViewSize;
		private TitlePosition _titlePosition;
		private double? _titleGap;

		public _ParallelAxisOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode) {
			this.type = AxisType.Y;

			this._xDirectionViewSize = null;
			this._titlePosition = TitlePosition.Start;
			this._titleGap = null;



			if (option.HasValue) {
				OptionSerializer.deserialize(this, option, null);
			}
		}

		[JsonConverter(typeof(_NumberConverter), false), Validator(typeof(_ViewSizeValidator), false)]
		public double? xDirectionViewSize {
			get {
				
				return this._xDirectionViewSize;
			}
			set {
				
				// Both nullable setters store what validate returns; with lifted !=, writing null
				// over null counts as equal and changes nothing.
				value = this.validate(value);
				
					if(this._xDirectionViewSize != value) {
						this._xDirectionViewSize = value;
					}
				
			}
		}

		[JsonConverter(typeof(_EnumConverter), true, typeof(TitlePosition), TitlePosition.Start)]
		public TitlePosition titlePosition {
			get {
				
				return this._titlePosition;
			}
			set {
				
				if(this._titlePosition != value) {
					this._titlePosition = value;
				}
				
			}
		}

		[JsonConverter(typeof(_NumberConverter), true), Validator(typeof(_NumberValidator), true)]
		public double? titleGap {
			get {
				
				return this._titleGap;
			}
			set {
				
				value = this.validate(value);
				
					if(this._titleGap != value) {
						this._titleGap = value;
					}
				
			}
		}
	}
}
