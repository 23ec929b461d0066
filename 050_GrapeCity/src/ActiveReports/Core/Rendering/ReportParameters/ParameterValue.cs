using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;


namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
  /// <summary>
  /// Represents one element of the parameter value collection either the valid values or the default value.
  /// </summary>
  public sealed class ParameterValue
  {
    private object _value;
    
    private string _label;

    private Parameter _parameter;

    /// <summary>
    /// Creates new instance of <see cref="ParameterValue"/>
    /// </summary>
    public ParameterValue()
    {
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    public ParameterValue(ParameterValue p)
    {
      // Only the value is copied; the label is not, so the copy's label is formatted from the
      // value.
      _parameter = p._parameter;
      Value = p.Value;
    }

    /// <summary>
    /// Creates new instance of ParameterValue and uses its Value property to initialize the instance.
    /// Value of single value parameter is used.
    /// </summary>
    public ParameterValue(Parameter p)
    {
      if (p != null)
      {
        // Takes the current value only for a single-value parameter with exactly one value;
        // otherwise the value stays null.
        if (!p.MultiValue)
        {
          if (p.Values?.Count == 1)
          {
            _value = p.Values[0].Value;
          }
        }
      }
      _parameter = p;
    }

    internal ParameterValue(Parameter p, object value, string label)
    {
      _parameter = p;
      // The value is converted to the parameter's data type at construction.
      _value = Parameter.ConvertValueToDataType(_parameter, value, out var valueChanged);
      _label = label;
    }

    internal Parameter Parameter
    {
      set
      {
        _parameter = value;
      }
    }

    /// <summary>
    /// Value property contains the actual value of the parameter. 
    /// Depending on the DataType property of the <see cref="Parameter"/> class it might be an integer, double, string, datetime or booelan value etc.
    /// If the Value is not yet set or there is no valid value assigned to the parameter, its value is DBNull
    /// </summary>
    public object Value
    {
      get { return _value; }
      // With an owning parameter, a set converts the value and revalidates the parameter when the
      // result differs. The difference is checked by reference, so a boxed value can trigger
      // validation even when it is equal. Without a parameter the value is stored as given.
      set
      {
        if (_parameter != null)
        {
          bool valueChanged = false;
          if (value != null)
          {
            bool valueModified;
            object newValue = Parameter.ConvertValueToDataType(_parameter, value, out valueModified);
            if (newValue != _value)
              valueChanged = true;
            _value = newValue;
          }
          else
          {
            if (_value != null)
              valueChanged = true;
            _value = null;
          }
          if (valueChanged)
          {
            _parameter.Validate();
          }
        }
        else
        {
          _value = value;
        }
      }
    }

    /// <summary>
    /// Label property contains the label of the parameter. 
    /// The label property is always a string and it is exactly the same what the user sees when the parameter prompt is visible.
    /// Label is a text representation of the Value, this type conversion from a value to the text can be expressed by the DisplayFormat property.
    /// If this property is set to a nulll reference or an empty string it will be set to the value of the converted value property.
    /// </summary>
    public string Label
    {
      get
      {
        // An empty label falls back to the formatted value.
        if (string.IsNullOrEmpty(_label))
        {
          return ParameterValueHelpers.ConvertLabel(_value, _parameter?.DisplayFormat);
        }

        return _label;
      }
      set { _label = value; }
    }

    /// <summary>
    /// Indicates that the ParameterValue holds the label string
    /// </summary>
    internal bool HasLabel
    {
      get { return !string.IsNullOrEmpty(_label); }
    }

    /// <summary>
    /// Equality and the hash code use only the value; the label is ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is ParameterValue)
      {
        var other = obj as ParameterValue;
        return object.Equals(Value, other.Value);
      }
      return false;
    }

    public override int GetHashCode()
    {
      if (Value != null)
      {
        return Value.GetHashCode();
      }
      return 0;
    }
  }
}
