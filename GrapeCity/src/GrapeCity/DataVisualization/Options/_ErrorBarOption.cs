/*
 * Holds the settings for an error-bar chart overlay. The constructor first assigns every default
 * and then, if a JSON element is given, lets OptionSerializer overwrite those defaults from it.
 * Each property is a plain getter and setter over a private field. Most setters return early when
 * the incoming value equals the current one. The attributes on each property pick the converter
 * used for that property when serializing.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options {
  public class _ErrorBarOption : _OverlayOption, IErrorBarOption, IOverlayOption, IOption {
    private double? _value;
    private ErrorBarErrorType _errorType;
    private ErrorBarDirection _direction;
    private IOverlayStyleOption _style;
    private string _label;
    private bool _endCap;
    private ErrorBarOrientation _orientation;
    private List<string> _field;
    private DetailLevel _detailLevel;
    private List<DataValueType> _detailKey;
    private Aggregate _aggregate;
    private string _errorField;
    private List<IErrorValueOption> _errorValues;

    /// <summary>
    /// The base constructor gets null instead of the option, so only this constructor reads the
    /// JSON. That read runs after the defaults below are set; doing it earlier would let the
    /// defaults wipe out the deserialized values.
    /// </summary>
    public _ErrorBarOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode) {
      this.__type = "ErrorBar";
      // An empty nullable, so no explicit error value exists until one is assigned.
      this._value = new double?();
      this._errorType = ErrorBarErrorType.StandardError;
      this._direction = ErrorBarDirection.Both;
      this._style = null;
      this._label = null;
      this._endCap = true;
      this._orientation = ErrorBarOrientation.Auto;
      this._field = null;
      this._detailLevel = DetailLevel.Total;
      this._detailKey = null;
      this._aggregate = Aggregate.List;
      this._errorField = null;
      this._errorValues = null;
      if (!option.HasValue)
        return;
      OptionSerializer.deserialize<_ErrorBarOption>(this, option, null);
    }

    [JsonConverter(typeof (_StringConverter), new Object[] {true})]
    public override string type {
      get {
        return this.__type;
      }
      // The empty setter drops any assignment, including one coming from deserialization, so the
      // type cannot change.
      set {
      }
    }

    [JsonConverter(typeof (_ArrayOptionConverter), new Object[] {false, "_ErrorValueOption"})]
    public List<IErrorValueOption> errorValues {
      get {
        return this._errorValues;
      }
      set {
        // Null is ignored here, so once a list is stored it cannot be cleared back to null through
        // this property. Equality is by reference, so passing the stored list again does nothing.
        if (value == null || this._errorValues == value)
          return;
        this._errorValues = value;
      }
    }

    [JsonConverter(typeof (_StringConverter), new Object[] {true})]
    public string errorField {
      get {
        return this._errorField;
      }
      set {
        if (this._errorField == value)
          return;
        this._errorField = value;
      }
    }

    [JsonConverter(typeof (_EnumConverter), new Object[] {true, typeof (Aggregate), Aggregate.List})]
    public Aggregate aggregate {
      get {
        return this._aggregate;
      }
      set {
        if (this._aggregate == value)
          return;
        this._aggregate = value;
      }
    }

    [JsonConverter(typeof (_DataValueTypesConverter), new Object[] {true})]
    public List<DataValueType> detailKey {
      get {
        return this._detailKey;
      }
      set {
        // List comparison is by reference: a different list with the same items still replaces the
        // stored one.
        if (this._detailKey == value)
          return;
        this._detailKey = value;
      }
    }

    [JsonConverter(typeof (_EnumConverter), new Object[] {true, typeof (DetailLevel), DetailLevel.Total})]
    public DetailLevel detailLevel {
      get {
        return this._detailLevel;
      }
      set {
        if (this._detailLevel == value)
          return;
        this._detailLevel = value;
      }
    }

    [JsonConverter(typeof (_FieldNameConverter), new Object[] {true})]
    public List<string> field {
      get {
        return this._field;
      }
      set {
        if (this._field == value)
          return;
        this._field = value;
      }
    }

    [JsonConverter(typeof (_EnumConverter), new Object[] {true, typeof (ErrorBarOrientation), ErrorBarOrientation.Auto})]
    public ErrorBarOrientation orientation {
      get {
        return this._orientation;
      }
      set {
        if (this._orientation == value)
          return;
        this._orientation = value;
      }
    }

    [JsonConverter(typeof (_BooleanConverter), new Object[] {true, true})]
    public bool endCap {
      get {
        return this._endCap;
      }
      set {
        if (this._endCap == value)
          return;
        this._endCap = value;
      }
    }

    [JsonConverter(typeof (_StringConverter), new Object[] {true})]
    public string label {
      get {
        return this._label;
      }
      set {
        // String inequality compares contents, so assigning an equal string leaves the field
        // untouched. Null is accepted and clears the label.
        if (!(this._label != value))
          return;
        this._label = value;
      }
    }

    [JsonConverter(typeof (_OptionConverter), new Object[] {false, "_OverlayStyleOption"})]
    public IOverlayStyleOption style {
      get {
        return this._style;
      }
      set {
        if (this._style == value)
          return;
        // A non-null value is stored as given. A null value is swapped for a fresh default style
        // object, so assigning null never leaves the field null.
        if (value != null) {
          this._style = value;
        } else {
          value = new _OverlayStyleOption();
          if (this._style == value)
            return;
          this._style = value;
        }
      }
    }

    [JsonConverter(typeof (_EnumConverter), new Object[] {true, typeof (ErrorBarErrorType), ErrorBarErrorType.StandardError})]
    public ErrorBarErrorType errorType {
      get {
        return this._errorType;
      }
      set {
        if (this._errorType == value)
          return;
        this._errorType = value;
      }
    }

    [JsonConverter(typeof (_EnumConverter), new Object[] {true, typeof (ErrorBarDirection), ErrorBarDirection.Both})]
    public ErrorBarDirection direction {
      get {
        return this._direction;
      }
      set {
        if (this._direction == value)
          return;
        this._direction = value;
      }
    }

    [JsonConverter(typeof (_NumberConverter), new Object[] {true})]
    public double? value {
      get {
        return this._value;
      }
      set {
        // Both values are copied into locals so the nullable comparison below reads each one only
        // once.
        double? nullable1 = this._value;
        double? nullable2 = value;
        // Counts the values as equal only when both are empty, or both hold the same number. For
        // example, going from empty to 0 gives default values of 0 and 0 but different HasValue,
        // so 0 is stored. NaN never equals itself, so assigning NaN always writes the field.
        if (nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() & nullable1.HasValue == nullable2.HasValue)
          return;
        this._value = value;
      }
    }
  }
}
