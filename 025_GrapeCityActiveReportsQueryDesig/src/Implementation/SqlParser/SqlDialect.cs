/*
 * Describes each supported SQL flavor as a sealed, preconfigured SqlDialect. Each dialect holds a
 * parameter prefix, an identifier quote pair, whether parameters are unnamed, and three pluggable
 * behaviors taken from the static factory methods below. The factories return delegates, so the
 * keyword sets are read only when an identifier check actually runs. A SELECT is rendered by
 * asking the renderer for the plain query; dialects without a TOP clause then wrap that text to
 * apply the row limit. MsSql and OleDb parse TOP through an extra grammar part and emit it inline,
 * and OleDb differs from MsSql only in using ? with unnamed parameters. Oracle wraps the query
 * with rownum, PostgreSQL and MySQL with an aliased limit subquery, and SQLite with an unaliased
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser
{
    /// <summary>
    /// Represents the SQL flavor specific information.
    /// </summary>
    public sealed class SqlDialect
    {
        /// <summary>
        /// Space-separated word list; the trailing space yields an empty entry after Split, which
        /// the Where filter below drops.
        /// </summary>
        private const string SqlKeywords = "alter and as asc between by count create delete desc distinct drop from group having in insert into is join like not on or order select set union update values where ";

        /// <summary>
        /// Extra words that only the MsSql and OleDb identifier check treats as reserved, on top of
        /// the general list.
        /// </summary>
        private const string MsSqlKeywords = "begin trigger proc view index for add constraint key primary foreign collate clustered nonclustered";

        /// <summary>
        /// Matched case-insensitively, so "Select", "SELECT" and "select" all count as reserved.
        /// </summary>
        private static readonly HashSet<string> SqlReservedWords = new HashSet<string>(
            SqlKeywords
                .Split(' ')
                .Where(w => w.Length > 0),
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Kept separate so the general check used by Oracle, MySQL and SQLite does not reserve
        /// words such as key or view.
        /// </summary>
        private static readonly HashSet<string> MsSqlReservedWords = new HashSet<string>(
            MsSqlKeywords
                .Split(' ')
                .Where(w => w.Length > 0),
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the database specific escaping for database object identifiers.
        /// </summary>
        public string IdEscapeChars
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the procedure parameters prefix.
        /// </summary>
        public string ParameterChar
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether SQL statement contains unnamed parameters placeholders.
        /// </summary>
        public bool UnnamedParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the SELECT grammar rule generating.
        /// </summary>
        internal Func<SqlDialectAdapter, BnfExpression> SelectStatementRule
        {
            // Invoked with the grammar adapter to build the SELECT production; MsSql and OleDb
            // supply the rule that includes the TOP part.
            get;
            private set;
        }

        /// <summary>
        /// Gets the function which returns TOP option for SQL statement.
        /// </summary>
        internal Func<SelectQuery, string> GetTopOptionFunc
        {
            // Dialects that limit rows by wrapping the query use a function that returns an empty
            // string here, so no TOP text is emitted.
            get;
            private set;
        }

        /// <summary>
        /// Gets the function to render SELECT statement.
        /// </summary>
        internal Func<SelectQuery, SqlQueryRenderer, string> RenderSelectFunc
        {
            // Receives the query and the renderer that turns it into SQL; every factory below
            // returns an empty string for a null query.
            get;
            private set;
        }

        /// <summary>
        /// Gets the function to check whether the specified identifier is simple (no need to escape).
        /// </summary>
        internal Func<string, bool> IsSimpleId
        {
            get;
            private set;
        }

        /// <summary>
        /// Letters are valid at any position, digits only after the first character, and underscore
        /// anywhere; e.g. "a1_b" passes, "1a" fails at index 0, and "a-b" fails on the hyphen.
        /// </summary>
        private static bool IsValidIdChar(char c, int index)
        {
            if (char.IsLetter(c))
            {
                return true;
            }
            if (index > 0 && char.IsDigit(c))
            {
                return true;
            }

            // then underscore is legal too
            return @"_".IndexOf(c) >= 0;
        }

        #region Is simple id functions

        internal static Func<string, bool> IsGeneralSimpleId()
        {
            return id =>
            {
                // Null or empty ids are treated as simple and so are left unescaped.
                if (string.IsNullOrEmpty(id))
                {
                    return true;
                }

                // Reserved words are rejected before the character scan, so "order" is not simple
                // even though every character is a letter.
                if (SqlReservedWords.Contains(id))
                {
                    return false;
                }

                // Pairs each character with its index and reports simple only if no character
                // fails IsValidIdChar; e.g. "my col" fails on the space.
                return (from c in id.Select((c, i) => IsValidIdChar(c, i))
                        where c == false
                        select c).Any() == false;
            };
        }

        internal static Func<string, bool> IsMsSQLSimpleId()
        {
            // The id must be absent from the MsSql-only words and then pass every general rule, so
            // both "key" and "select" need escaping.
            return id => !MsSqlReservedWords.Contains(id) && IsGeneralSimpleId()(id);
        }

        internal static Func<string, bool> IsPostgreSimpleId()
        {
            // Any character that is not a lowercase letter, including digits, underscores and
            // uppercase letters, makes the id non-simple, so "orders" goes on to the general check
            // while "Orders" or "order_id" returns false; an empty string has no characters and
            // reaches the general check, which returns true.
            return id =>
            {
                // any uppercase lettered quoted returned by designer =(
                // so, it is quoted anyway
                if (id.Any(c => char.IsLower(c) == false))
                {
                    return false;
                }

                return IsGeneralSimpleId()(id);
            };
        }

        #endregion

        #region Select rules and options

        internal static Func<SelectQuery, string> MsSqlGetTopOption()
        {
            // Yields e.g. "TOP 10" for Top = 10, or an empty string when no limit is set; paired
            // with the grammar rule that contains selTopOpt.
            return query => query.HasTop == false ? string.Empty : string.Format("TOP {0}", query.Top);
        }

        internal static Func<SelectQuery, string> EmptyTopOption()
        {
            // Dialects using this apply the row limit in RenderSelectFunc instead.
            return query => string.Empty;
        }

        internal static Func<SelectQuery, SqlQueryRenderer, string> RenderSelectWithLimit() 
        {
            return (query, generator) =>
            {
                if (query == null)
                {
                    return string.Empty;
                }

                var result = generator.Render(query);
                // For Top = 10 this produces select * from (<rendered query>) limit 10; without a
                // limit the rendered text is returned unchanged.
                if (query.HasTop)
                {
                    return string.Format("select * from ({0}) limit {1}", result, query.Top);
                }

                return result;
            };
        }

        internal static Func<SelectQuery, SqlQueryRenderer, string> RenderSelectWithLimitAliased()
        {
            return (query, generator) =>
            {
                if (query == null)
                {
                    return string.Empty;
                }

                var result = generator.Render(query);
                // Builds a fresh alias on each call from a GUID's hex digits with the dashes
                // removed and the leading digits trimmed, so the alias starts with a letter;
                // unlike the variant above, this one names the derived table.
                var uniqueName = Guid.NewGuid().ToString().Replace("-", "").TrimStart('1', '2', '3', '4', '5', '6', '7', '8', '9', '0');
                if (query.HasTop)
                {
                    // Example: Top = 5 gives select * from (<query>) as <alias> limit 5.
                    return string.Format("select * from ({0}) as {1} limit {2}", result, uniqueName, query.Top);
                }

                return result;
            };
        }

        internal static Func<SelectQuery, SqlQueryRenderer, string> OracleRenderSelect()
        {
            return (query, generator) =>
            {
                if (query == null)
                {
                    return string.Empty;
                }

                var result = generator.Render(query);
                if (query.HasTop)
                {
                    // Oracle gets no TOP text, so the limit is applied by filtering rownum on the
                    // wrapped query; Top = 10 keeps the rows with rownum<=10.
                    return string.Format("select * from ({0}) where rownum<={1}", result, query.Top);
                }

                return result;
            };
        }

        internal static Func<SelectQuery, SqlQueryRenderer, string> MsSqlRenderSelect()
        {
            return (query, generator) =>
            {
                if (query == null)
                {
                    return string.Empty;
                }

                // No wrapping happens here because TOP is produced through GetTopOptionFunc, so
                // the renderer's output is already final.
                return generator.Render(query);
            };
        }

        internal static Func<SqlDialectAdapter, BnfExpression> GeneralSelectStatementRule()
        {
            // Uses the adapter's bay and baz calls to chain the SELECT term and the named parts
            // with Irony's + sequencing; the order written here is the clause order the parser
            // accepts.
            return g =>
               g.bay("SELECT") +
               g.baz("selRestrOpt") +
               g.baz("selList") +
               g.baz("intoClauseOpt") +
               g.baz("fromClauseOpt") +
               g.baz("whereClauseOpt") +
               g.baz("groupClauseOpt") +
               g.baz("havingClauseOpt") +
               g.baz("orderClauseOpt");
        }

        internal static Func<SqlDialectAdapter, BnfExpression> MsSqlSelectStatementRule()
        {
            // Same sequence as the general rule plus selTopOpt, placed after selRestrOpt and
            // before selList.
            return g =>
                g.bay("SELECT") +
                g.baz("selRestrOpt") +
                g.baz("selTopOpt") +
                g.baz("selList") +
                g.baz("intoClauseOpt") +
                g.baz("fromClauseOpt") +
                g.baz("whereClauseOpt") +
                g.baz("groupClauseOpt") +
                g.baz("havingClauseOpt") +
                g.baz("orderClauseOpt");
        }

        #endregion

        #region Dialects instances statically initialization

        /// <summary>
        /// Gets the description for MsSQL.
        /// </summary>
        public static readonly SqlDialect MsSql = new SqlDialect
            { 
                ParameterChar = "@",
                Name = "MsSql",
                IdEscapeChars = "[]",
                GetTopOptionFunc = MsSqlGetTopOption(),
                RenderSelectFunc = MsSqlRenderSelect(),
                SelectStatementRule = MsSqlSelectStatementRule(),
                IsSimpleId = IsMsSQLSimpleId()
            };

        /// <summary>
        /// Gets Oracle description.
        /// </summary>
        public static readonly SqlDialect Oracle = new SqlDialect
            {
                ParameterChar = ":",
                Name = "Oracle",
                IdEscapeChars = "\"\"",
                GetTopOptionFunc = EmptyTopOption(),
                RenderSelectFunc = OracleRenderSelect(),
                SelectStatementRule = GeneralSelectStatementRule(),
                IsSimpleId = IsGeneralSimpleId()
            };
        
        /// <summary>
        /// Gets OleDb description.
        /// </summary>
        public static readonly SqlDialect OleDb = new SqlDialect
            {
                ParameterChar = "?",
                UnnamedParameters = true,
                Name = "OleDb",
                IdEscapeChars = "[]",
                GetTopOptionFunc = MsSqlGetTopOption(),
                RenderSelectFunc = MsSqlRenderSelect(),
                SelectStatementRule = MsSqlSelectStatementRule(),
                IsSimpleId = IsMsSQLSimpleId()
            };

        /// <summary>
        /// Gets PostgreSQL description.
        /// </summary>
        public static readonly SqlDialect PostgreSQL = new SqlDialect
            {
                ParameterChar = "@",
                Name = "PostgreSQL",
                IdEscapeChars = "\"\"",
                GetTopOptionFunc = EmptyTopOption(),
                RenderSelectFunc = RenderSelectWithLimitAliased(),
                SelectStatementRule = GeneralSelectStatementRule(),
                IsSimpleId = IsPostgreSimpleId()
            };

        /// <summary>
        /// Gets MySQL description.
        /// </summary>
        public static readonly SqlDialect MySQL = new SqlDialect
            {
                ParameterChar = "@",
                Name = "MySQL",
                IdEscapeChars = "``",
                GetTopOptionFunc = EmptyTopOption(),
                RenderSelectFunc = RenderSelectWithLimitAliased(),
                SelectStatementRule = GeneralSelectStatementRule(),
                IsSimpleId = IsGeneralSimpleId()
            };

        /// <summary>
        /// Gets SQLite description.
        /// </summary>
        public static readonly SqlDialect SQLite = new SqlDialect
            {
                ParameterChar = "@",
                Name = "SQLite",
                IdEscapeChars = "\"\"",
                GetTopOptionFunc = EmptyTopOption(),
                RenderSelectFunc = RenderSelectWithLimit(),
                SelectStatementRule = GeneralSelectStatementRule(),
                IsSimpleId = IsGeneralSimpleId()
            };

        #endregion
    }
}
