/*
 * Declares a minimal parameter contract of a name and a value, and a collection contract that
 * accepts parameters and can be enumerated. The sealed class holds one name/value pair in two
 * private fields. Its public constructor rejects a null or empty name, but the property setters
 * and the hidden parameterless constructor leave the name unchecked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data
{
    public interface IDataParameter
    {
        string ParameterName { get; set; }
        object Value { get; set; }
    }

    public interface IDataParameterCollection : IEnumerable
    {
        /// <summary>
        /// The meaning of the returned int is left to each implementer.
        /// </summary>
        int Add(IDataParameter parameter);
    }
}

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataProviders
{
    public sealed class DataParameter : IDataParameter
    {
        private string _parameterName;
        private object _value;

        /// <summary>
        /// Hidden from editor completion, yet still public, so it can be called and leaves both
        /// fields at their defaults.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public DataParameter()
        {
        }

        public DataParameter(string parameterName, object value)
        {
            // Only this constructor validates the name, and an empty string also raises
            // ArgumentNullException.
            if (string.IsNullOrEmpty(parameterName))
                throw new ArgumentNullException(nameof(parameterName));

            _parameterName = parameterName;
            _value = value;
        }

        public string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
