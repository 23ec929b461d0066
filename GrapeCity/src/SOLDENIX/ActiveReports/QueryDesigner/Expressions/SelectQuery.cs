/*
 * Models a SELECT statement as structured clauses, or as raw SQL text when parsing fails. Parse
 * turns text into a query through QueryParser and SqlQueryBuilder, and on failure falls back to a
 * query that keeps the input in UnsupportedSql. Format then either returns that text as it is or
 * renders the clauses with SqlRenderer for a dialect. Both constructors are private, so instances
 * come only from Parse, UnsupportedSqlQuery and Copy.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal class SelectQuery : IRelationInfo
	{
		/// <summary>
		/// Starts every clause list empty and From with no base table, so Format on a new query
		/// returns an empty string.
		/// </summary>
		private SelectQuery()
		{
			From = new FromClause();
			Columns = new List<SelectColumn>();
			GroupBy = new List<SqlExpression>();
			OrderBy = new List<OrderByClause>();
		}

		private SelectQuery(string unsupportedSql) : this()
		{
			UnsupportedSql = unsupportedSql;
		}

		public SelectQuery Copy()
		{
			// UnsupportedSql is passed through the constructor because its setter is private;
			// From, the lists and the expressions are assigned by reference, so the copy shares
			// them with this query.
			var copy = new SelectQuery(UnsupportedSql)
				{ IsDistinct = IsDistinct, Top = Top, HasTop = HasTop, From = From, Columns = Columns, GroupBy = GroupBy, OrderBy = OrderBy, Where = Where, Having = Having };
			return copy;
		}

		/// <summary>
		/// Verbatim source SQL the parser couldn't lift into structured form.
		/// When non-empty, Format() returns this string unchanged.
		/// </summary>
		public string UnsupportedSql { get; private set; }

		public bool IsSqlUnsupported => !string.IsNullOrEmpty(UnsupportedSql);

		public int Top { get; set; }
		public bool HasTop { get; set; }

		public FromClause From { get; set; }
		public List<SqlExpression> GroupBy { get; set; }
		public List<OrderByClause> OrderBy { get; set; }

		public SqlExpression Where { get; set; }
		public SqlExpression Having { get; set; }
		public List<SelectColumn> Columns { get; set; }
		public bool IsDistinct { get; set; }

		public RelationType RelationType => RelationType.Query;

		public static SelectQuery Parse(string sql, SqlParser.SqlDialect dialect)
		{
			// Empty text, or text equal to the string resolved for key 30224, gives an empty
			// structured query without parsing.
			if (string.IsNullOrEmpty(sql) || sql == StringResolver.GetString(30224))
				return new SelectQuery();

			try
			{
				var tokenizer = new QueryParser(new IGrammar(dialect));
				var ast = tokenizer.Parse(sql);
				var builder = new SqlQueryBuilder();
				return builder.BuildQuery(ast);
			}
			catch (Exception)
			{
				// Any failure while parsing or building keeps the input as UnsupportedSql, so
				// Format later returns it unchanged.
				return new SelectQuery(sql);
			}
		}

		public static SelectQuery UnsupportedSqlQuery(string sql) => new SelectQuery(sql);

		public string Format(SqlParser.SqlDialect dialect)
		{
			// This is checked first because an unsupported query has no base table or columns but
			// must still return its text.
			if (IsSqlUnsupported)
				return UnsupportedSql;
			// A query with no base table or no columns can't be rendered and formats as an empty
			// string.
			if (From == null || From.BaseTable == null)
				return string.Empty;
			if (Columns.Count == 0)
				return string.Empty;

			var renderer = new SqlRenderer(dialect);
			return renderer.RenderSelect(this);
		}
	}
}
