/*
 * Describes one reader column: its NodeKind, the compiled XPath that fetches it, its CLR type, its
 * full name and, for child datasets, the column maps of the nested reader. Every field is fixed at
 * construction except the contents of the Children list.
 */
using System;
using GrapeCity.BI.Data.DataProviders.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    [DebuggerDisplay("Field: {FullFieldName}")]
  internal class FieldMap
  {
    /// <summary>
    /// Builds a string-typed SingleValue map; when no expression is given, the name itself is
    /// compiled as the XPath, so Single("title") reads the child element title of the current node.
    /// </summary>
    public static FieldMap Single(string name, XPathExpression expr = null) => new FieldMap(NodeKind.SingleValue, expr ?? XPathExpression.Compile(name), typeof(string), name);

    public readonly List<FieldMap> Children;
    private NodeKind _mapKind;
    private XPathExpression _expression;
    private Type _dataType;
    private string _fullFieldName;
    
    public FieldMap(NodeKind mapKind, XPathExpression expression, Type dataType, string fullFieldName, List<FieldMap> children = null)
    {
      _mapKind = mapKind;
      _expression = expression;
      _dataType = dataType;
      _fullFieldName = fullFieldName;
      // Children is never null, so callers can enumerate it without a check.
      Children = children ?? new List<FieldMap>();
    }

    public NodeKind MapKind => _mapKind;
    public XPathExpression Expression => _expression;
    public Type DataType => _dataType;
    public string FullFieldName => _fullFieldName;
  }
}
