/*
 * Extends the base content encoding with an optional aggregate enum that stays null until a setter
 * or the constructor's JSON deserialization assigns it.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options {
  public class _ContentEncodingOption : _EncodingOption, IContentEncodingOption {
    private System.Nullable<Aggregate> _aggregate;
    [JsonConverter(typeof(_EnumConverter), new object[] {
      true,
      typeof(Aggregate)
    })]
    public System.Nullable<Aggregate> aggregate {
      get {
        return this._aggregate;
      }
      set {
        if (this._aggregate == value) {
          return ;
        }
        this._aggregate = value;
      }
    }
    public _ContentEncodingOption(System.Nullable<JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
      // Null means no aggregate is chosen, and an absent JSON key leaves it that way.
      this._aggregate = null;
      if (option != null) {
        OptionSerializer.deserialize<_ContentEncodingOption>(this, option, null);
      }
    }
  }
}
