/*
 * Wraps one CSS color string as a color option whose type is fixed, and provides a factory that
 * builds such an option from a raw string.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options {
  public class _CssColorOption : _Option, ICssColorOption {
    private string _color;
    /// <summary>
    /// A null color yields null rather than an option. Any other string goes through the validating
    /// color setter via the object initializer.
    /// </summary>
    public static _CssColorOption _buildColorOption(string color) {
      if (color == null) {
        return null;
      }
      return new _CssColorOption(null) {
        color = color
      };
    }
    /// <summary>
    /// Always reports CssColor, and the empty setter discards any assigned or deserialized type
    /// value.
    /// </summary>
    public ColorOptionType type {
      get {
        return ColorOptionType.CssColor;
      }
      set {
      }
    }
    [JsonConverter(typeof(_StringConverter), new object[] {
      true
    })]
    [Validator(typeof(_StringColorValidator), new object[] {
      true,
      false
    })]
    public string color {
      get {
        return this._color;
      }
      set {
        value = this.validate<System.String>(value);
        if (this._color == value) {
          return ;
        }
        this._color = value;
      }
    }
    public _CssColorOption(System.Nullable<JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
      this._color = null;
      if (option != null) {
        OptionSerializer.deserialize<_CssColorOption>(this, option, null);
      }
    }
  }
}
