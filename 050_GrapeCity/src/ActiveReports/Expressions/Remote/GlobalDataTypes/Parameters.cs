using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using ReportParameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// Represents the current value or values for a report's parameters.
	/// Provides a convenient way to access parameter values by name or ordinal index.
	/// </summary>
	[Serializable]
	public sealed class Parameters: ICollection<Parameter>
	{
		/// <summary>
		/// Once this is filled, by serialization or by the first AllParameters read, every lookup
		/// goes through it and the live collection is no longer read.
		/// </summary>
		private IDictionary<string, Parameter> _serializedParams;
		[NonSerialized]
		private readonly ParameterCollection _parameters;
		/// <summary>
		/// Caches the placeholders for parameters that have no value, so repeated lookups return
		/// the same instance.
		/// </summary>
		private readonly HybridDictionary _emptyParameterValues;

		/// <summary>
		/// Default constructor for the Parameters class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Parameters()
		{
			_emptyParameterValues = new HybridDictionary();
		}

		/// <summary>Constructs an instance of <see cref="Parameters" />.</summary>
		/// <param name="parameters">Source parameter collection.</param>
		public Parameters(ParameterCollection parameters)
		{
			_parameters = parameters;
			_emptyParameterValues = new HybridDictionary(_parameters?.Count ?? 0);
		}

		/// <summary>
		/// Gets the <see cref="Parameter"/> object by name.
		/// </summary>
		/// <value>Object with the specified name.</value>
		public Parameter this[object key]
		{
			get
			{
				// A key that is not a string throws InvalidCastException here.
				var name = (string)key;
				if (name == null)
					return null;
				if (_serializedParams != null)
					return _serializedParams[name];
				return _parameters != null ? ConvertParameter(_parameters[name]) : null;
			}
		}

		/// <summary>
		/// Provides an array of "Parameter" instances to represent the ActiveReports Parameters collection in the report.
		/// </summary>
		[DataMember]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ICollection<Parameter> AllParameters
		{
			// Built on first read, so the values converted at that point are frozen for every
			// later lookup.
			get => (_serializedParams ?? (_serializedParams = ToList().ToDictionary(p => p.Name, p => p))).Values;
			// Duplicate or null parameter names throw from ToDictionary.
			set => _serializedParams = value.ToDictionary(p => p.Name, p => p);
		}

		private Parameter ConvertParameter(ReportParameter p)
		{
			if (p == null)
				return null;
			// Multi-value parameters are checked first, so their CurrentValue is never consulted.
			if (p.MultiValue)
				return new MultiValueParameter
				{
					Name = p.Name,
					Value = p.ValuesArray,
					Label = p.LabelsArray,
					Prompt = p.Prompt,
				};
			if (p.CurrentValue != null)
				return new Parameter
				{
					Name = p.Name,
					Value = p.CurrentValue,
					Label = p.HasLabel ? p.Label : null,
					Prompt = p.Prompt,
				};
			// Only parameters without a value are cached; parameters with values get a fresh
			// object on every call.
			if (_emptyParameterValues[p.Name] is Parameter pr)
				return pr;
			return (Parameter)(_emptyParameterValues[p.Name] = new Parameter
			{
				Name = p.Name,
				Prompt = p.Prompt,
			});
		}

		private ICollection<Parameter> ToList()
		{
			if (_serializedParams != null)
				return _serializedParams.Values;

			if (_parameters == null)
				return Array.Empty<Parameter>();

			var result = new List<Parameter>(_parameters.Count);
			// Each enumeration converts again, so Contains on a non-cached parameter compares
			// against new instances.
			foreach (ReportParameter p in _parameters)
				result.Add(ConvertParameter(p));
			return result;
		}

		/// <summary>Not supported; the collection is read-only.</summary>
		public void Add(Parameter item) => throw new NotSupportedException();

		/// <summary>Not supported; the collection is read-only.</summary>
		public void Clear() => throw new NotSupportedException();

		/// <summary>Determines whether the collection contains the specified parameter.</summary>
		public bool Contains(Parameter item) => ToList().Contains(item);

		/// <summary>Copies the parameters to an array.</summary>
		public void CopyTo(Parameter[] array, int arrayIndex) => ToList().CopyTo(array, arrayIndex);

		/// <summary>Not supported; the collection is read-only.</summary>
		public bool Remove(Parameter item) => throw new NotSupportedException();

		/// <summary>Gets the number of parameters.</summary>
		public int Count => _parameters?.Count ?? _serializedParams?.Count ?? 0;

		/// <summary>Gets a value indicating that the collection is read-only.</summary>
		public bool IsReadOnly => true;

		IEnumerator<Parameter> IEnumerable<Parameter>.GetEnumerator() => ToList().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => ToList().GetEnumerator();
	}
}
