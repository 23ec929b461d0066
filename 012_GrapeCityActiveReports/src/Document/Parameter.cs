using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides information about a report parameter as it is known to the viewer.
	/// </summary>
	public sealed class Parameter
	{
		/// <summary>
		/// Every property delegates to this object. The wrapper holds no state of its own, so
		/// writes go straight to the underlying parameter.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter _internalParameter;

		/// <summary>
		/// Gets the internal parameter object.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter InternalParameter 
		{
			get { return _internalParameter; }
		}

		internal Parameter(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter internalParameter)
		{
			// A wrapper around null is never created, so members can use the field without checks.
			_internalParameter = internalParameter ?? throw new ArgumentNullException(nameof(internalParameter));
		}

		#region Properties
		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public string Name
		{
			get { return _internalParameter.Name; }
		}

		/// <summary>
		/// Gets the prompt displayed when accepting a value for the parameter.
		/// </summary>
		public string Prompt
		{
			get { return _internalParameter.Prompt; }
		}

		/// <summary>
		/// Determines whether the parameter is hidden when prompting for a value.
		/// </summary>
		public bool Hidden
		{
			get { return _internalParameter.Hidden; }
		}

		/// <summary>
		/// Determines whether a null is allowed as the value for the parameter.
		/// </summary>
		public bool Nullable
		{
			get { return _internalParameter.Nullable; }
		}

		/// <summary>
		/// Determines whether the parameter can accept multiple values.
		/// </summary>
		public bool MultiValue
		{
			get { return _internalParameter.MultiValue; }
		}

		/// <summary>
		/// Determines whether a blank value is allowed as the value for the parameter.
		/// </summary>
		public bool AllowBlank
		{
			get { return _internalParameter.AllowBlank; }
		}

		/// <summary>
		/// Determines whether time information should be discarded for parameters of <see cref="ParameterType.DateTime"/> type.
		/// </summary>
		public bool DateOnly
		{
			get { return _internalParameter.DateOnly; }
		}

		/// <summary>
		/// Determines whether pressing ENTER in the parameter text box creates a new line or triggers the default button.
		/// </summary>
		public bool Multiline
		{
			get { return _internalParameter.Multiline; }
		}

		/// <summary>
		/// Determines whether the parameter is used by the query generating report data.
		/// </summary>
		public bool QueryParameter
		{
			get { return _internalParameter.QueryParameter; }
		}

		/// <summary>
		/// Gets the format used when converting the value to string (regardless of data type).
		/// </summary>
		public string DisplayFormat
		{
			get { return _internalParameter.DisplayFormat; }
		}

		/// <summary>
		/// Gets the custom error message defined in the report.
		/// </summary>
		public string ErrorMessage
		{
			get { return _internalParameter.ErrorMessage; }
		}

		/// <summary>
		/// This parameter is obsolete and not used. It is subject to be removed in the next versions.
		/// </summary>
		public bool PromptUser
		{
			// The value is still passed through so that existing callers keep getting it.
			get { return _internalParameter.PromptUser; }
		}

		/// <summary>
		/// Gets or sets the label to display for the parameter.
		/// </summary>
		public string Label
		{
			get { return _internalParameter.Label; }
			set { _internalParameter.Label = value; }
		}

		/// <summary>
		/// Gets the expected data type of the parameter.
		/// </summary>
		public ParameterType DataType
		{
			get
			{
				// Any internal type not listed here, including new ones, is reported as String.
				switch (_internalParameter.DataType)
				{
					case Core.Rendering.ReportParameters.ParameterType.Boolean:
						return ParameterType.Boolean;
					case Core.Rendering.ReportParameters.ParameterType.DateTime:
						return ParameterType.DateTime;
					case Core.Rendering.ReportParameters.ParameterType.Integer:
						return ParameterType.Integer;
					case Core.Rendering.ReportParameters.ParameterType.Float:
						return ParameterType.Float;
					default:
						return ParameterType.String;
				}
			}
		}

		/// <summary>
		/// Gets the state of the parameter (used during parameter input workflow).
		/// </summary>
		public ParameterState State
		{
			get
			{
				// Any internal state not listed here is reported as DynamicValuesUnavailable.
				switch (_internalParameter.State)
				{
					case Core.Rendering.ReportParameters.ParameterState.HasValidValue:
						return ParameterState.HasValidValue;
					case Core.Rendering.ReportParameters.ParameterState.MissingValidValue:
						return ParameterState.MissingValidValue;
					case Core.Rendering.ReportParameters.ParameterState.HasOutstandingDependencies:
						return ParameterState.HasOutstandingDependencies;
					default:
						return ParameterState.DynamicValuesUnavailable;
				}
			}
		}

		/// <summary>
		/// Gets the validation information about the parameter (used during parameter input workflow).
		/// </summary>
		public ParameterValidationError ValidationState
		{
			get { return _internalParameter.ValidationState; }
		}

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public object CurrentValue
		{
			get { return _internalParameter.CurrentValue; }
			set { _internalParameter.CurrentValue = value; }
		}

		/// <summary>
		/// Gets the list of all allowed values for the parameter as defined in the report.
		/// </summary>
		public ParameterValueCollection ValidValues
		{
			// Each get builds a new wrapper over the same internal collection. Compare contents,
			// not the references.
			get { return new ParameterValueCollection(_internalParameter.ValidValues); }
		}

		/// <summary>
		/// Gets the default values of the parameter as defined in the report.
		/// </summary>
		public ParameterValueCollection DefaultValues
		{
			get { return new ParameterValueCollection(_internalParameter.DefaultValues); }
		}

		/// <summary>
		/// Gets the values of the parameter (that may be computed at runtime).
		/// </summary>
		public ParameterValueCollection Values
		{
			// These are live values. Refresh or AddValue change what a wrapper obtained earlier
			// will show.
			get { return new ParameterValueCollection(_internalParameter.Values); } 
		}

		/// <summary>
		/// Gets parameters whose values depend on values of this parameter.
		/// </summary>
		public ParameterCollection DependentParameters
		{
			get { return new ParameterCollection(_internalParameter.DependentParameters); }
		}

		#endregion
		/// <summary>
		/// Refreshes parameter values (and state) based on dependencies (as defined in the report).
		/// </summary>
		public void Refresh()
		{
			// Call this after dependencies change, so that Values and State reflect the current
			// inputs.
			_internalParameter.RefreshParameterValues();
		}

		internal void AddValue(object value, string label)
		{
			// Appends one value with its label and does not check for duplicates or against
			// MultiValue.
			var pv = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue();
			pv.Value = value;
			pv.Label = label;
			_internalParameter.Values.Add(pv);
		}
	}

	/// <summary>
	/// Represents a collection of <see cref="Parameter"/> objects.
	/// </summary>
	public sealed class ParameterCollection : System.Collections.Generic.IList<Parameter>
	{
		/// <summary>
		/// A live view: it holds no list of its own, and every change goes to the internal
		/// collection.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection _internalCollection;

		internal ParameterCollection(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection internalCollection)
		{
			_internalCollection = internalCollection ?? throw new ArgumentNullException(nameof(internalCollection));
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the parameter to get or set.</param>
		public Parameter this[int index]
		{
			get
			{
				// A new wrapper is created on every access, so reading the same index twice gives
				// two different objects.
				return new Parameter(_internalCollection[index]);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException(nameof(value));
				}

				_internalCollection[index] = value.InternalParameter;
			}
		}

		/// <summary>
		/// Gets a parameter from the collection by name, or null if no parameter is found.
		/// </summary>
		/// <param name="name">The name of the parameter to find.</param>
		public Parameter this[string name]
		{
			get
			{
				// The internal collection may return null for an unknown name. That is passed on
				// as null, with no exception.
				var ip = _internalCollection[name];
				if (ip == null)
				{
					return null;
				}

				return new Parameter(ip);
			}
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get { return _internalCollection.Count; }
		}

		/// <summary>
		/// Determines whether a parameter with the specified name resides in the collection.
		/// </summary>
		/// <param name="name">The name of the parameter whose membership is checked.</param>
		public bool Contains(string name)
		{
			return _internalCollection.Contains(name);
		}

		/// <summary>
		/// Determines whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			// Always false, because every mutator writes through.
			get { return false; }
		}

		/// <summary>
		/// Adds a parameter to the end of the collection.
		/// </summary>
		/// <param name="item">The parameter to be added at the end of the collection.</param>
		public void Add(Parameter item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			_internalCollection.Add(item.InternalParameter);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
		{
			_internalCollection.Clear();
		}

		/// <summary>
		/// Determines whether a parameter resides in the collection.
		/// </summary>
		/// <param name="item">The parameter whose membership is checked.</param>
		public bool Contains(Parameter item)
		{
			if (item == null)
			{
				return false;
			}

			// Membership is tested by name, not by instance, so a different parameter with the
			// same name counts as contained. IndexOf and Remove, by contrast, compare instances.
			return _internalCollection.Contains(item.Name);
		}

		/// <summary>
		/// Copies the parameters of the collection to an array, starting at a specified index within the array.
		/// </summary>
		/// <param name="array">The target array to copy the parameters to from the collection.</param>
		/// <param name="arrayIndex">The zero-based index in array where copying begins.</param>
		public void CopyTo(Parameter[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new System.ArgumentNullException(nameof(array));
			}

			// Neither arrayIndex nor the array length is checked up front. An array that is too
			// small fails partway, after some elements have been copied.
			for (int i = 0; i < Count; i++)
			{
				array[arrayIndex + i] = this[i];
			}
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public System.Collections.Generic.IEnumerator<Parameter> GetEnumerator()
		{
			// Each enumeration yields fresh wrappers.
			foreach (var ip in _internalCollection)
			{
				yield return new Parameter(ip);
			}
		}

		/// <summary>
		/// Determines the index of a specific parameter in the collection, or -1 if the parameter is not in the collection.
		/// </summary>
		/// <param name="item">The parameter to locate in the collection.</param>
		public int IndexOf(Parameter item)
		{
			if (item == null)
			{
				return -1;
			}

			return _internalCollection.IndexOf(item.InternalParameter);
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which a parameter should be inserted.</param>
		/// <param name="item">The parameter to insert into the collection.</param>
		public void Insert(int index, Parameter item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			_internalCollection.Insert(index, item.InternalParameter);
		}

		/// <summary>
		/// Removes the first occurrence of a specific parameter from the collection.
		/// </summary>
		/// <param name="item">The parameter to remove from the collection.</param>
		public bool Remove(Parameter item)
		{
			if (item == null)
			{
				return false;
			}

			return _internalCollection.Remove(item.InternalParameter);
		}

		/// <summary>
		/// Removes the element at the specified index from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the parameter to remove.</param>
		public void RemoveAt(int index)
		{
			_internalCollection.RemoveAt(index);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>
	/// Defines a report parameter value that allows for a label for the value that is more user-friendly.
	/// </summary>
	public sealed class ParameterValue
	{
		/// <summary>
		/// The value that is actually read and written. This wrapper only forwards to it.
		/// </summary>
		internal GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue InternalValue { get; }

		/// <summary>
		/// A null internalValue is accepted here and fails later, on first access.
		/// </summary>
		internal ParameterValue(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue internalValue)
		{
			this.InternalValue = internalValue;
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ParameterValue()
		{
			this.InternalValue = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue();
		}

		/// <summary>
		/// Constructor that sets the parameter for the new value.
		/// </summary>
		public ParameterValue(Parameter parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException(nameof(parameter));
			}
			// Binds the new value to the given parameter.
			this.InternalValue = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue(parameter.InternalParameter);
		}

		/// <summary>Gets the value of the parameter.</summary>
		public object Value
		{
			get => this.InternalValue.Value;
			set => this.InternalValue.Value = value;
		}

		/// <summary>Gets the label for the value of the parameter.</summary>
		public string Label
		{
			get => this.InternalValue.Label;
			set => this.InternalValue.Label = value;
		}

		/// <summary>Returns value string</summary>
		public override string ToString() => this.InternalValue.Value?.ToString() ?? string.Empty;
	}
}
