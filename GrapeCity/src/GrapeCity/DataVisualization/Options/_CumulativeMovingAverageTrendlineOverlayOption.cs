/*
 * Configures a cumulative moving average trendline overlay: the base trendline options plus an
 * optional numeric period. The constructor pins the overlay's type name.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options {
  public class _CumulativeMovingAverageTrendlineOverlayOption : _TrendlineOverlayOption, ICumulativeMovingAverageTrendlineOverlayOption {
    private System.Nullable<double> _period;
    [JsonConverter(typeof(_StringConverter), new object[] {
      true
    })]
    public override string type {
      get {
        return __type;
      }
      set {
      }
    }
    [Validator(typeof(_NumberValidator), new object[] {
      true,
      null,
      null,
      false,
      true
    })]
    [JsonConverter(typeof(_NumberConverter), new object[] {
      true,
      null,
      true
    })]
    public System.Nullable<double> period {
      get {
        return this._period;
      }
      set {
        // The validator's result is what gets compared and stored.
        value = this.validate<System.Nullable<System.Double>>(value);
        if (this._period == value) {
          return ;
        }
        this._period = value;
      }
    }
    public _CumulativeMovingAverageTrendlineOverlayOption(System.Nullable<JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
      // __type and period are set before deserialize runs, so the type is already in place and
      // period stays null unless the JSON element supplies it.
      __type = "CumulativeMovingAverageTrendline";
      this._period = null;
      if (option != null) {
        OptionSerializer.deserialize<_CumulativeMovingAverageTrendlineOverlayOption>(this, option, null);
      }
    }
  }
}
