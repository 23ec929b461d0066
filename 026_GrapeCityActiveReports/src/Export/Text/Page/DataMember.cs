/*
 * Immutable tree node for exported report data. A Field holds a name and value, and an Object or
 * Collection holds child members; instances are created only through the static factories.
 * Children are kept as the sequence passed in, so a lazy sequence is evaluated again on every
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    public class DataMember
    {
        public static IEnumerable<DataMember> Empty = Enumerable.Empty<DataMember>();

        DataType _type;

        string _name;

        object _value;

        IEnumerable<DataMember> _children;

        DataMember(string name, DataType type, IEnumerable<DataMember> children)
        {
            _type = type;
            _children = children;
            _name = name;
        }

        DataMember(string name, object value)
        {
            _type = DataType.Field;
            _name = name;
            _value = value;
            // Fields share the static empty sequence, so their Children is never null.
            _children = Empty;
        }

        public DataType Type => _type;


        public string Name => _name;


        public object Value => _value;


        public IEnumerable<DataMember> Children => _children;

        public static DataMember Object(IEnumerable<DataMember> fields) => new DataMember(null, DataType.Object, fields);

        public static DataMember Object(string name, IEnumerable<DataMember> fields) => new DataMember(name, DataType.Object, fields);

        public static DataMember Field(string name, object value) => new DataMember(name, value);

        public static DataMember Collection(string name, IEnumerable<DataMember> children) =>
            new DataMember(name, DataType.Collection, children);

        /// <summary>
        /// Fields print as, e.g., "[Field] Qty : 3", with "null" for a missing name or value; other
        /// kinds fall back to the type name.
        /// </summary>
        public override string ToString()
        {
            if (this.Type == DataType.Field)
            {
                return "[Field] " + (this.Name ?? "null") + " : " + (this.Value ?? "null");
            }

            return base.ToString();
        }
    }
}
