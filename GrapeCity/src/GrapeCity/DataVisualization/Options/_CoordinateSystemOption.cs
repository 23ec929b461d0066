/*
 * Describes a coordinate system by a list of plot names and a layout mode string, filled either
 * from a JSON element in the constructor or through the setters.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options {
  public class _CoordinateSystemOption : _Option, ICoordinateSystemOption {
    private List<string> _plots;
    private string _layoutMode;
    [JsonConverter(typeof(_NameArrayOptionConverter), new object[] {
      true
    })]
    [Validator(typeof(_NameArrayOptionValidator), new object[] {
      false
    })]
    public List<string> plots {
      get {
        return this._plots;
      }
      set {
        // The list passes through validate first. The comparison is by reference, so a different
        // list with equal contents still replaces the stored one.
        value = this.validate<List<String>>(value);
        if (this._plots == value) {
          return ;
        }
        this._plots = value;
      }
    }
    [JsonConverter(typeof(_StringConverter), new object[] {
      true
    })]
    public string layoutMode {
      get {
        return this._layoutMode;
      }
      set {
        if (this._layoutMode == value) {
          return ;
        }
        this._layoutMode = value;
      }
    }
    public _CoordinateSystemOption(System.Nullable<JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
      // Plots start as an empty list rather than null, so the list can be enumerated when no JSON
      // is given, while layoutMode stays null.
      this._plots = (new List<string>());
      this._layoutMode = null;
      if (option != null) {
        OptionSerializer.deserialize<_CoordinateSystemOption>(this, option, null);
      }
    }
  }
}
