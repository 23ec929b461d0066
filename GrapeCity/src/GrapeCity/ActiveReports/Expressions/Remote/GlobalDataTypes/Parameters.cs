/*
 * Presents a report's parameters to expressions as a read-only collection of Parameter objects,
 * backed either by a live ParameterCollection or by a name-keyed snapshot. Reads through the
 * indexer and ToList use the snapshot once it exists; otherwise each live parameter is converted
 * on demand by ConvertParameter. AllParameters is the serialized member: reading it builds the
 * snapshot from the converted live parameters, and assigning it replaces the snapshot. Add, Clear
 * and Remove throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
    [Serializable]
    public sealed class Parameters : ICollection<Parameter>
    {
        /// <summary>
        /// Filled by AllParameters; once non-null it takes precedence over _parameters for the
        /// indexer and enumeration.
        /// </summary>
        private IDictionary<string, Parameter> _serializedParams;
        /// <summary>
        /// Not serialized, so after deserialization lookups come only from _serializedParams.
        /// </summary>
        [NonSerialized] private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection _parameters;
        /// <summary>
        /// Per-name cache of placeholder Parameters for parameters with no current value, so
        /// repeated conversions of the same empty parameter return one instance.
        /// </summary>
        private readonly System.Collections.Specialized.HybridDictionary _emptyParameterValues;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Parameters()
        {
            _emptyParameterValues = new System.Collections.Specialized.HybridDictionary();
        }

        public Parameters(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection parameters)
        {
            _parameters = parameters;
            _emptyParameterValues = new System.Collections.Specialized.HybridDictionary(_parameters?.Count ?? 0);
        }

        public Parameter this[object key]
        {
            get
            {
                // A non-string key throws InvalidCastException here, and a name missing from the
                // snapshot dictionary throws KeyNotFoundException.
                var name = (string)key;
                if (name == null)
                    return null;
                if (_serializedParams != null)
                    return _serializedParams[name];
                if (_parameters != null)
                    return ConvertParameter(_parameters[name]);
                return null;
            }
        }

        [DataMember]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICollection<Parameter> AllParameters
        {
            // The first read stores Parameter objects converted at that moment; ToDictionary
            // throws ArgumentException if two parameters share a name.
            get { return (_serializedParams ?? (_serializedParams = ToList().ToDictionary(a => a.Name, a => a))).Values; }
            set { _serializedParams = value.ToDictionary(a => a.Name, a => a); }
        }

        private Parameter ConvertParameter(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter a)
        {
            if (a == null)
                return null;

            // Multi-value parameters always become MultiValueParameter carrying the value and
            // label arrays, whether or not a current value exists.
            if (a.MultiValue)
            {
                return new MultiValueParameter
                {
                    Name = a.Name,
                    Value = a.ValuesArray,
                    Label = a.LabelsArray,
                    Prompt = a.Prompt,
                };
            }

            // A label is copied only when the source reports HasLabel, otherwise it stays null.
            if (a.CurrentValue != null)
                return new Parameter
                {
                    Name = a.Name,
                    Value = a.CurrentValue,
                    Label = a.HasLabel ? a.Label : null,
                    Prompt = a.Prompt,
                };            

            // No current value: the first call stores a placeholder with just Name and Prompt, and
            // later calls return that same object.
            return (_emptyParameterValues[a.Name] as Parameter) ?? 
                (Parameter)(_emptyParameterValues[a.Name] = new Parameter { Name = a.Name, Prompt = a.Prompt });
        }

        private ICollection<Parameter> ToList()
        {
            if (_serializedParams != null)
                return _serializedParams.Values;
            if (_parameters == null)
                return new Parameter[0];
            // Each call builds new converted objects, apart from cached placeholders, so identity
            // differs between enumerations.
            IList<Parameter> parameters = new List<Parameter>(_parameters.Count);
            foreach (var parameter in _parameters)
            {
                parameters.Add(ConvertParameter(parameter));
            }
            return parameters;
        }


        public void Add(Parameter item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(Parameter item)
        {
            // The result depends on how Parameter defines equality, since the candidates are
            // usually freshly converted objects.
            return ToList().Contains(item);
        }

        public void CopyTo(Parameter[] array, int arrayIndex)
        {
            ToList().CopyTo(array, arrayIndex);
        }

        public bool Remove(Parameter item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Prefers the live collection's size, then the snapshot's, and is 0 when neither exists.
        /// </summary>
        public int Count => _parameters?.Count ?? _serializedParams?.Count ?? 0;

        public bool IsReadOnly => true;

        IEnumerator<Parameter> IEnumerable<Parameter>.GetEnumerator()
        {
            return ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Parameter>)this).GetEnumerator();
        }
    }
}
