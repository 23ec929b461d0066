/*
 * Read-only list of the parameters that a select query uses, computed against the schema. Update
 * discards the current items and recreates them from QueryParameterExtensions.GetParameters, so
 * any Value set on the previous items is lost. The constructor calls Update once, and later query
 * changes appear only after another Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using System.Linq;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
  internal sealed class QueryParameterCollection2 : IItemCollection<QueryParameter2>, IReadOnlyList<QueryParameter2>, IEnumerable<QueryParameter2>, IEnumerable
  {
    private readonly SelectQuery _query;
    private readonly DataSchema _schema;
    private readonly List<QueryParameter2> _list = new List<QueryParameter2>();

    public QueryParameterCollection2(SelectQuery query, DataSchema schema)
    {
      this._query = query;
      this._schema = schema;
      this.Update();
    }

    /// <summary>
    /// Clears the list before refilling it, so the list stays empty if computing the parameters
    /// throws.
    /// </summary>
    public void Update()
    {
      this._list.Clear();
      this._list.AddRange(Enumerable.Select<QueryParameterInfo, QueryParameter2>((IEnumerable<QueryParameterInfo>) QueryParameterExtensions.GetParameters(this._query, this._schema, true), (Func<QueryParameterInfo, QueryParameter2>) (p => new QueryParameter2(p))));
    }

    public IEnumerator<QueryParameter2> GetEnumerator()
    {
      return (IEnumerator<QueryParameter2>) this._list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return (System.Collections.IEnumerator) this.GetEnumerator();
    }

    public int Count
    {
      get
      {
        return this._list.Count;
      }
    }

    public QueryParameter2 this[int index]
    {
      get
      {
        return this._list[index];
      }
    }
  }
}
