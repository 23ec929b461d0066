/*
 * Holds a separate stroke width for each of four sides, each a double starting at 0. Every setter
 * first runs the incoming value through validate<double>. It stores the result only when it
 * differs from the current width. Each side carries a _NumberValidator attribute with the
 * arguments 0, null and true, and a converter whose default is also 0. The constructor zeroes all
 * four sides before deserializing any given JSON into this instance.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _StrokeWidthOption : _Option, IStrokeWidthOption
    {

		
		private double _left;
		[Validator(typeof(_NumberValidator),true, 0, null, true)]
		[JsonConverter(typeof(_NumberConverter),true, 0)]
		public double left 
		{
			get { return _left; }
			// value is replaced by its validated form before the comparison, so the inequality
			// check compares against what is actually stored rather than the raw input.
			set { value = validate<double>(value);if(_left != value)
					_left = validate<double>(value); }
		}

		private double _top;
		[Validator(typeof(_NumberValidator),true, 0, null, true)]
		[JsonConverter(typeof(_NumberConverter),true, 0)]
		public double top 
		{
			get { return _top; }
			set { value = validate<double>(value);if(_top != value)
					_top = validate<double>(value); }
		}

		private double _right;
		[Validator(typeof(_NumberValidator),true, 0, null, true)]
		[JsonConverter(typeof(_NumberConverter),true, 0)]
		public double right 
		{
			get { return _right; }
			set { value = validate<double>(value);if(_right != value)
					_right = validate<double>(value); }
		}

		private double _bottom;
		[Validator(typeof(_NumberValidator),true, 0, null, true)]
		[JsonConverter(typeof(_NumberConverter),true, 0)]
		public double bottom 
		{
			get { return _bottom; }
			set { value = validate<double>(value);if(_bottom != value)
					_bottom = validate<double>(value); }
		}


        public _StrokeWidthOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // These zeros match the converter defaults, so a fresh option and the defaults the
            // converter describes agree before any JSON is applied.
            _left = 0;
            _top = 0;
            _right = 0;
            _bottom = 0;
			
            if (null != option) {
                OptionSerializer.deserialize<_StrokeWidthOption>(this, (JsonElement)option);
            }
        }
    }
}
