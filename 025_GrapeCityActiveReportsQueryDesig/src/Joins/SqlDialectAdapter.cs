using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The SELECT grammar of one SQL dialect, on the Irony parser. Written from its callers: the
    /// dialect gives the order of the SELECT clauses (SqlDialect.SelectStatementRule, through bay
    /// and baz) and its parameter mark; QueryBuilder reads the tree by the term names and child
    /// positions below. The statement root's first child is the SELECT statement; ExpressionRoot
    /// parses one expression alone.
    /// </summary>
    internal sealed class SqlDialectAdapter : Grammar
    {
        private readonly Dictionary<string, NonTerminal> _clauses = new Dictionary<string, NonTerminal>();

        public SqlDialectAdapter(SqlDialect dialect) : base(false)
        {
            var comment = new CommentTerminal("comment", "/*", "*/");
            var lineComment = new CommentTerminal("line_comment", "--", "\n", "\r\n");
            NonGrammarTerminals.Add(comment);
            NonGrammarTerminals.Add(lineComment);

            var number = new NumberLiteral("number", NumberOptions.AllowStartEndDot);
            var stringLiteral = new StringLiteral("string", "'", StringOptions.AllowsDoubledQuote);
            // A quoted name keeps its quotes in the token text; QueryBuilder takes them off.
            var idSimple = new IdentifierTerminal("id_simple");
            var quotedId = new StringLiteral("id_quoted");
            quotedId.AddStartEnd("[", "]", StringOptions.NoEscapes);
            quotedId.AddStartEnd("\"", StringOptions.NoEscapes);
            quotedId.AddStartEnd("`", StringOptions.NoEscapes);
            quotedId.SetOutputTerminal(this, idSimple);

            var comma = ToTerm(",");
            var dot = ToTerm(".");

            var stmt = new NonTerminal("stmt");
            var semiOpt = new NonTerminal("semiOpt");
            var selectStmt = new NonTerminal("selectStmt");
            var Id = new NonTerminal("Id");
            var aliasOpt = new NonTerminal("aliasOpt");
            var selRestrOpt = Clause("selRestrOpt");
            var selTopOpt = Clause("selTopOpt");
            var selList = Clause("selList");
            var intoClauseOpt = Clause("intoClauseOpt");
            var fromClauseOpt = Clause("fromClauseOpt");
            var whereClauseOpt = Clause("whereClauseOpt");
            var groupClauseOpt = Clause("groupClauseOpt");
            var havingClauseOpt = Clause("havingClauseOpt");
            var orderClauseOpt = Clause("orderClauseOpt");
            var columnItemList = new NonTerminal("columnItemList");
            var columnItem = new NonTerminal("columnItem");
            var columnSource = new NonTerminal("columnSource");
            var columnItemAsterisk = new NonTerminal("columnItemAsterisk");
            var tableRef = new NonTerminal("tableRef");
            var joinChainOpt = new NonTerminal("joinChainOpt");
            var joinChain = new NonTerminal("joinChain");
            var joinClause = new NonTerminal("joinClause");
            var joinKind = new NonTerminal("joinKind");
            var crossJoinKind = new NonTerminal("crossJoinKind");
            var outerOpt = new NonTerminal("outerOpt");
            var onOpt = new NonTerminal("onOpt");
            var orderList = new NonTerminal("orderList");
            var orderMember = new NonTerminal("orderMember");
            var orderDirOpt = new NonTerminal("orderDirOpt");
            var expression = new NonTerminal("expression");
            var exprList = new NonTerminal("exprList");
            var term = new NonTerminal("term");
            var unExpr = new NonTerminal("unExpr");
            var unOp = new NonTerminal("unOp");
            var binExpr = new NonTerminal("binExpr");
            var binOp = new NonTerminal("binOp");
            var betweenExpr = new NonTerminal("betweenExpr");
            var betweenOp = new NonTerminal("betweenOp");
            var inStmt = new NonTerminal("inStmt");
            var nullExpr = new NonTerminal("nullExpr");
            var nullOp = new NonTerminal("nullOp");
            var funCall = new NonTerminal("funCall");
            var aggregate = new NonTerminal("aggregate");
            var aggregateName = new NonTerminal("aggregateName");
            var aggregateArg = new NonTerminal("aggregateArg");
            var parTerm = new NonTerminal("parTerm");
            var bracketedExpr = new NonTerminal("bracketedExpr");
            ExpressionRoot = new NonTerminal("exprRoot");

            stmt.Rule = selectStmt + semiOpt;
            semiOpt.Rule = Empty | ";";
            selectStmt.Rule = dialect.SelectStatementRule(this);
            ExpressionRoot.Rule = expression;

            Id.Rule = MakePlusRule(Id, dot, idSimple);
            aliasOpt.Rule = Empty | idSimple | "AS" + idSimple;

            selRestrOpt.Rule = Empty | "ALL" | "DISTINCT";
            selTopOpt.Rule = Empty | "TOP" + number;
            selList.Rule = columnItemList | "*";
            columnItemList.Rule = MakePlusRule(columnItemList, comma, columnItem);
            columnItem.Rule = columnSource + aliasOpt;
            columnSource.Rule = expression | columnItemAsterisk;
            columnItemAsterisk.Rule = Id + ".*";
            intoClauseOpt.Rule = Empty | "INTO" + Id;

            fromClauseOpt.Rule = Empty | "FROM" + tableRef + joinChainOpt;
            tableRef.Rule = Id + aliasOpt;
            joinChainOpt.Rule = Empty | joinChain;
            joinChain.Rule = MakePlusRule(joinChain, joinClause);
            joinClause.Rule = joinKind + tableRef + "ON" + expression | crossJoinKind + tableRef + onOpt;
            joinKind.Rule = ToTerm("JOIN") | "INNER" + ToTerm("JOIN") | "LEFT" + outerOpt + "JOIN"
                            | "RIGHT" + outerOpt + "JOIN" | "FULL" + outerOpt + "JOIN";
            crossJoinKind.Rule = ToTerm("CROSS") + "JOIN";
            outerOpt.Rule = Empty | "OUTER";
            onOpt.Rule = Empty | "ON" + expression;

            whereClauseOpt.Rule = Empty | "WHERE" + expression;
            groupClauseOpt.Rule = Empty | "GROUP" + ToTerm("BY") + exprList;
            havingClauseOpt.Rule = Empty | "HAVING" + expression;
            orderClauseOpt.Rule = Empty | "ORDER" + ToTerm("BY") + orderList;
            orderList.Rule = MakePlusRule(orderList, comma, orderMember);
            orderMember.Rule = expression + orderDirOpt;
            orderDirOpt.Rule = Empty | "ASC" | "DESC";

            expression.Rule = term | unExpr | binExpr | betweenExpr | inStmt | nullExpr;
            exprList.Rule = MakePlusRule(exprList, comma, expression);
            term.Rule = Id | stringLiteral | number | funCall | aggregate | parTerm | bracketedExpr;
            bracketedExpr.Rule = "(" + expression + ")";
            unExpr.Rule = unOp + expression;
            unOp.Rule = ToTerm("NOT") | "-";
            binExpr.Rule = expression + binOp + expression;
            binOp.Rule = ToTerm("+") | "-" | "*" | "/" | "%" | "MOD" | "=" | ">" | "<" | ">=" | "<=" | "<>" | "!="
                         | "AND" | "OR" | "LIKE" | "NOT" + ToTerm("LIKE");
            betweenExpr.Rule = expression + betweenOp + expression + "AND" + expression;
            betweenOp.Rule = ToTerm("BETWEEN") | "NOT" + ToTerm("BETWEEN");
            inStmt.Rule = expression + "IN" + "(" + exprList + ")" | expression + "NOT" + "IN" + "(" + exprList + ")";
            nullExpr.Rule = expression + nullOp;
            // One token each, as QueryBuilder reads the operator's text whole ("IS NULL", "IS NOT NULL").
            var isNull = new RegexBasedTerminal("IS NULL", @"(?i)IS NULL\b", "IS", "is", "Is", "iS") { Priority = TerminalPriority.ReservedWords };
            var isNotNull = new RegexBasedTerminal("IS NOT NULL", @"(?i)IS NOT NULL\b", "IS", "is", "Is", "iS") { Priority = TerminalPriority.ReservedWords };
            nullOp.Rule = isNull | isNotNull;
            funCall.Rule = Id + "(" + ")" | Id + "(" + exprList + ")";
            aggregate.Rule = aggregateName + "(" + aggregateArg + ")";
            aggregateName.Rule = ToTerm("COUNT") | "SUM" | "AVG" | "MIN" | "MAX";
            aggregateArg.Rule = expression | "*";
            parTerm.Rule = dialect.UnnamedParameters
                ? (BnfExpression)ToTerm(dialect.ParameterChar)
                : ToTerm(dialect.ParameterChar) + idSimple;

            Root = stmt;

            RegisterOperators(10, "*", "/", "%", "MOD");
            RegisterOperators(9, "+", "-");
            RegisterOperators(8, "=", ">", "<", ">=", "<=", "<>", "!=", "LIKE", "IN", "BETWEEN");
            RegisterOperators(7, "NOT");
            RegisterOperators(6, "AND");
            RegisterOperators(5, "OR");

            MarkPunctuation(",", "(", ")", ";", "AS");
            MarkTransient(term);
            binOp.SetFlag(TermFlags.InheritPrecedence);
            unOp.SetFlag(TermFlags.InheritPrecedence);
            MarkReservedWords("SELECT", "ALL", "DISTINCT", "TOP", "INTO", "FROM", "AS", "JOIN", "INNER", "LEFT", "RIGHT",
                "FULL", "OUTER", "CROSS", "ON", "WHERE", "GROUP", "BY", "HAVING", "ORDER", "ASC", "DESC", "AND", "OR",
                "NOT", "LIKE", "IN", "BETWEEN", "MOD", "COUNT", "SUM", "AVG", "MIN", "MAX");
        }

        /// <summary>
        /// Gets the root that parses one expression instead of a whole statement.
        /// </summary>
        public NonTerminal ExpressionRoot { get; private set; }

        /// <summary>
        /// A keyword of the SELECT rule.
        /// </summary>
        internal KeyTerm bay(string keyword)
        {
            return ToTerm(keyword);
        }

        /// <summary>
        /// A clause of the SELECT rule, by its term name.
        /// </summary>
        internal NonTerminal baz(string clause)
        {
            return _clauses[clause];
        }

        private NonTerminal Clause(string name)
        {
            var clause = new NonTerminal(name);
            _clauses.Add(name, clause);
            return clause;
        }
    }

    internal static class ParseTreeNodeListExtensions
    {
        /// <summary>
        /// The first node of the list whose term has the given name, or null.
        /// </summary>
        public static ParseTreeNode GetNodeByTermName(this ParseTreeNodeList nodes, string termName)
        {
            foreach (var node in nodes)
            {
                if (node.Term != null && node.Term.Name == termName)
                    return node;
            }

            return null;
        }
    }
}
