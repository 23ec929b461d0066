/*
 * Works out parameter names and types from a parsed SelectQuery. GetRootExpressions supplies the
 * select columns, WHERE, HAVING and join conditions in a fixed order. Both the inference and the
 * naming walk that order depth-first, so the Nth parameter found by GetParameters is the Nth one
 * named by AssignParameterNames. Types come from sibling expressions: column references are
 * resolved against the DataSchema through table aliases and qualified names, and a few function
 * names map to fixed types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    static class QueryParameterExtensions
    {
        /// <summary>
        /// With distinct set, a repeated non-empty name keeps one entry. A later duplicate replaces
        /// the earlier one only when the earlier is untyped and the later is typed; the replacement
        /// moves to the end of the list. Parameters with empty names are always added. Without
        /// distinct, every occurrence is returned in traversal order.
        /// </summary>
        public static QueryParameterInfo[] GetParameters(this SelectQuery query, DataSchema dataSchema, bool distinct)
        {
            if (query == null) throw new ArgumentNullException("query");
            if (dataSchema == null) throw new ArgumentNullException("dataSchema");
            var schema = new QuerySchema(dataSchema, query);
            var tables = query.Tables();
            var expressions = GetRootExpressions(query);

            var parameterList = new List<QueryParameterInfo>();

            foreach (var parameter in InferParameters(expressions, tables, schema))
            {
                var existing = parameterList.FirstOrDefault(x => x.Name == parameter.Name);
                if (distinct && existing != null && !string.IsNullOrEmpty(parameter.Name))
                {
                    if (existing.Type == null && parameter.Type != null)
                    {
                        parameterList.Remove(existing);
                        parameterList.Add(parameter);
                    }
                }
                else
                    parameterList.Add(parameter);
            }

            return parameterList.ToArray();
        }

        /// <summary>
        /// The enumerator and counter are shared across the whole recursion, so fallback numbers
        /// continue once the names run out. For example, names {"a"} with three parameters gives a,
        /// p1, p2.
        /// </summary>
        public static void AssignParameterNames(this SelectQuery query, IEnumerable<string> names)
        {
            var expressions = GetRootExpressions(query);
            var counter = 0;
            expressions.AssignParameterNames(names.GetEnumerator(), ref counter);
        }

        static void AssignParameterNames(this IEnumerable<SqlExpression> expressions, IEnumerator<string> names, ref int counter)
        {
            foreach (var expression in expressions)
            {
                if (expression is ParameterExpression2 parameter)
                    parameter.Name = names.MoveNext() ? names.Current : "p" + (++counter);
                expression.GetChildren().AssignParameterNames(names, ref counter);
            }
        }

        /// <summary>
        /// A column reference yields its schema column's DataType, or null if no column is found.
        /// "count" yields int, and "year" and "exp" yield double. Other functions take the type of
        /// their arguments. Any other node yields the first non-null type among its children.
        /// </summary>
        static Type GetExpressionType(SqlExpression expression, IEnumerable<TableReference> tables, QuerySchema schema)
        {
            if (expression is ColumnReference ci)
            {
                var column = FindColumnSchema(schema, tables, ci.Name);
                return column?.DataType;
            }
            if (expression is FunctionExpression function)
            {
                if (function.FunctionName == "count") return typeof(int);
                if (function.FunctionName == "year" || function.FunctionName == "exp") return typeof(double);
                return GetExpressionType(function.Arguments, tables, schema);
            }
            return expression.GetChildren().Select(x => GetExpressionType(x, tables, schema)).FirstOrDefault(x => x != null);
        }

        static IEnumerable<QueryParameterInfo> InferParameters(IEnumerable<SqlExpression> expressions, IEnumerable<TableReference> tables, QuerySchema schema)
        {
            foreach (var e in expressions)
            {
                if (e is ParameterExpression2 parameter)
                    yield return new QueryParameterInfo(parameter.Name, null);
                foreach (var p in InferParameters(e.GetChildren(), tables.ToArray(), schema))
                {
                    if (null == p.Type)
                        p.Type = e.GetChildren().Select(x => GetExpressionType(x, tables.ToArray(), schema)).FirstOrDefault(x => x != null);
                    yield return p;
                }
            }
        }

        static IEnumerable<SqlExpression> GetRootExpressions(SelectQuery query)
        {
            return new[] { query.Columns.Select(p => p.Expression), new[] { query.Where, query.Having }, query.From.Joins.Select(j => j.Condition) }
                .SelectMany(x => x)
                .Where(e => e != null);
        }

        /// <summary>
        /// Null and empty count as equal; otherwise names are compared case-insensitively with the
        /// invariant culture.
        /// </summary>
        static bool IdEquals(string id1, string id2)
        {
            if (string.IsNullOrEmpty(id1)) return string.IsNullOrEmpty(id2);
            return string.Equals(id1, id2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// When the first part matches a query table alias (case-sensitive), the alias is replaced
        /// by that table's qualified name. With alias o for dbo.Orders, o.Total becomes
        /// dbo.Orders.Total; for a one-part name Orders it becomes Orders.Total. The result is then
        /// searched across every DataSchema table. An unqualified name is searched only among the
        /// query's tables, case-insensitively. An empty name returns null.
        /// </summary>
        static Column FindColumnSchema(QuerySchema schema, IEnumerable<TableReference> tables, string[] qname)
        {
            if (qname.Length > 1)
            {
                // ColumnName with table name qualifier
                var name = new string[qname.Length];
                qname.CopyTo(name, 0);
                var table = tables.FirstOrDefault(t => t.Alias == qname[0]);
                if (table != null && table.QualifiedName.Length > 0)
                {
                    if (table.QualifiedName.Length == 1) 
                        name[0] = table.QualifiedName[0];
                    else
                    {
                        name = new string[table.QualifiedName.Length + 1];
                        table.QualifiedName.CopyTo(name, 0);
                    }
                    name[name.Length - 1] = qname[qname.Length - 1];
                }
                return schema.Schema.Tables.Select(t => MatchColumn(t, name)).FirstOrDefault(x => x != null);
            }
            else if (qname.Length == 1)
            {
                // Just ColumnName without table name
                return schema.Tables.SelectMany(t => t.Columns).FirstOrDefault(c => IdEquals(c.Name, qname[0]));
            }

            return null;
        }

        /// <summary>
        /// The table part is matched case-insensitively, but the column name is compared ordinally
        /// and case-sensitively.
        /// </summary>
        static Column MatchColumn(Table table, string[] qname)
        {
            var columnName = CutTableName(table, qname);
            if (columnName == null) return null;
            return table.Columns.FirstOrDefault(c => string.Equals(c.Name, columnName));
        }

        /// <summary>
        /// If the first part is the table name, the rest joined with dots is the column:
        /// Orders.Total gives Total. Otherwise, when the table has a schema, the first two parts
        /// must match schema and name: dbo.Orders.Total gives Total. Null means no match.
        /// </summary>
        static string CutTableName(Table table, string[] qname)
        {
            if (qname.Length == 0) return null;
            if (string.Equals(table.Name.Name, qname[0], StringComparison.InvariantCultureIgnoreCase))
                return string.Join(".", qname, 1, qname.Length - 1);
            for (int i = 1; i < qname.Length; ++i)
            {
                if (string.IsNullOrEmpty(table.Name.Schema)) break;
                if (string.Equals(table.Name.Schema, qname[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.Equals(table.Name.Name, qname[1], StringComparison.InvariantCultureIgnoreCase))
                        return string.Join(".", qname, 2, qname.Length - 2);
                }
            }
            return null;
        }
    }
}
