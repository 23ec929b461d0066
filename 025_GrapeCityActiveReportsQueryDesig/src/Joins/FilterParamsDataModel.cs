/*
 * Turns the parameters that a select query uses into editable rows. ParameterCollection asks
 * ParameterExtensions.GetParameters for the query's parameters, resolved against the schema, and
 * wraps each one in a QueryParameterItem. Each item keeps the parameter's name and type, plus a
 * Value the user can set. The constructor calls Update, so the collection is filled as soon as it
 * is created, and each later Update rebuilds it from scratch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal sealed class QueryParameterItem
    {
        private Type dataType;
        private string name;
        private string value;

        public QueryParameterItem(QueryParameterInfo p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p));
            this.Name = p.Name;
            // A parameter with no declared type is treated as a string, so DataType, and the Type
            // name derived from it, are never null.
            this.DataType = p.Type ?? typeof(string);
        }

        [SerializationIgnore]
        public Type DataType { get => this.dataType; private set => this.dataType = value; }
        public string Name { get => this.name; private set => this.name = value; }
        /// <summary>
        /// Only the short CLR name is exposed, for example "Int32" for an int parameter, and not
        /// the namespace-qualified name.
        /// </summary>
        public string Type => this.DataType.Name;

        public string Value { get => this.value; set => this.value = value; }
    }

    internal sealed class ParameterCollection : IItemCollection<QueryParameterItem>
    {
        private readonly SelectQuery query;
        private readonly GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.DataSchema schema;
        private readonly List<QueryParameterItem> items = new List<QueryParameterItem>();
        public ParameterCollection(SelectQuery query, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.DataSchema schema)
        {
            this.query = query;
            this.schema = schema;
            this.Update();
        }

        public void Update()
        {
            // Update builds new items rather than merging with the old ones, so any Value entered
            // before the call is discarded.
            this.items.Clear();
            // Each new item starts with a null Value.
            this.items.AddRange(ParameterExtensions.GetParameters(this.query, this.schema, true).Select(p => new QueryParameterItem(p)));
        }

        public System.Collections.Generic.IEnumerator<QueryParameterItem> GetEnumerator() => this.items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        public int Count => this.items.Count;
        public QueryParameterItem this[int index] => this.items[index];
    }
}
