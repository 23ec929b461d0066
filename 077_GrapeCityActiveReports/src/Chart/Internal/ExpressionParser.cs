/*
 * Parses an expression string into a tree of ParseNode objects by recursive descent over tokens
 * from ExpressionTokenizer. Each grammar rule is a method that peeks at the current token id
 * through ScanDelimit, consumes expected tokens through InstallToken, and appends a node named
 * after the rule to its parent. Optional rules append their node only when it gained children.
 * Binary operators are chained in more_terms without precedence. Any mismatch throws
 * ParserException through ErrorMessage, and Parse also fails if tokens remain after the top-level
 * sequence.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class ExpressionParser
	{
		/// <summary>
		/// Tokenizer for the string being parsed, replaced by each Parse call. Every rule reads its
		/// current token, so a rule must take a token's lexeme before consuming that token.
		/// </summary>
		private ExpressionTokenizer thisCParser;

		public ExpressionParser()
		{}

		/// <summary>
		/// Optional suffix after an identifier: a dot member access, a numeric indexer or call
		/// arguments. Any other token leaves this node off the tree.
		/// </summary>
		private void AdditionIdMod( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "addition_id_mod", null );
			string strInputtoken = ScanDelimit();

			switch ( strInputtoken )
			{
				case "dot" :
					DoubleIdMod( tmpnode );
					break;
                case "lt_sq_bkt" :
                    IndexedIdMod( tmpnode );
                    break;
                case "lt_bkt" :
                    FuncCallMod( tmpnode );
                    break;
			}
			if ( tmpnode.Childs.Count > 0 )
				node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Parses '.' and an id, then another optional suffix, so a.b.c(1) nests each later suffix
		/// inside the previous one.
		/// </summary>
		private void DoubleIdMod( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "double_id_mod", null );

			string value = null;
			if (ScanDelimit() == "dot")
			{
				InstallToken( "dot" );
				tmpnode.Childs.Add( new ParseNode("dot", "." ) );
					
				// The lexeme is taken before InstallToken moves to the next token; InstallToken
				// then throws if the token after the dot is not an id.
				value = CurrentLexeme();
				InstallToken( "id" );
				tmpnode.Childs.Add( new ParseNode("id", value ) );
				
				AdditionIdMod( tmpnode );
			}
			else 
			{
				ParseError error_msg = new ParseError();
				error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
				error_msg.Message = "double_id_mod expected ";
				ErrorMessage( error_msg );
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Always throws, so no rule continues after reporting an error.
		/// </summary>
		private void ErrorMessage( ParseError error_msg )
		{
			throw new GrapeCity.ActiveReports.Chart.Parser.ParserException( error_msg );
		}

		/// <summary>
		/// An expression is one term plus any operator-term pairs; the case list holds the token
		/// ids that can begin a term.
		/// </summary>
		private void Expression( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "expression", null );

			switch ( ScanDelimit() )
			{
				case "minus":
				case "plus":
				case "str_const":
				case "xml":
				case "lt_bkt":
				case "numerical":
				case "id":
					Term( tmpnode );
					MoreTerms( tmpnode );
					break;
				default:
					ParseError error_msg = new ParseError();
					error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
					error_msg.Message = "expression expected ";
					ErrorMessage( error_msg );
					break;
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Parses a parenthesized argument list, which may be empty, with arguments separated by
		/// commas.
		/// </summary>
		private void FuncCallMod( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "func_call_mod", null );

			if (ScanDelimit() == "lt_bkt")
			{
				InstallToken( "lt_bkt" );
				tmpnode.Childs.Add( new ParseNode("lt_bkt", "(" ) );
				ParamsList( tmpnode );
				InstallToken( "rt_bkt" );
				tmpnode.Childs.Add( new ParseNode("rt_bkt", ")" ) );
			}
			else
			{
				ParseError error_msg = new ParseError();
				error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
				error_msg.Message = "func_call_mod expected ";
				ErrorMessage( error_msg );
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Peeks at the current token id without consuming it. Returns an empty string at the end
		/// of input, which matches no case in any rule.
		/// </summary>
		private string ScanDelimit()
		{
			if (((ExpressionTokenizer) thisCParser).CurrentToken == null)
			{
				return "";
			}
			return ((ExpressionTokenizer) thisCParser).CurrentToken.TokenId;
		}

		/// <summary>
		/// Only a single numerical token is accepted between the brackets. No further suffix is
		/// parsed after the closing bracket, so a dot following ] causes a parse error.
		/// </summary>
		private void IndexedIdMod( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "indexed_id_mod", null );

			string value = null;
			if (ScanDelimit() == "lt_sq_bkt")
			{
				InstallToken( "lt_sq_bkt" );
				tmpnode.Childs.Add( new ParseNode( "lt_sq_bkt", "[" ) );
				
				value = CurrentLexeme();
				InstallToken( "numerical" );
				tmpnode.Childs.Add( new ParseNode( "numerical", value ) );
				
				InstallToken( "rt_sq_bkt" );
				tmpnode.Childs.Add( new ParseNode( "rt_sq_bkt", "]" ) );
			}
			else 
			{
				ParseError error_msg = new ParseError();
				error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
				error_msg.Message = "indexed_id_mod expected ";
				ErrorMessage( error_msg );
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Consumes the current token only when its id equals tokenId, ignoring case. At end of
		/// input, or on a different token, it throws with the expected id; for a wrong token the
		/// message also gives the character position.
		/// </summary>
		private void InstallToken( string tokenId )
		{
			if ( ((ExpressionTokenizer) thisCParser).EndOfStream && ((ExpressionTokenizer) thisCParser).CurrentToken == null )
			{
				ParseError error_msg = new ParseError();
				error_msg.ErrorToken = null;
				error_msg.Message = "Unexpected End Of File. " + tokenId + " Expected.";
				ErrorMessage( error_msg );
				return;
			}
			else if ( string.Equals( ScanDelimit(), tokenId, StringComparison.InvariantCultureIgnoreCase ) )
			{
				thisCParser.NextToken();
				return;
			}
			ParseError error_msg2 = new ParseError();
			error_msg2.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
			error_msg2.Message = tokenId + " expected at char position " + ((ExpressionTokenizer) thisCParser).CurrentToken.Position.ToString( CultureInfo.CurrentCulture );
			ErrorMessage( error_msg2 );
		}

		/// <summary>
		/// Right-recursive list of further comma-separated expressions at the top level; each comma
		/// nests the next pair inside the previous more_expressions node.
		/// </summary>
		private void MoreExpressions( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "more_expressions", null );

			if ( ScanDelimit() == "comma" )
			{
				InstallToken( "comma" );
				tmpnode.Childs.Add( new ParseNode( "comma", "," ) );
				
				Expression(tmpnode);
				MoreExpressions( tmpnode );
			}
			if ( tmpnode.Childs.Count > 0 )
				node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Same shape as MoreExpressions, but for call arguments inside FuncCallMod.
		/// </summary>
		private void MoreParams( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "more_params", null );

			if ( ScanDelimit() == "comma" )
			{
				InstallToken( "comma" );
				tmpnode.Childs.Add( new ParseNode( "comma", "," ) );
				
				Expression( tmpnode );
				MoreParams( tmpnode );
			}
			if ( tmpnode.Childs.Count > 0 )
				node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Consumes operator-term pairs right-recursively with no precedence. For example, 1+2*3
		/// gives term 1, then more_terms holding +, term 2 and a nested more_terms holding * and
		/// term 3.
		/// </summary>
		private void MoreTerms( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "more_terms", null );

            switch (ScanDelimit())
            {
                case "minus":
                case "plus":
                case "asterisk":
                case "slash":
                    Op(tmpnode);
                    Term(tmpnode);
                    MoreTerms(tmpnode);
                    break;
            }
			if ( tmpnode.Childs.Count > 0 )
				node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Plus and minus are recorded under a sign node, the same node a unary sign produces in
		/// Term.
		/// </summary>
		private void Op( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "op", null );

			switch ( ScanDelimit() )
			{
				case "plus" :
				case "minus" :
					Sign( tmpnode );
					break;
                case "asterisk" :
                    InstallToken( "asterisk" );
                    tmpnode.Childs.Add( new ParseNode("asterisk", "*") );
                    break;
                case "slash" :
                    InstallToken( "slash" );
                    tmpnode.Childs.Add( new ParseNode("asterisk", "/") );
                    break;
				default :
					ParseError error_msg = new ParseError();
					error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
					error_msg.Message = "op expected ";
					ErrorMessage( error_msg );
					break;
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Empty parameter lists are allowed: when the next token cannot start an expression,
		/// nothing is consumed and no node is added.
		/// </summary>
		private void ParamsList( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "params_list", null );

            switch (ScanDelimit())
            {
                case "minus":
                case "plus":
                case "str_const":
				case "xml":
                case "lt_bkt":
                case "numerical":
                case "id":
                    Expression(tmpnode);
                    MoreParams(tmpnode);
                    break;
            }
			if ( tmpnode.Childs.Count > 0 )
				node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Creates a fresh tokenizer, loads the first token and parses one sequence. It throws if
		/// any token is left over, so trailing text is never silently dropped.
		/// </summary>
		public ParseNode Parse( string inputString )
		{
			thisCParser = new ExpressionTokenizer( inputString );
			thisCParser.NextToken();
			ParseNode myroot = Sequence();
			if ( !thisCParser.EndOfStream || ((ExpressionTokenizer) thisCParser).CurrentToken != null )
			{
				ParseError error_msg = new ParseError();
				error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
				error_msg.Message = "Unexpected token '" + ((ExpressionTokenizer) thisCParser).CurrentToken.Lexeme + "'";
				ErrorMessage( error_msg );
			}
			return myroot;
		}

		/// <summary>
		/// The root node; unlike the other rules, it is returned rather than appended to a parent.
		/// </summary>
		private ParseNode Sequence()
		{
			ParseNode node = new ParseNode( "sequence", null );

			switch ( ScanDelimit() )
			{
				case "minus":
				case "plus":
				case "str_const":
				case "xml":
				case "lt_bkt":
				case "numerical":
				case "id":
					Expression(node);
					MoreExpressions(node);
					break;
				default:
					ParseError error_msg = new ParseError();
					error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
					error_msg.Message = "sequence expected ";
					ErrorMessage( error_msg );
					break;
			}
			return node;
		}

		private void Sign( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "sign", null );

			switch ( ScanDelimit() )
			{
				case "plus" :
					InstallToken( "plus" );
					tmpnode.Childs.Add( new ParseNode("plus", "+") );
					break;
				case "minus" :
					InstallToken( "minus" );
					tmpnode.Childs.Add( new ParseNode("minus", "-") );
					break;
				default :
					ParseError error_msg = new ParseError();
					error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
					error_msg.Message = "sign expected ";
					ErrorMessage( error_msg );
					break;
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// The lexeme is read before the switch because InstallToken advances past it. A leading
		/// sign recurses into Term, so --1 nests two sign nodes. String constants are stored with
		/// their quotes restored, so the tree's text reproduces the quoted literal.
		/// </summary>
		private void Term( ParseNode node )
		{
			ParseNode tmpnode = new ParseNode( "term", null );

			string value = CurrentLexeme();

			switch ( ScanDelimit() )
			{
				case "id" :
					InstallToken( "id" );
					tmpnode.Childs.Add( new ParseNode("id", value ) );
					AdditionIdMod( tmpnode );
					break;
				case "lt_bkt" :
					InstallToken( "lt_bkt" );
					tmpnode.Childs.Add( new ParseNode("lt_bkt", "(" ) );
					Expression( tmpnode );
					InstallToken( "rt_bkt" );
					tmpnode.Childs.Add( new ParseNode("rt_bkt", ")" ) );
					break;
				case "plus" :
				case "minus" :
					Sign( tmpnode );
					Term( tmpnode );
					break;
				case "str_const" :
					InstallToken( "str_const" );
					tmpnode.Childs.Add( new ParseNode("str_const", "\"" + value + "\"") );
					break;
				case "xml":
					InstallToken( "xml" );
					tmpnode.Childs.Add( new ParseNode("xml", value ) );
					break;
				case "numerical" :
					InstallToken( "numerical" );
					tmpnode.Childs.Add( new ParseNode("numerical", value ) );
					break;
				default :
					ParseError error_msg = new ParseError();
					error_msg.ErrorToken = ((ExpressionTokenizer) thisCParser).CurrentToken;
					error_msg.Message = "term expected ";
					ErrorMessage( error_msg );
					break;
			}
			node.Childs.Add( tmpnode );
		}

		/// <summary>
		/// Returns null at end of input; every caller then fails in InstallToken or in a default
		/// case before that null could be stored in a node.
		/// </summary>
		private string CurrentLexeme()
		{
			Token curToken = ((ExpressionTokenizer)thisCParser).CurrentToken;
			if (curToken == null)
			{
				return null;
			}
			return curToken.Lexeme;
		}
	}
}
