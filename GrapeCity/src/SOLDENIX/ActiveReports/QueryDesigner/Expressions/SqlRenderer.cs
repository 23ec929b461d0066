/*
 * Turns a parsed SelectQuery tree into SQL text for one SqlDialect. The dialect supplies the
 * parameter symbol, the identifier escape characters, the simple-identifier test and two
 * delegates. One delegate renders the top-row option. The other renders a whole select and
 * receives this renderer back, so it can call FillTemplate or the public clause methods.
 * FillTemplate puts the text of each clause into a template. The clause methods build that text
 * through GetExpressionText, which walks expression nodes recursively and wraps sub-expressions
 * where operator priority needs it. The parameter counter is the one field that changes after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class SqlRenderer
    {
        #region Constructors

        /// <summary>
        /// Every setting is read from sqlDialect at once, so a null dialect fails here and not
        /// later during rendering.
        /// </summary>
        public SqlRenderer( SqlDialect sqlDialect )
        {
            ParameterSymbol = sqlDialect.ParameterChar;
            _dialect = sqlDialect;
            IdEscapeChars = sqlDialect.IdEscapeChars;
            _getTopOptionFunc = sqlDialect.GetTopOptionFunc;
            _renderSelectFunc = sqlDialect.RenderSelectFunc;
        }

        #endregion

        #region Properties

        /// <summary>
        /// QuoteId uses the first character as the opening quote and the second as the closing one,
        /// so this must hold at least two characters.
        /// </summary>
        public string IdEscapeChars { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// With named parameters this is the prefix put before each name. With a dialect that uses
        /// unnamed parameters, it is the whole text of every parameter.
        /// </summary>
        public string ParameterSymbol { get; private set; }

        private string GetTopOption( SelectQuery query )
        {
            return _getTopOptionFunc( query );
        }

        /// <summary>
        /// GetRelationText also goes through here for subqueries in joins, so nested selects are
        /// rendered by the same dialect function.
        /// </summary>
        internal string RenderSelect( SelectQuery query )
        {
            return _renderSelectFunc( query, this );
        }

        /// <summary>
        /// Each Replace swaps every occurrence of one placeholder string for one clause's text, in
        /// a fixed order. A clause with nothing to render returns an empty string, so its
        /// placeholder simply disappears.
        /// </summary>
        internal string FillTemplate( SelectQuery query )
        {
            var meta = GetTemplate();
            meta = meta.Replace( StringResolver.GetString( 24928 ), GetTopOption( query ) );
            meta = meta.Replace( StringResolver.GetString( 24956 ), GetSelectRestrictOption( query ) );
            meta = meta.Replace( StringResolver.GetString( 24902 ), GetSelectList( query ) );
            meta = meta.Replace( StringResolver.GetString( 24919 ), GetFromClause( query ) );
            meta = meta.Replace( StringResolver.GetString( 24870 ), GetWhereClause( query ) );
            meta = meta.Replace( StringResolver.GetString( 24886 ), GetGroupClause( query ) );
            meta = meta.Replace( StringResolver.GetString( 24838 ), GetHavingClause( query ) );
            meta = meta.Replace( StringResolver.GetString( 24855 ), GetOrderClause( query ) );
            // Empty clauses leave runs of blanks in the template, so the result is trimmed and its
            // whitespace collapsed.
            return meta.Trim().CollapseWhiteSpaces();
        }

        protected string GetTemplate()
        {
            return StringResolver.GetString( 24827 );
        }

        /// <summary>
        /// Returns an empty string for non-distinct queries so the placeholder vanishes. Subclasses
        /// may override it to supply another keyword.
        /// </summary>
        protected virtual string GetSelectRestrictOption( SelectQuery query )
        {
            return query.IsDistinct ? StringResolver.GetString( 24694 ) : string.Empty;
        }

        /// <summary>
        /// Extra characters accepted in identifiers besides letters and digits; subclasses can
        /// widen or narrow the set.
        /// </summary>
        protected virtual string AllowedIdChars
        {
            get
            {
                return StringResolver.GetString( 24646 );
            }
        }

        /// <summary>
        /// Letters are valid anywhere, but digits only after the first position. For example "a1"
        /// passes both characters, while "1a" fails at index 0 unless the digit is also in
        /// AllowedIdChars.
        /// </summary>
        private bool IsValidIdChar( char c, int index )
        {
            if( char.IsLetter( c ) )
                return true;
            if( index > 0 && char.IsDigit( c ) )
                return true;
            return AllowedIdChars.IndexOf( c ) >= 0;
        }

        private bool IsSimpleId( string id )
        {
            return _dialect.IsSimpleId( id );
        }

        /// <summary>
        /// Identifiers the dialect considers simple pass through unchanged. All others are quoted.
        /// </summary>
        internal string EscapeId( string id )
        {
            return IsSimpleId( id ) ? id : QuoteId( id );
        }

        /// <summary>
        /// Null or empty ids come back unchanged. An id that already starts with the opening escape
        /// character is also left alone, so quoting is never doubled. For example, with escape
        /// characters [ and ], "Order Date" becomes "[Order Date]", while "[x]" stays as it is.
        /// </summary>
        private string QuoteId( string id )
        {
            if( string.IsNullOrEmpty( id ) ) return id;
            if( !id.StartsWith( IdEscapeChars.Substring( 0, 1 ) ) )
            {
                return
                    IdEscapeChars[0] + id + IdEscapeChars[1];
            }
            return id;
        }

        /// <summary>
        /// A null column list renders as an empty select list. Otherwise each column's text is
        /// joined with the separator string.
        /// </summary>
        protected string GetSelectList( SelectQuery query )
        {
            if( query.Columns == null )
                return string.Empty;
            return string.Join( StringResolver.GetString( 24670 ), query.Columns.Select( c => GenerateColumnText( c ) ).ToArray() );
        }

        /// <summary>
        /// The alias, when present, is escaped like any identifier and placed after the expression
        /// with a separator string between them.
        /// </summary>
        private string GenerateColumnText( SelectColumn column )
        {
            var sb = new StringBuilder();
            var expr = GetExpressionText( column.Expression );
            sb.Append( expr );
            if( !string.IsNullOrEmpty( column.Alias ) )
            {
                sb.Append( StringResolver.GetString( 24659 ) );
                sb.Append( EscapeId( column.Alias ) );
            }
            return sb.ToString();
        }

        /// <summary>
        /// The space is added only when joins follow, so a lone base table gets no trailing blank.
        /// </summary>
        public string GetFromClause( SelectQuery query )
        {
            if( query.From == null ) return string.Empty;
            var sb = new StringBuilder();
            sb.Append( GetTableText( query.From.BaseTable ) );
            if( query.From.Joins != null && query.From.Joins.Count > 0 ) sb.Append( ' ' );
            sb.Append( GetJoinText( query.From.Joins ) );
            return sb.ToString();
        }

        /// <summary>
        /// A null join list yields an empty string, so GetFromClause can call this without
        /// checking.
        /// </summary>
        private string GetJoinText( IEnumerable<JoinClause> list )
        {
            if( list == null )
                return string.Empty;
            return string.Join( StringResolver.GetString( 24621 ), list.Select( x => GenerateJoinText( x ) ).ToArray() );
        }

        /// <summary>
        /// The keyword is chosen by a separate test for each join type, and a type matching none of
        /// them gets no keyword. The condition and its connector are appended only when a condition
        /// exists, so a cross join without one ends after the table text.
        /// </summary>
        private string GenerateJoinText( JoinClause join )
        {
            var sb = new StringBuilder();
            if( join.Type == JoinType.Inner ) sb.Append( StringResolver.GetString( 24615 ) );
            if( join.Type == JoinType.Full ) sb.Append( StringResolver.GetString( 24588 ) );
            if( join.Type == JoinType.Cross ) sb.Append( StringResolver.GetString( 24602 ) );
            if( join.Type == JoinType.Left ) sb.Append( StringResolver.GetString( 25577 ) );
            if( join.Type == JoinType.Right ) sb.Append( StringResolver.GetString( 25542 ) );
            var table = GetRelationText( join.Right );
            sb.Append( table );
            if( join.Condition != null )
            {
                sb.Append( StringResolver.GetString( 25554 ) );
                var condition = GetExpressionText( join.Condition );
                sb.Append( condition );
            }
            return sb.ToString();
        }

        /// <summary>
        /// The right side of a join may be a table, a whole subquery rendered through the dialect,
        /// or a nested join rendered recursively. Any other relation renders as an empty string.
        /// </summary>
        private string GetRelationText( IRelationInfo relation )
        {
            var table = relation as TableReference;
            if( table != null )
                return GetTableText( table );
            var subQuery = relation as SelectQuery;
            if( subQuery != null )
                return RenderSelect( subQuery );
            var join = relation as JoinClause;
            if( join != null )
                return GenerateJoinText( join );
            return string.Empty;
        }

        /// <summary>
        /// Each part of the qualified name is escaped on its own and then joined. With an alias, a
        /// format string combines the name and the escaped alias.
        /// </summary>
        private string GetTableText( TableReference table )
        {
            var text = string.Join( StringResolver.GetString( 25559 ), table.QualifiedName.Select( x => EscapeId( x ) ).ToArray() );
            if( !string.IsNullOrEmpty( table.Alias ) )
            {
                return string.Format( StringResolver.GetString( 25513 ), text, EscapeId( table.Alias ) );
            }
            return text;
        }

        /// <summary>
        /// A WHERE clause appears only when a condition exists. Otherwise the placeholder is
        /// replaced by an empty string.
        /// </summary>
        public string GetWhereClause( SelectQuery query )
        {
            if( query.Where != null )
            {
                var expression = GetExpressionText( query.Where );
                return string.Format( StringResolver.GetString( 25505 ), expression);
            }
            return string.Empty;
        }

        /// <summary>
        /// Recursive entry point for every expression node, and a null expression gives an empty
        /// string. A unary operand is always wrapped when it is binary, while each side of a binary
        /// node is wrapped only when NeedWrap says so. BETWEEN bounds are always wrapped. Unary and
        /// binary formats come from ExpressionFormats by node type, so a node type with no entry
        /// there throws KeyNotFoundException.
        /// </summary>
        public string GetExpressionText( SqlExpression expression )
        {
            if( expression == null )
                return string.Empty;
            string _result = null;
            switch( expression )
            {
                case UnaryExpression2 operation:
                    _result = string.Format( ExpressionFormats[operation.NodeType],
                                             operation.Operand is BinaryExpression ? GetExpressionTextWrapped( operation.Operand ) : GetExpressionText( operation.Operand ) );
                    break;
                case BinaryExpression operation:
                    _result = string.Format( ExpressionFormats[operation.NodeType],
                                             NeedWrap( operation, operation.Left ) ? GetExpressionTextWrapped( operation.Left ) : GetExpressionText( operation.Left ),
                                             NeedWrap( operation, operation.Right ) ? GetExpressionTextWrapped( operation.Right ) : GetExpressionText( operation.Right ) );
                    break;
                case BetweenExpression _operation:
                    var _not = _operation.NodeType == ExpressionType.NotBetween;
                    _result = string.Format( StringResolver.GetString( 25535 ),
                                             GetExpressionText( _operation.Expression ), _not ? StringResolver.GetString( 25488 ) : StringResolver.GetString( 25496 ),
                                                 GetExpressionTextWrapped( _operation.From ),
                                                     GetExpressionTextWrapped( _operation.To ) );
                    break;
                case FunctionExpression function:
                    _result = string.Format( StringResolver.GetString( 25442 ), function.FunctionName, GetExpressionText( function.Arguments ) );
                    break;
                case LiteralExpression literal:
                    _result = FormatLiteral( literal.Value );
                    break;
                case ColumnReference column:
                    _result = string.Join( StringResolver.GetString( 25470 ), column.Name.Select( x => EscapeId( x ) ).ToArray() );
                    break;
                case WildcardExpression wildcard:
                    _result = string.Join( StringResolver.GetString( 25470 ), wildcard.Owner.Select( x => EscapeId( x ) ).Concat( new[] { StringResolver.GetString( 25462 ) } ).ToArray() );
                    break;
                case ArgumentList argumentList:
                    _result = string.Format( StringResolver.GetString( 25421 ), string.Join( StringResolver.GetString( 25433 ), argumentList.Expressions.Where( x => x != null ).Select( x => GetExpressionText( x ) ).ToArray() ) );
                    break;
                case ParameterExpression2 parameter:
                    _result = FormatParameter( parameter );
                    break;
            }
            // Reached when the node matches none of the cases above, so an unsupported expression
            // class fails instead of rendering as nothing.
            if( _result == null ) throw new InvalidOperationException();
            // A node marked as bracketed in the source gets one more wrapping, using the same
            // format as argument lists.
            return expression.IsBracketed ? string.Format( StringResolver.GetString( 25421 ), _result ) : _result;
        }

        /// <summary>
        /// Only binary children are ever wrapped. The wrap happens when ComparePriority returns a
        /// positive value for the parent's node type against the child's.
        /// </summary>
        private static bool NeedWrap( SqlExpression parent, SqlExpression child )
        {
            return child is BinaryExpression && ExpressionPriority.ComparePriority( parent.NodeType, child.NodeType ) > 0;
        }

        /// <summary>
        /// A bracketed expression was already wrapped by GetExpressionText, so it is returned as is
        /// to avoid a second wrapping.
        /// </summary>
        private string GetExpressionTextWrapped( SqlExpression expression )
        {
            var exprText = GetExpressionText( expression );
            return expression.IsBracketed ? exprText : string.Format( StringResolver.GetString( 25438 ), exprText );
        }

        /// <summary>
        /// A parameter without a name gets a fixed prefix plus the pre-incremented counter, so the
        /// first one is numbered 1 and the next 2. The counter belongs to the instance, so
        /// numbering continues across later renders with the same renderer. The counter is not
        /// touched when the dialect uses unnamed parameters.
        /// </summary>
        private string FormatParameter( ParameterExpression2 parameter )
        {
            if( _dialect.UnnamedParameters ) return ParameterSymbol;
            return string.Format( StringResolver.GetString( 25430 ), ParameterSymbol, string.IsNullOrEmpty( parameter.Name ) ? StringResolver.GetString( 25391 ) + ++_parametersCount : parameter.Name );
        }

        /// <summary>
        /// Trims the input and returns it untouched when it is empty or starts with the opening
        /// escape character. Otherwise it tries AutoEscapeChain and falls back to the trimmed text
        /// when that returns null.
        /// </summary>
        private string ProcessSqlExpression( string s )
        {
            if( string.IsNullOrEmpty( s ) )
                return s;
            s = s.Trim();
            if( string.IsNullOrEmpty( s ) ) return s;
            if( s.StartsWith( IdEscapeChars.Substring( 0, 1 ) ) )
                return s;
            return AutoEscapeChain( s ) ?? s;
        }

        /// <summary>
        /// Splits a dotted chain such as "dbo.My Table" into parts and trims each one. Every part
        /// made only of valid identifier characters or spaces is escaped with EscapeId. Any other
        /// part makes the whole method return null, so the caller keeps the original text.
        /// </summary>
        private string AutoEscapeChain( string s )
        {
            // Spaces are accepted inside a part because EscapeId will quote it. The digit rule
            // uses the position within the part, not within the whole chain.
            Func<string, bool> isLiteralId =
                    text =>
                    {
                        if( string.IsNullOrEmpty( text ) ) return false;
                        return text.Select( ( c, i ) => IsValidIdChar( c, i ) || c == ' ' ).All( x => x );
                    };
            if( string.IsNullOrEmpty( s ) )
                return null;
            // A first character that could not start an identifier rejects the whole chain at
            // once.
            if( !IsValidIdChar( s[0], 0 ) )
                return null;
            var ids = s.Split( '.' );
            for( var i = 0; i < ids.Length; i++ )
            {
                var id = ids[i].Trim();
                if( id == StringResolver.GetString( 25405 ) )
                {
                    // The special token is accepted only as the last part of the chain. Anywhere
                    // else it rejects the whole chain.
                    if( i != ids.Length - 1 ) return null;
                    ids[i] = id;
                }
                else if( isLiteralId( id ) )
                {
                    ids[i] = EscapeId( id );
                }
                else
                {
                    return null;
                }
            }
            return string.Join( StringResolver.GetString( 25407 ), ids );
        }

        /// <summary>
        /// Strings go through a format string, while other values use the invariant culture, so 1.5
        /// renders as "1.5" whatever the current culture. Convert.ToString gives an empty string
        /// for null.
        /// </summary>
        private static string FormatLiteral( object value )
        {
            if( value is string )
                return string.Format( StringResolver.GetString( 25395 ), value );
            return Convert.ToString( value, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Renders nothing when the list is null or empty. Otherwise each grouping expression is
        /// rendered and the results are joined with the separator string.
        /// </summary>
        public string GetGroupClause( SelectQuery query )
        {
            if( query.GroupBy != null && query.GroupBy.Count > 0 )
                return string.Format( StringResolver.GetString( 25353 ), string.Join( StringResolver.GetString( 25351 ), query.GroupBy.Select( c => GetExpressionText( c ) ).ToArray() ) );
            return string.Empty;
        }

        public string GetHavingClause( SelectQuery query )
        {
            if( query.Having != null )
            {
                var expression = GetExpressionText( query.Having );
                return string.Format( StringResolver.GetString( 25370 ), expression);
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders nothing when the list is null or empty. Otherwise each term is rendered by
        /// GetOrderByTermText and the terms are joined.
        /// </summary>
        public string GetOrderClause( SelectQuery query )
        {
            if( query.OrderBy != null && query.OrderBy.Count > 0 )
                return string.Format( StringResolver.GetString( 25367 ), string.Join( StringResolver.GetString( 25317 ),
                                                               query.OrderBy.Select( c => GetOrderByTermText( c ) ).ToArray() ) );
            return string.Empty;
        }

        /// <summary>
        /// NotSpecified is filtered out here, so GetDirectionText only ever sees an explicit
        /// direction.
        /// </summary>
        private string GetOrderByTermText( OrderByClause item )
        {
            var columns = GetExpressionText( item.By );
            if( item.Direction != OrderByDirection.NotSpecified )
            {
                var direction = GetDirectionText( item.Direction );
                return string.Format( StringResolver.GetString( 25336 ), columns, direction );
            }
            return columns;
        }

        /// <summary>
        /// Only Ascending and Descending are mapped. Any other value throws ArgumentException.
        /// </summary>
        private static string GetDirectionText( OrderByDirection orderByDirection )
        {
            switch( orderByDirection )
            {
                case OrderByDirection.Ascending:
                    return StringResolver.GetString( 25328 );
                case OrderByDirection.Descending:
                    return StringResolver.GetString( 25334 );
                default:
                    throw new ArgumentException();
            }
        }

        #endregion

        private readonly SqlDialect _dialect;
        /// <summary>
        /// Format strings shared by every instance, keyed by node type. Unary entries receive one
        /// argument and binary entries two, matching how GetExpressionText calls string.Format.
        /// </summary>
        private static readonly Dictionary<ExpressionType, string> ExpressionFormats =
                new Dictionary<ExpressionType, string>
                {
                    {ExpressionType.Not, StringResolver.GetString( 25291 )},
                    {ExpressionType.IsNull, StringResolver.GetString( 25283 )},
                    {ExpressionType.IsNotNull, StringResolver.GetString( 25311 )},
                    {ExpressionType.UnaryMinus, StringResolver.GetString( 25263 )},
                    {ExpressionType.And, StringResolver.GetString( 25252 )},
                    {ExpressionType.Or, StringResolver.GetString( 25264 )},
                    {ExpressionType.Plus, StringResolver.GetString( 25227 )},
                    {ExpressionType.Minus, StringResolver.GetString( 25221 )},
                    {ExpressionType.Multiple, StringResolver.GetString( 25247 )},
                    {ExpressionType.Divide, StringResolver.GetString( 25193 )},
                    {ExpressionType.Remainder, StringResolver.GetString( 25187 )},
                    {ExpressionType.RemainderLiteral, StringResolver.GetString( 25215 )},
                    {ExpressionType.In, StringResolver.GetString( 25163 )},
                    {ExpressionType.NotIn, StringResolver.GetString( 25158 )},
                    {ExpressionType.Like, StringResolver.GetString( 25175 )},
                    {ExpressionType.NotLike, StringResolver.GetString( 25124 )},
                    {ExpressionType.GreaterThan, StringResolver.GetString( 25141 )},
                    {ExpressionType.LessThan, StringResolver.GetString( 25103 )},
                    {ExpressionType.Equal, StringResolver.GetString( 25113 )},
                    {ExpressionType.NotEqual, StringResolver.GetString( 25107 )},
                    {ExpressionType.GreaterThanOrEqual, StringResolver.GetString( 24046 )},
                    {ExpressionType.LessThanOrEqual, StringResolver.GetString( 24057 )}
                };
        /// <summary>
        /// Numbers unnamed parameters, and it is never reset.
        /// </summary>
        private int _parametersCount;
        private readonly Func<SelectQuery, string> _getTopOptionFunc;
        /// <summary>
        /// Supplied by the dialect. It receives this renderer so it can call FillTemplate or the
        /// public clause methods.
        /// </summary>
        private readonly Func<SelectQuery, SqlRenderer, string> _renderSelectFunc;
    }

    /// <summary>
    /// Holds the whitespace cleanup that FillTemplate applies to its result.
    /// </summary>
    internal static class StringExtensions2
    {
        /// <summary>
        /// After trimming, a space is removed when another space or a line break follows it, or
        /// when a line break comes before it. Adjacent line breaks are reduced, and a CR LF pair is
        /// kept intact. For example "a  b" becomes "a b", and "a\r\n\r\nb" becomes "a\r\nb",
        /// because the LF at index 2 is followed by CR and the pair before it is removed. After
        /// each removal the index steps back so the same position is checked again.
        /// </summary>
        public static string CollapseWhiteSpaces( this string s )
        {
            if( string.IsNullOrEmpty( s ) ) return s;
            var sb = new StringBuilder( s.Trim() );
            for( var i = 0; i < sb.Length; i++ )
            {
                if( sb[i] == ' ' && ( sb[i + 1] == ' ' || sb[i + 1] == '\r' || sb[i + 1] == '\n' || sb[i - 1] == '\r' || sb[i - 1] == '\n' ) )
                {
                    sb.Remove( i, 1 );
                    i--;
                    continue;
                }
                if( sb[i] == '\r' && sb[i + 1] == '\n' || sb[i] != '\r' && sb[i] != '\n' || sb[i + 1] != '\r' && sb[i + 1] != '\n' )
                {
                    continue;
                }
                if( i - 1 >= 0 && sb[i - 1] == '\r' && sb[i] == '\n' )
                {
                    sb.Remove( i - 1, 2 );
                    i -= 2;
                }
                else
                {
                    sb.Remove( i, 1 );
                    i--;
                }
            }
            return sb.ToString();
        }
    }
}
