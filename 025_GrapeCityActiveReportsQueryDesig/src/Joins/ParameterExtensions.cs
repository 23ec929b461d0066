/*
 * Extracts and renames the parameters of a parsed select query. Both entry points flatten the
 * query into its column, WHERE, HAVING and join-condition expressions, then walk each tree
 * parent-first, so they meet parameters in the same order. GetParameters gives untyped parameters
 * a type inferred from nearby column references or aggregates, resolving table aliases against the
 * data schema. AssignParameterNames renames those same parameter nodes in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
internal static class ParameterExtensions
{
	public static QueryParameterInfo[] GetParameters(
		this SelectQuery query,
		DataSchema dataSchema,
		bool delimitTablesWithColon)
	{
		if (query == null)
		{
			throw new ArgumentNullException("query");
		}
		if (dataSchema == null)
		{
			throw new ArgumentNullException("dataSchema");
		}
		QuerySources schema = new QuerySources(dataSchema, query);
		var tables = query.Tables();
		var parameters1 = query.FlattenExprs().FindParameters(tables, schema);
		var parameters2 = new List<QueryParameterInfo>();
		foreach (var parameter in parameters1)
		{
			var found = parameters2.FirstOrDefault(p => p.Name == parameter.Name);
			// Same-named parameters are merged only when delimitTablesWithColon is set and the
			// name is non-empty. A later typed parameter then replaces an earlier untyped one;
			// otherwise the first is kept. Without the flag every occurrence is returned,
			// duplicates included.
			if (delimitTablesWithColon && found != null && !string.IsNullOrEmpty(parameter.Name))
			{
				if (found.Type == null && parameter.Type != null)
				{
					parameters2.Remove(found);
					parameters2.Add(parameter);
				}
			}
			else
				parameters2.Add(parameter);
		}
		return parameters2.ToArray();
	}

	public static void AssignParameterNames(
		this SelectQuery query,
		IEnumerable<string> parameterNames)
	{
		var exprs = query.FlattenExprs();
		var i = 0;
		// The enumerator and the counter are shared by the whole recursive walk, and the counter
		// takes over once the names run out. For example, the names ["a"] with three parameters
		// give a, Parameter1, Parameter2.
		exprs.AssignParameterNames(parameterNames.GetEnumerator(), ref i);
	}

	private static void AssignParameterNames(
		this IEnumerable<SqlExpression> expr,
		IEnumerator<string> parameterNames,
		ref int i)
	{
		foreach (var item in expr)
		{
			if (item is ParameterExpression2 parameterExpr)
			{
				parameterExpr.Name = (parameterNames.MoveNext() ? parameterNames.Current : "Parameter" + ++i);
			}
			item.GetChildren().AssignParameterNames(parameterNames, ref i);
		}
	}

	private static IEnumerable<QueryParameterInfo> FindParameters(
		this IEnumerable<SqlExpression> query,
		IEnumerable<TableReference> tables,
		QuerySources schema)
	{
		foreach (var expr in query)
		{
			// A parameter met at this level is yielded untyped, since only its enclosing
			// expression can supply a type.
			if (expr is ParameterExpression2 p)
				yield return new QueryParameterInfo(p.Name, null);
			foreach (var parameter in expr.GetChildren().FindParameters(tables.ToArray(), schema))
			{
				// An untyped parameter takes the first non-null type inferred from this node's
				// children, so beside a column name it gets that column's data type. A type
				// already set at a deeper level is kept.
				if (null == parameter.Type)
					parameter.Type = expr.GetChildren()
						.Select(e => e.InferredType(tables.ToArray(), schema))
						.FirstOrDefault(t => t != null);
				yield return parameter;
			}
		}
	}

	/// <summary>
	/// Returns null when no type is found. Count gives int, and Var or StDev give double, with
	/// names compared case-sensitively. Other functions take their argument's type, so Sum(Price)
	/// has Price's type.
	/// </summary>
	private static Type InferredType(
		this SqlExpression expr,
		IEnumerable<TableReference> tables,
		QuerySources schema)
	{
		if (expr is QualifiedNameExpression nameExpr)
		{
			Column column = schema.FindColumn(tables, nameExpr.Name);
			return (column != null) ? column.DataType : null;
		}
		if (expr is FunctionExpression function)
		{
			if (function.FunctionName == "Count")
			{
				return typeof(int);
			}
			if (function.FunctionName == "Var" || function.FunctionName == "StDev")
			{
				return typeof(double);
			}
			return function.Arguments.InferredType(tables, schema);
		}
		return expr.GetChildren().Select(e => e.InferredType(tables, schema)).FirstOrDefault(t => t != null);
	}

	private static IEnumerable<SqlExpression> FlattenExprs(this SelectQuery query)
	{
		// Nulls are dropped because a query may have no WHERE, no HAVING or no join condition.
		return query.Columns.Select(r => r.Expression).Concat(new SqlExpression[] { query.Where, query.Having })
			.Concat(query.From.Joins.Select(j => j.Condition))
			.Where(e => e != null);
	}

	private static bool IsBlankOrEqual(string left, string right)
	{
		if (string.IsNullOrEmpty(left))
		{
			return string.IsNullOrEmpty(right);
		}
		return string.Equals(left, right, StringComparison.InvariantCultureIgnoreCase);
	}

	private static Column FindColumn(
		this QuerySources schema,
		IEnumerable<TableReference> tables,
		string[] qname)
	{
		if (qname.Length > 1)
		{
			string[] name = new string[qname.Length];
			qname.CopyTo(name, 0);
			// An alias in the first part, compared case-sensitively, is replaced by the table's
			// real name, keeping only the last part of the original. With alias o for dbo.Orders,
			// o.Total becomes dbo.Orders.Total.
			var tableOfInterest = tables.FirstOrDefault(t => t.Alias == qname[0]);
			if (tableOfInterest != null && tableOfInterest.QualifiedName.Length != 0)
			{
				if (tableOfInterest.QualifiedName.Length == 1)
				{
					name[0] = tableOfInterest.QualifiedName[0];
				}
				else
				{
					name = new string[tableOfInterest.QualifiedName.Length + 1];
					tableOfInterest.QualifiedName.CopyTo(name, 0);
					name[name.Length - 1] = qname[qname.Length - 1];
				}
			}
			return (from c in schema.Schema.Tables.Select(t => t.FindColumn(name))
				where c != null
				select c).FirstOrDefault();
		}
		if (qname.Length == 1)
		{
			// A bare name takes the first matching column of any source table, ignoring case, so a
			// name shared by two tables resolves to the earlier table's column.
			return (from c in schema.Tables.SelectMany(t => t.Columns)
				where IsBlankOrEqual(c.Name, qname[0])
				select c).FirstOrDefault();
		}
		return null;
	}

	private static Column FindColumn(this Table table, string[] qname)
	{
		var columnName = table.FindQueryName(qname);
		if (columnName == null)
		{
			return null;
		}
		// Unlike the table and schema parts, the column part must match exactly, including case.
		return (from c in table.Columns
			where string.Equals(c.Name, columnName)
			select c).FirstOrDefault();
	}

	private static string FindQueryName(this Table table, string[] qname)
	{
		// Both Orders.Total and dbo.Orders.Total yield Total, and null means the name does not
		// belong to this table.
		if (qname.Length != 0 && string.Equals(table.Name.Name, qname[0], StringComparison.InvariantCultureIgnoreCase))
		{
			return string.Join(".", qname, 1, qname.Length - 1);
		}
		if (qname.Length > 1 && !string.IsNullOrEmpty(table.Name.Schema) && string.Equals(table.Name.Schema, qname[0], StringComparison.InvariantCultureIgnoreCase) && string.Equals(table.Name.Name, qname[1], StringComparison.InvariantCultureIgnoreCase))
		{
			return string.Join(".", qname, 2, qname.Length - 2);
		}
		return null;
	}
}
}
