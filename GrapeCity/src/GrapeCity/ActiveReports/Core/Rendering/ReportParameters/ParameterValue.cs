using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Represents 1 value entry and its display text as would occur in case of dropdown for multivalue or single value
	/// </summary>
	public sealed class ParameterValue
	{
		/// <summary>
		/// Holds a single value together with its display label, for a single-value or multi-value
		/// parameter.
		/// </summary>
		private object _value;
		/// <summary>
		/// Parameter Value
		/// </summary>
		public object Value
		{
			get => _value;
			set
			{
				if (_parameter != null)
				{
					// Set state modified, if value of parameter changed later.
					var modified = false;
					if (value != null)
					{
						// The new value is stored in its converted form. The != compares object
						// references, so a boxed value that is equal but converted again still
						// counts as modified and starts validation.
						var convertResult = Parameter.ConvertValueToDataType(_parameter,
							value, out var isNull);

						if (convertResult != _value)
						{
							modified = true;
						}
						_value = convertResult;
					}
					else
					{
						if (_value != null)
						{
							modified = true;
						}
						_value = null;
					}
					if (modified)
					{
						// The owning parameter is validated again only when the value actually
						// changed, so repeated assignments of null cost nothing.
						_parameter.Validate();
					}
				}
				else
				{
					// Without an owning parameter the value is kept as given, with no conversion
					// and no validation.
					_value = value;
				}
			}
		}

		private string _label;

		/// <summary>
		/// Gets or sets the display value in the dropdown of paramater value
		/// </summary>
		public string Label
		{
			get
			{
				// With no explicit label, the label is built from the value and the parameter's
				// display format each time it is read.
				return string.IsNullOrEmpty(_label) ? ParameterValueHelpers.ConvertLabel(_value, _parameter?.DisplayFormat) : _label;
			}
			set
			{
				_label = value;
			}
		}

		internal bool HasLabel
		{
			get
			{
				return !string.IsNullOrEmpty(_label);
			}
		}

		internal Parameter Parameter
		{
			set { _parameter = value; }
		}

		private Parameter _parameter;

		/// <summary>
		/// ctor
		/// </summary>
		public ParameterValue()
		{ }

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="p"></param>
		public ParameterValue(ParameterValue p)
		{
			_parameter = p._parameter;
			// Assigned through the setter, so the value is converted and may start validation of
			// the shared parameter.
			Value = p.Value;
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="p"></param>
		public ParameterValue(Parameter p)
		{
			if (p != null)
			{
				// Do not allow to specify values in constructor for multiselect parameters
				// ,if we have 1 Value - defult is it
				// Better to add them later in clear order
				if (!p.MultiValue)
				{
					// A single-value parameter with exactly one value gives that value as the
					// default; multi-value parameters start out empty.
					if (p.Values?.Count == 1)
					{
						_value = p.Values[0].Value;
					}
				}
			}

			_parameter = p;
		}

		internal ParameterValue(Parameter parameter, object value, string label)
		{
			_parameter = parameter;

			_value = Parameter.ConvertValueToDataType(_parameter, value, out bool _);
			_label = label;
		}

		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current System.Object.</param>
		/// <returns> true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			if (obj is ParameterValue pv2)
			{
				// Equality and the hash code look only at Value and ignore Label, so two entries
				// with different labels count as equal.
				return Equals(Value, pv2.Value);
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		public override int GetHashCode()
		{
			return _value != null ? _value.GetHashCode() : 0;
		}
	}
}
