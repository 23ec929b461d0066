/*
 * Wraps a query parameter's name and CLR type together with an editable Value. A missing type
 * defaults to string, and Type exposes the short type name, such as "Int32", while DataType itself
 * is excluded from JSON.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
  internal sealed class QueryParameter2
  {
    public QueryParameter2(QueryParameterInfo p)
    {
      if (p == null)
        throw new ArgumentNullException("p");
      this.Name = p.Name;
      this.DataType = p.Type ?? typeof (string);
    }

    [JsonIgnore]
    public Type DataType { get; private set; }

    public string Name { get; private set; }

    public string Type
    {
      get
      {
        return this.DataType.Name;
      }
    }

    public string Value { get; set; }
  }
}
