/*
 * Holds one plugin configuration entry: a name, a type string and an arbitrary arguments option.
 * The constructor fills these from defaults or from a JSON element, and each setter skips the
 * store when the value is unchanged.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options {
  public class _ConfigPluginOption : _Option, IConfigPluginOption {
    private string _name;
    private string _type;
    private IOption _arguments;
    [JsonConverter(typeof(_StringConverter), new object[] {
      true
    })]
    public string name {
      get {
        return this._name;
      }
      set {
        if (this._name == value) {
          return ;
        }
        // Null or empty becomes "Default". The equality check runs before this, so assigning ""
        // while the name is already "Default" still stores the same text.
        if (value == null || value == "") {
          value = "Default";
        }
        this._name = value;
      }
    }
    [Validator(typeof(_StringValidator), new object[] {
      true,
      false,
      false
    })]
    [JsonConverter(typeof(_StringConverter), new object[] {
      true
    })]
    public string type {
      get {
        return this._type;
      }
      set {
        // The value returned by validate, not the raw input, is compared and stored.
        value = this.validate<System.String>(value);
        if (this._type == value) {
          return ;
        }
        this._type = value;
      }
    }
    [JsonConverter(typeof(_OptionConverter), new object[] {
      false,
      "_Option"
    })]
    public IOption arguments {
      get {
        return this._arguments;
      }
      set {
        if (this._arguments == value) {
          return ;
        }
        this._arguments = value;
      }
    }
    public _ConfigPluginOption(System.Nullable<JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
      this._name = "Default";
      this._type = "";
      this._arguments = null;
      // Defaults are set first, so any key missing from the JSON element keeps its default after
      // deserialize.
      if (option != null) {
        OptionSerializer.deserialize<_ConfigPluginOption>(this, option, null);
      }
    }
  }
}
