/*
 * Holds the names of the five fields a stock series reads (high, low, open, close and x) as plain
 * strings. The constructor clears each field to null and then, when a JSON element is supplied,
 * passes this instance to OptionSerializer.deserialize so values from the JSON replace those
 * nulls. Each setter stores a value only when it differs from the current one.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _StockFieldOption : _Option, IStockFieldOption
    {

		
		private string _high;
		[JsonConverter(typeof(_StringConverter),false)]
		public string high 
		{
			get { return _high; }
			set { if(_high != value)
					_high = value; }
		}

		private string _low;
		[JsonConverter(typeof(_StringConverter),false)]
		public string low 
		{
			get { return _low; }
			set { if(_low != value)
					_low = value; }
		}

		private string _open;
		[JsonConverter(typeof(_StringConverter),false)]
		public string open 
		{
			get { return _open; }
			set { if(_open != value)
					_open = value; }
		}

		private string _close;
		[JsonConverter(typeof(_StringConverter),false)]
		public string close 
		{
			get { return _close; }
			set { if(_close != value)
					_close = value; }
		}

		private string _x;
		[JsonConverter(typeof(_StringConverter),false)]
		public string x 
		{
			get { return _x; }
			set { if(_x != value)
					_x = value; }
		}


        /// <summary>
        /// The base constructor is given null instead of option, so the JSON is read here only
        /// after the defaults are in place; strictMode is passed on unchanged.
        /// </summary>
        public _StockFieldOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _high = null;
            _low = null;
            _open = null;
            _close = null;
            _x = null;
			
            if (null != option) {
                OptionSerializer.deserialize<_StockFieldOption>(this, (JsonElement)option);
            }
        }
    }
}
