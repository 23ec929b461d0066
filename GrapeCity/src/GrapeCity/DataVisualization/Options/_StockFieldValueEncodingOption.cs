/*
 * Describes a value encoding that ties a stock field set to an optional aggregate and a flag for
 * excluding nulls. type returns the same interface name for every instance, whatever it holds. The
 * constructor sets field and aggregate to null and excludeNulls to false. When JSON is given, it
 * then lets OptionSerializer.deserialize fill this instance, with field read through
 * _OptionConverter using "_StockFieldOption".
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _StockFieldValueEncodingOption : _ValueEncodingOption, IStockFieldValueEncodingOption
    {

					
		public override String type 
		{
			get { return "IStockFieldValueEncodingOption"; }			
		}

		private IStockFieldOption _field;
		[JsonConverter(typeof(_OptionConverter),false, "_StockFieldOption")]
		public IStockFieldOption field 
		{
			get { return _field; }
			set { if(_field != value)
					_field = value; }
		}

		/// <summary>
		/// Nullable, so an unset aggregate (null) stays distinct from every Aggregate value.
		/// </summary>
		private Aggregate? _aggregate;
		[JsonConverter(typeof(_EnumConverter),true, typeof(Aggregate))]
		public Aggregate? aggregate 
		{
			get { return _aggregate; }
			set { if(_aggregate != value)
					_aggregate = value; }
		}

		private bool _excludeNulls;
		[JsonConverter(typeof(_BooleanConverter),true,false)]
		public bool excludeNulls 
		{
			get { return _excludeNulls; }
			set { if(_excludeNulls != value)
					_excludeNulls = value; }
		}


        public _StockFieldValueEncodingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _field = null;
            _aggregate = null;
            _excludeNulls = false;
			
            if (null != option) {
                OptionSerializer.deserialize<_StockFieldValueEncodingOption>(this, (JsonElement)option);
            }
        }
    }
}
