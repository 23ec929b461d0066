/*
 * Keeps a list of numeric bin steps, null until set or read from a JSON element given to the
 * constructor, which clears the field and then hands the element to OptionSerializer.deserialize.
 */
namespace GrapeCity.DataVisualization.Options
{
    using Chart;
    using System.Collections.Generic;
    public class _BinOption : _Option, IBinOption
    {
        #region output options field
        private List<double> _steps;
        [JsonConverter(typeof(_ArrayConverter),true,"number",false)]
        public List<double> steps
        {
            get
            { 
                return _steps;
            }
            set
            {
                if(value==null)
                {
                    _steps=value;
                }
                else if(!object.ReferenceEquals(_steps,value))
                {
                    _steps=value;
                }
            }
        }
        #endregion
        public _BinOption(System.Text.Json.JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _steps=null;
            if(option != null)
    		{
    			OptionSerializer.deserialize<_BinOption>(this,option);
    		}
    }
    }
}
