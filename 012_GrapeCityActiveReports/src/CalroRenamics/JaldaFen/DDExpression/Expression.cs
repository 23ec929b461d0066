/*
 * Compiles a C#-like expression string into an Evaluator program and runs it. Parse() creates the
 * Evaluator and walks the text with a recursive-descent parser. There is one method per precedence
 * level, from ?: at the bottom down to primary expressions, and each method emits its operands
 * before its operator, so the Evaluator receives postfix code. Dotted identifiers wait in
 * m_idStack until ResolveIDStack turns them into class names, named items or member lookups, using
 * loaded assemblies and the registered named items. Add named items after setting Expr, then call
 * Parse() before Execute(), which hands the this object and the named items to the Evaluator.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;
using Lexer = GrapeCity.ActiveReports.Internal.ExpressionLexer;
using Resources = GrapeCity.ActiveReports.Internal.ExpressionResources;


namespace CalroRenamics.JaldaFen.DDExpression
{
	internal class Expression
	{
		/// <summary>
		/// Process-wide switch over reflection lookups. When it holds false, CheckForValidClassName
		/// finds no type even for instances built with allowReadTypes true. When it is null or
		/// true, only the per-instance flag decides.
		/// </summary>
		internal static bool? AllowReadTypes { get; set; }

		//Constructor
		public Expression()
		{
			Clear();
		}


		//Constructor
		public Expression( string expression, bool allowReadTypes )
		{
			// The instance flag decides whether identifiers and type names may be looked up as
			// public types in the loaded assemblies.
			Clear();

			m_lexer = new Lexer( expression );
			m_allowReadTypes = allowReadTypes;
		}


		//Clears All Object Members
		private void Clear()
		{
			// Resets the parse state and the named items. It leaves m_allowReadTypes, both event
			// subscriptions and DontThrowExceptionInResolveIDStack as they are.
			m_lexer = null;
			m_eval = null;
			m_errors = null;
			// The ID stack is always allocated, because the parse methods add to it without
			// checking for null.
			m_idStack = new ArrayList();
			m_thisObject = null;
			m_namedItems = null;
			m_namedValues = null;
		}


		//Parameters
		internal ArrayList Params
		{
			get
			{
				// Stays null until Parse() has created the Evaluator.
				if ( m_eval == null )
					return null;

				return m_eval.Params;
			}
		}


		//Parsed Expression
		public string Expr
		{
			get
			{
				return m_lexer.Expression;
			}

			set
			{
				// A new expression text drops the compiled Evaluator, the this object and every
				// named item, so AddNamedItem and SetThisObject must follow this setter.
				Clear();
				m_lexer = new Lexer( value );
			}
		}


		//Parse Expression, Return True On Success
		public bool Parse()
		{
			// Each call builds a new Evaluator and routes its value requests through OnFetchValue
			// to whoever subscribed to this object's GetNamedValue. The return value only reports
			// whether the whole expression parsed; syntax messages collect in m_errors.
			m_eval = new Evaluator();
			m_eval.GetNamedValue += OnFetchValue;
			return ( ParseExpression() );
		}


		//Fetch a Value using an external delegate.
		public void OnFetchValue( string name, out object result )
		{
			// Forwards an Evaluator request to the subscribed delegate. With no subscriber it
			// throws, so expressions that need named values must have a handler attached before
			// they run.
			if ( m_getNamedValue != null )
			{
				m_getNamedValue( name, out result );
				return;
			}

			//this is a runtime error, normally it would occur at Parse() or Execute()
			throw new Exception( Resources.DDExpressionException1 );
		}


		//ParseExpression
		private bool ParseExpression()
		{
			// Lowest precedence level: an optional ternary. Both branches are parsed at the ||
			// level, so a nested ?: inside a branch has to be parenthesised.
			bool result = ParseConditionalOrExpression();
			if ( !result )
				return false;

			Lexer.TokType next = m_lexer.Peek();
			if ( next == Lexer.TokType.Question )
			{
				m_lexer.GetToken();

				result = ParseConditionalOrExpression();
				if ( !result )
				{
					AddSyntaxError( "Expecting expression after '?'" );
					return false;
				}

				// A missing ':' records an error, but the third operand is still parsed and the
				// IfTrue opcode is still emitted.
				Lexer.TokType colon = m_lexer.GetToken();
				if ( colon != Lexer.TokType.Colon )
					AddSyntaxError( "Expecting ':' in   expr1 ? expr2 : expr2" );

				result = ParseConditionalOrExpression();
				if ( !result )
				{
					AddSyntaxError( "Expecting expression ':' " );
					return false;
				}

				// The condition, the true branch and the false branch are already emitted in that
				// order, so IfTrue follows all three operands.
				m_eval.PushOp( Opcodes.IfTrue );
				return true;
			}

			return true;
		}


		/// <summary>
		/// Each binary level loops here, emitting the operator after its right operand, so chains
		/// are left-associative: a || b || c becomes a b Cond_Or c Cond_Or.
		/// </summary>
		private bool ParseConditionalOrExpression()
		{
			if(false == ParseConditionalAndExpression())
				return false;

			while(m_lexer.Peek() == Lexer.TokType.OrCond)
			{
				m_lexer.GetToken();

				if(false == ParseConditionalAndExpression())
				{
					AddSyntaxError("Expection expression after ||" );
					return false;
				}

				// Emitted after both operands. Any decision about short-circuiting is left to the
				// Evaluator.
				m_eval.PushOp( Opcodes.Cond_Or );
			}

			return true;
		}


		/// <summary>
		/// Binds tighter than || and looser than |, following the C# precedence order kept by this
		/// chain of methods.
		/// </summary>
		private bool ParseConditionalAndExpression()
		{
			if(false == ParseInclusiveOrExpression())
				return false;

			while(m_lexer.Peek() == Lexer.TokType.AndCond)
			{
				m_lexer.GetToken();

				if(false == ParseInclusiveOrExpression())
				{
					AddSyntaxError("Expection expression after &&" );
					return false;
				}

				m_eval.PushOp( Opcodes.And );
			}

			return true;
		}


		/// <summary>
		/// Bitwise |, one level above &amp;&amp; and below ^.
		/// </summary>
		private bool ParseInclusiveOrExpression()
		{
			if(false == ParseExclusiveOrExpression())
				return false;

			while(m_lexer.Peek() == Lexer.TokType.Or)
			{
				m_lexer.GetToken();

				if(false == ParseExclusiveOrExpression())
				{
					AddSyntaxError("Expection expression after |" );
					return false;
				}

				m_eval.PushOp( Opcodes.Or );
			}

			return true;
		}


		/// <summary>
		/// Bitwise ^, between | and &amp;.
		/// </summary>
		private bool ParseExclusiveOrExpression()
		{
			if(false == ParseAndExpression())
				return false;

			while(m_lexer.Peek() == Lexer.TokType.Xor)
			{
				m_lexer.GetToken();

				if(false == ParseAndExpression())
				{
					AddSyntaxError("Expection expression after ^" );
					return false;
				}

				m_eval.PushOp( Opcodes.Xor );
			}

			return true;
		}


		/// <summary>
		/// Bitwise &amp;, the last binary level above equality.
		/// </summary>
		private bool ParseAndExpression()
		{
			if(false == ParseEqualityExpression())
				return false;

			while(m_lexer.Peek() == Lexer.TokType.And)
			{
				m_lexer.GetToken();

				if(false == ParseEqualityExpression())
				{
					AddSyntaxError("Expection expression after &" );
					return false;
				}

				m_eval.PushOp( Opcodes.And );
			}

			return true;
		}


		private bool ParseEqualityExpression()
		{
			bool result = ParseRelationalExpression();
			if ( !result )
				return false;

			Lexer.TokType next = m_lexer.Peek();
			// The peeked operator is kept in next so that both the error message and the opcode
			// choice after the right operand refer to the same token.
			while ( next == Lexer.TokType.EQCond || next == Lexer.TokType.NoteQ )
			{
				m_lexer.GetToken();

				result = ParseRelationalExpression();
				if ( !result )
				{
					if ( next == Lexer.TokType.EQCond )
						AddSyntaxError( "Expection expression after ==" );
					else
						AddSyntaxError( "Expection expression after !=" );

					return false;
				}

				if ( next == Lexer.TokType.EQCond )
					m_eval.PushOp( Opcodes.Equal );
				else
					m_eval.PushOp( Opcodes.NotEqual );

				next = m_lexer.Peek();
			}

			return true;
		}


		private bool ParseRelationalExpression()
		{
			bool result = ParseShiftExpression();
			if ( !result )
				return false;
			Lexer.TokType next = m_lexer.Peek();
			// The operator text is read before the token is consumed and is used only in the error
			// message. The is and as keywords are parsed at this relational level, as in C#.
			string s = m_lexer.GetTokenStr();
			while ( (next == Lexer.TokType.Less) || (next == Lexer.TokType.Greater) ||
				(next == Lexer.TokType.LessEQ) || (next == Lexer.TokType.GreaterEQ) ||
				( next == Lexer.TokType.Is || next == Lexer.TokType.As ) )
			{
				m_lexer.GetToken();

				result = ParseShiftExpression();
				if ( !result )
				{
					AddSyntaxError( string.Format( "Expection expression after {0}", s ) );
					return false;
				}

				// The right operand is parsed by ParseShiftExpression, so is and as take a full
				// shift-level expression, not just a type name.
				switch ( next )
				{
					case Lexer.TokType.Less:
						m_eval.PushOp( Opcodes.Less );
						break;
					case Lexer.TokType.Greater:
						m_eval.PushOp( Opcodes.Greater );
						break;
					case Lexer.TokType.LessEQ:
						m_eval.PushOp( Opcodes.LessEqual );
						break;
					case Lexer.TokType.GreaterEQ:
						m_eval.PushOp( Opcodes.GreaterEqual );
						break;
					case Lexer.TokType.Is:
						m_eval.PushOp( Opcodes.Is );
						break;
					case Lexer.TokType.As:
						m_eval.PushOp( Opcodes.As );
						break;
				}

				next = m_lexer.Peek();
				s = m_lexer.GetTokenStr();
			}

			return true;
		}


		/// <summary>
		/// Shift operators bind tighter than relational ones and looser than + and -.
		/// </summary>
		private bool ParseShiftExpression()
		{
			bool result = ParseAdditiveExpression();
			if ( !result )
				return false;
			Lexer.TokType next = m_lexer.Peek();
			string s = m_lexer.GetTokenStr();
			while ( next == Lexer.TokType.ShiftLeft || next == Lexer.TokType.ShiftRight )
			{
				m_lexer.GetToken();

				result = ParseAdditiveExpression();
				if ( !result )
				{
					AddSyntaxError( string.Format( "Expection expression after {0}", s ) );
					return false;
				}

				if ( next == Lexer.TokType.ShiftLeft )
					m_eval.PushOp( Opcodes.ShiftLeft );
				else
					m_eval.PushOp( Opcodes.ShiftRight );
				next = m_lexer.Peek();
				s = m_lexer.GetTokenStr();
			}

			return true;
		}


		private bool ParseAdditiveExpression()
		{

			bool result = ParseMultiplicativeExpression();
			if ( !result )
				return false;

			Lexer.TokType next = m_lexer.Peek();
			string s = m_lexer.GetTokenStr();
			// Example: "1 + 2 * 3" parses 1, then the loop sees Plus and
			// ParseMultiplicativeExpression emits 2 3 Multiply before Add is pushed. The output is
			// 1 2 3 Multiply Add.
			while ( next == Lexer.TokType.Plus || next == Lexer.TokType.Minus )
			{
				m_lexer.GetToken();

				result = ParseMultiplicativeExpression();
				if ( !result )
				{
					AddSyntaxError( string.Format( "Expection expression after {0}", s ) );
					return false;
				}

				if ( next == Lexer.TokType.Plus )
					m_eval.PushOp( Opcodes.Add );
				else
					m_eval.PushOp( Opcodes.Sub );

				next = m_lexer.Peek();
				s = m_lexer.GetTokenStr();
			}


			return true;
		}

		/// <summary>
		/// Handles *, / and %. The loop runs until the next token is none of them; for example, "8
		/// / 4 / 2" emits 8 4 Divide 2 Divide.
		/// </summary>
		private bool ParseMultiplicativeExpression()
			{
				//parse left operand
				bool result = ParseUnaryExpression();
				if (!result)
					return false;

				//check if there's an operand, if so process it
				var next = m_lexer.Peek();
				var s = m_lexer.GetTokenStr();

				while (true)
				{
					switch (next)
					{
						case Lexer.TokType.Multiply:
						{
							m_lexer.GetToken();
							result = ParseUnaryExpression();
							if (!result)
							{
								AddSyntaxError(string.Format("Expection expression after {0}", s));
								return false;
							}

							m_eval.PushOp(Opcodes.Multiply);
							break;
						}
						case Lexer.TokType.Divide:
						{
							m_lexer.GetToken();
							result = ParseUnaryExpression();
							if (!result)
							{
								AddSyntaxError(string.Format("Expection expression after {0}", s));
								return false;
							}

							m_eval.PushOp(Opcodes.Divide);
							break;
						}
						case Lexer.TokType.Mod:
						{
							m_lexer.GetToken();
							result = ParseUnaryExpression();
							if (!result)
							{
								AddSyntaxError(string.Format("Expection expression after {0}", s));
								return false;
							}

							m_eval.PushOp(Opcodes.Mod);
							break;
						}
						// Any other token ends this level successfully and leaves that token for
						// the caller.
						default:
							return true;
				}
				next = m_lexer.Peek();
				s = m_lexer.GetTokenStr();
			}
		}


		/// <summary>
		/// Prefix operators recurse into themselves, so "- - x" emits x ReverseSign ReverseSign.
		/// </summary>
		private bool ParseUnaryExpression()
		{
			bool result;
			Lexer.TokType next = m_lexer.Peek();

			switch ( next )
			{
				case Lexer.TokType.Plus:
					// Unary plus is consumed without emitting anything.
					m_lexer.GetToken();
					return ParseUnaryExpression();

				case Lexer.TokType.Minus:
					m_lexer.GetToken();
					result = ParseUnaryExpression();
					// The operator is pushed after its operand, even when the operand failed to
					// parse; in that case the false result is returned.
					m_eval.PushOp( Opcodes.ReverseSign );
					return ( result );

				case Lexer.TokType.Multiply:		// * Also Unsafe code token
					m_lexer.GetToken();
					result = ParseUnaryExpression();
					m_eval.PushOp( Opcodes.Dereference );
					return ( result );

				case Lexer.TokType.Complement:   // Bitwise Complement
					m_lexer.GetToken();
					result = ParseUnaryExpression();
					m_eval.PushOp( Opcodes.BitwiseComplement );
					return ( result );

				case Lexer.TokType.Not:   // Logical Negation
					m_lexer.GetToken();
					result = ParseUnaryExpression();
					m_eval.PushOp( Opcodes.Cond_Not );
					return ( result );

				// A '(' can start either a cast such as "(int)x" or a parenthesised expression
				// such as "(a + b)". The cast is tried first. On failure the lexer position is
				// restored and the recorded errors are discarded, so the primary-expression path
				// starts clean.
				case Lexer.TokType.OpenParen:
				{
					// Try to parse a cast expression
					int nPos = m_lexer.Position;
					result = ParseCastExpression();
					if ( result )
						return ( true );

					// If failed, then back up and try something else
					m_lexer.Position = nPos;
					m_errors.Clear();
				    break;
				}
			}

			return ParsePrimaryExpression();
		}		//end func ParseUnaryExpression


		/// <summary>
		/// Expects '(' type ')' unary-expression. The cast opcode is emitted after the operand so
		/// that the Evaluator converts the value already on its stack.
		/// </summary>
		private bool ParseCastExpression()
		{
			Lexer.TokType next = m_lexer.GetToken();
			if ( next != Lexer.TokType.OpenParen )
				return false;

			// get the type
			bool result = ParseType( out Type targetType );
			// ParseType returns true with a null type for tokens it does not recognise, so both
			// results are checked.
			if ( !result || targetType == null )
			{
				AddSyntaxError( "Expecting type in cast expression" );
				return false;
			}

			// next char should be a ')'
			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.CloseParen )
			{
				AddSyntaxError( "Expecting ')' in cast expression" );
				return false;
			}

			// Get unary expression
			result = ParseUnaryExpression();

			// push cast onto Evaluator stack
			m_eval.PushCast( targetType );

			return ( result );
		}		//end func ParseCastExpression


		/// <summary>
		/// Emits literals and keyword forms directly. Identifiers are only collected into
		/// m_idStack, and the tail of the method handles element access, invocation and '.' chains
		/// before resolving what was collected.
		/// </summary>
		private bool ParsePrimaryExpression()
		{
			bool result;
			Lexer.TokType next = m_lexer.Peek();

			switch ( next )
			{
				case Lexer.TokType.True:
					m_lexer.GetToken();
					m_eval.PushValue( true );
					break;

				case Lexer.TokType.False:
					m_lexer.GetToken();
					m_eval.PushValue( false );
					break;

				case Lexer.TokType.Null:
					m_lexer.GetToken();
					m_eval.PushValue( null );
					break;

				// The lexer supplies the converted numeric value, so the token text is not parsed
				// here.
				case Lexer.TokType.Integer:
				case Lexer.TokType.Real:
					m_lexer.GetToken();
					m_eval.PushValue( m_lexer.TokenValue );
					break;

				case Lexer.TokType.Character:
					m_lexer.GetToken();
					// Only the first character of the character token text is used.
					m_eval.PushValue( m_lexer.GetTokenStr()[0] );
					break;

				case Lexer.TokType.String:
					m_lexer.GetToken();
					m_eval.PushValue( m_lexer.GetTokenStr() );
					break;

				case Lexer.TokType.SizeOf:				         // Keyword
				 	// A well-formed sizeof expression still ends in an exception from ParseSizeOf,
				 	// so it never yields a value.
				 	return ParseSizeOf();

				case Lexer.TokType.TypeOf:				         // Keyword
					ParseTypeOf();
					break;

				case Lexer.TokType.This:		// this keyword
					m_lexer.GetToken();
					m_eval.PushOp( Opcodes.This );
					break;

				case Lexer.TokType.New:		// new keyword
					ParseObjectCreationExpression();
					break;

				case Lexer.TokType.OpenParen:
					m_lexer.GetToken();
					result = ParseExpression();
					if (!result)
						return ( false );

				    next = m_lexer.GetToken();
				    if (next != Lexer.TokType.CloseParen)
				    {
				        AddSyntaxError("Expecting ) in parenthesized expression");
				        return false;
				    }

				    break;

				// Keyword type names push the matching System type so that it can be used as a
				// static target.
				case Lexer.TokType.Bool:
				{
					Type t = Type.GetType( "System.Boolean" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Byte:
				{
					Type t = Type.GetType( "System.Byte" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Char:
				{
					Type t = Type.GetType( "System.Char" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Decimal:
				{
					Type t = Type.GetType( "System.Decimal" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Double:
				{
					Type t = Type.GetType( "System.Double" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Float:
				{
					Type t = Type.GetType( "System.Single" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Int:
				{
					Type t = Type.GetType( "System.Int32" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Long:
				{
					Type t = Type.GetType( "System.Int64" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Object:
				{
					Type t = Type.GetType( "System.Object" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.SByte:
				{
					Type t = Type.GetType( "System.SByte" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Short:
				{
					Type t = Type.GetType( "System.Int16" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.StringType:
				{
					Type t = Type.GetType( "System.String" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Uint:
				{
					Type t = Type.GetType( "System.UInt32" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.Ulong:
				{
					Type t = Type.GetType( "System.UInt64" );
					m_eval.PushTypeName( t );
				    break;
				}

				case Lexer.TokType.UShort:
				{
					Type t = Type.GetType( "System.UInt16" );
					m_eval.PushTypeName( t );
				    break;
				}

				// Collects a dotted chain of identifiers; a period that is not followed by an
				// identifier is consumed without adding a part.
				case Lexer.TokType.Identifier:			// either an id, or a class.id, or a namespace.class.id, or a method call id(), etc, resolve this in the next section
				{
					m_lexer.GetToken();
					string name = m_lexer.GetTokenStr();

					next = m_lexer.Peek();
					var idParts = new ArrayList();
					idParts.Add( name );
					while ( next == Lexer.TokType.Period )
					{
						m_lexer.GetToken();

						next = m_lexer.Peek();
						if ( next == Lexer.TokType.Identifier )
						{
							m_lexer.GetToken();
							idParts.Add( m_lexer.GetTokenStr() );
							name += ( "." + m_lexer.GetTokenStr() );
							next = m_lexer.Peek();
						}
					}

					// For a call, each part goes on the stack separately so that the invocation
					// code can pop the last part as the method name: "Math.Max(" stores Math and
					// Max. Without a call, the joined text "Fields.Count" is stored as one entry
					// and split later by ResolveIDStack if needed.
					if ( m_lexer.Peek() == Lexer.TokType.OpenParen )
					{
						for ( int i = 0; i < idParts.Count; i++ )
							m_idStack.Add( (string)(idParts[i]) );
					}
					else
						m_idStack.Add( name );

				    break;
				}

				// Not included:  predefined_type, pointer_member_access , pointer_element_access, sizeof_expression, checked_expression, unchecked_expression

				case Lexer.TokType.OpenBracket:
					{
						// Bracketed names let field names contain spaces: the identifiers in
						// "[Order Date]" are joined with single spaces into "Order Date".
						m_lexer.GetToken();						// read the '[' which indicates a field name

						next = m_lexer.GetToken();
						string fieldName = "";
						while ( next == Lexer.TokType.Identifier || next == Lexer.TokType.Period )
						{
							string part = m_lexer.GetTokenStr();
							if ( next == Lexer.TokType.Period )
								fieldName += ".";
							else
							{
								if ( fieldName.Length > 0 )
								fieldName += " ";
							 fieldName += part;
							}
							next = m_lexer.GetToken();
						}

						// Any token other than an identifier or a period ends the name, and that
						// token must be ']'.
						if ( next != Lexer.TokType.CloseBracket )
						{
							AddSyntaxError( "Expecting ] in field name" );
							return false;
						}

						// An empty pair of brackets is an error because nothing would be put on
						// the ID stack.
						if ( fieldName.Length > 0 )
							m_idStack.Add( fieldName );
						else
						{
							AddSyntaxError( "Expecting field name" );
							return false;
						}

				        break;
				    }

				default:
					AddSyntaxError( "Expecting primary expression" );
					return false;
			}	//end switch

			next = m_lexer.Peek();

			// Array Access
			if ( next == Lexer.TokType.OpenBracket )
			{
				m_lexer.GetToken();

				// The pending identifiers are resolved to a target before the index values are
				// parsed, and the index operation then takes listCount index values.
				ResolveIDStack();
				result = ParseExpressionList( out int listCount );
				if ( !result )
					return false;

				next = m_lexer.GetToken();
				if ( next != Lexer.TokType.CloseBracket )
				{
					AddSyntaxError( "Expecting ] in element access" );
					return false;
				}

				// The Evaluator receives the resolved target followed by listCount index values;
				// for example, "a[1, 2]" gives a count of 2.
				m_eval.PushArrayAccess( listCount );

				next = m_lexer.Peek();
			}

			// Invocation Expression
			else if ( next == Lexer.TokType.OpenParen )
			{
				// The method name is taken from the top of the ID stack, and the entries below it
				// are resolved as the call target. This relies on the identifier branch having
				// pushed the name as the last entry.
				int listCount = 0;
				string methodName = (string)m_idStack[m_idStack.Count-1];
				m_idStack.RemoveAt( m_idStack.Count - 1 );
				ResolveIDStack();

				m_lexer.GetToken();

				// An empty argument list is checked first, because ParseArgumentList needs at
				// least one expression.
				if ( m_lexer.Peek() != Lexer.TokType.CloseParen )
				{
					result = ParseArgumentList( out listCount );
					if ( !result )
						return false;
				}

				next = m_lexer.GetToken();
				if ( next != Lexer.TokType.CloseParen )
				{
					AddSyntaxError( "Expecting ) in invocation expression" );
					return false;
				}

				m_eval.PushInvoke( methodName, listCount );

				next = m_lexer.Peek();
			}

			// A period after the primary continues a member chain by parsing the next primary.
			// Entries still on the ID stack are not resolved yet, so later parts can still join
			// them.
			if ( next == Lexer.TokType.Period )
			{
				m_lexer.GetToken();				// read the period   ( + or not )
				return ParsePrimaryExpression();
			}

			// Whatever identifiers remain are turned into Evaluator operations here; with an empty
			// stack this does nothing.
			ResolveIDStack();

			return true;
		}		//end func ParsePrimaryExpression


		/// <summary>
		/// Turns the collected identifier parts into operations. The longest leading run of parts
		/// that names a public class becomes PushClassName; otherwise a first part that is a named
		/// item becomes PushNamedItem. After either, each remaining part becomes a PushGetMember.
		/// </summary>
		private void ResolveIDStack()
		{
			string name;
			int i;

			if ( m_idStack.Count == 0 )
				return;

			bool done;
			do
			{
				i = 0;

				var sb = new System.Text.StringBuilder();
				int count = m_idStack.Count;
				int classCount = 0;
				string mboxClass;
				bool done2 = false;
				int start = -1;
				string mbox = null;
				done = false;
				// Skipped when the first part is a named item, so named items take priority over
				// type names with the same text.
				if ( false == CheckForKnownIdentifiers( (string)m_idStack[0] ) )
				{
					classCount = 0;
					for ( int j = 0; j < count; j++ )
					{
						// Once a class has been found, further parts are joined with '+', the
						// reflection form for nested types; before that they are joined with '.'.
						// The last matching prefix wins.
						if ( classCount != 0 )
						{
							if ( start == -1 )
								sb.Append( "." );
							else
								sb.Append( "+" );
						}
						sb.Append( (string)m_idStack[j] );
						mboxClass = sb.ToString();
						if ( CheckForValidClassName( mboxClass ) != null )
						{
							start = j + 1;
							mbox = mboxClass;
						}
						classCount++;
					}
				}

				int first;
				// The class prefix has already been matched; loading its type again and pushing it
				// means that member lookups start at index start.
				if ( start != -1 )
				{
					Type cz = CheckForValidClassName( mbox );
					if ( cz != null )
					{
						done2 = true;
						m_eval.PushClassName( cz );
						i++;
						sb = new System.Text.StringBuilder();
						classCount = 0;
					}
					first = start;
					sb = new System.Text.StringBuilder();
				}
				else
				{
					first = 0;
					sb = new System.Text.StringBuilder();
				}

				classCount = 0;
				for ( int j = first; j < count; j++ )
				{
					if ( classCount != 0 )
						sb.Append( "." );
					sb.Append( (string)m_idStack[j] );
					name = sb.ToString();
					classCount++;
					// After a class or named item has been pushed, every following part is a
					// separate member access on the previous result.
					if ( done2 )
					{
						m_eval.PushGetMember( name );
						i++;
						sb = new System.Text.StringBuilder();
						classCount = 0;
					}
					else
					{
						Type cz = CheckForValidClassName( name );
						if ( cz != null )
						{
							done2 = true;
							m_eval.PushClassName( cz );
							i++;
							sb = new System.Text.StringBuilder();
							classCount = 0;
						}
						// Only the very first part may name a named item; a match there stops
						// class-name building for the rest.
						if ( j == 0 )
						{
							if ( CheckForKnownIdentifiers( name ) )
							{
								done2 = true;
								m_eval.PushNamedItem( name );
								i++;
								sb = new System.Text.StringBuilder();
								classCount = 0;
							}
						}
					}
				}
				// A single stored entry such as "Fields.Count" that matched nothing is split at
				// each '.' into "Fields" and "Count", and the loop runs again on the parts.
				// Entries without a period leave done false and end the loop.
				if ( count == 1 && i == 0 )
				{
					int str = 0;
					for ( int j = 0; j < sb.Length; j++ )
					{
						char ch = sb[j];
						if ( ch.CompareTo( '.' ) == 0 )
						{
							if ( str == 0 )
								m_idStack.Clear();
							m_idStack.Add( sb.ToString( str, j - str ) );
							str = j + 1;
						}
					}
					if ( str > 0 )
					{
						m_idStack.Add( sb.ToString( str, sb.Length - str ) );
						done = true;
					}
				}
			}
			while ( done );

			// The count i comes from the last pass only. Nothing resolved means an exception
			// unless the caller has turned that off through DontThrowExceptionInResolveIDStack.
			if ( ( i == 0 ) && ( DontThrowExceptionInResolveIDStack == false ) )
				throw new Exception( Resources.DDExpressionException1 );

			m_idStack.Clear();		// clear out our ID stack
		}


		//Check for a public class definition in the loaded assemblies
		private Type CheckForValidClassName( string className )
		{
			// Both gates must allow lookups: this instance's flag and, when it is set, the static
			// AllowReadTypes.
			if ( !m_allowReadTypes )
				return null;

			if ( AllowReadTypes.HasValue )
			{
				if ( !AllowReadTypes.Value )
					return null;
			}

			Assembly[] a = AppDomain.CurrentDomain.GetAssemblies();

			// Assemblies are searched in the order the AppDomain returns them, and the first
			// public match wins. Type.IsPublic is false for nested types, so only top-level public
			// types are returned.
			for ( int i = 0, n = a.Length; i < n; ++i )
			{
				Type t = a[i]?.GetType( className );
				if ( t != null && t.IsPublic )
				{
					return t;
				}
			}

			return null;
		}


		// Fires when it needs to know if a name has been defined via AddNamedItem( string )
        internal event CheckNamedItemHandler CheckNamedItem
		{
			// Subscriptions are swapped in with Interlocked.CompareExchange instead of a lock; if
			// another thread changed the field between the read and the swap, the loop retries
			// with the new value.
			add
			{
				CheckNamedItemHandler handler = m_checkNamedItem;
                CheckNamedItemHandler handler2;
				do
				{
					handler2 = handler;
					CheckNamedItemHandler handler3 = (CheckNamedItemHandler)Delegate.Combine( handler2, value );
					handler = Interlocked.CompareExchange<CheckNamedItemHandler>( ref m_checkNamedItem, handler3, handler2 );
				}
				while ( handler != handler2 );
			}
			remove
			{
				CheckNamedItemHandler handler = m_checkNamedItem;
                CheckNamedItemHandler handler2;
				do
				{
					handler2 = handler;
                    CheckNamedItemHandler handler3 = (CheckNamedItemHandler)Delegate.Remove( handler2, value );
					handler = Interlocked.CompareExchange<CheckNamedItemHandler>( ref m_checkNamedItem, handler3, handler2 );
				}
				while ( handler != handler2 );
			}
		}


		/// <summary>
		/// The callback is consulted only after at least one named item has been added with
		/// AddNamedItem; until then every name is unknown.
		/// </summary>
		private bool CheckForKnownIdentifiers( string name )
		{
			if ( m_namedItems == null )
				return ( false );

			if ( m_namedItems.Contains( name ) )
				return true;

			return ( m_checkNamedItem != null && m_checkNamedItem( name ) );
		}


		/// <summary>
		/// Checks the full sizeof(type) syntax and then always throws, so sizeof is recognised but
		/// not supported.
		/// </summary>
		private bool ParseSizeOf()
		{
			Lexer.TokType next = m_lexer.GetToken();
			if ( next != Lexer.TokType.SizeOf )
			{
				AddSyntaxError( "Expecting 'sizeof' keyword" );
				return false;
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.OpenParen )
			{
				AddSyntaxError( "Expecting ( in sizeof expression" );
				return false;
			}

			bool result = ParseUnmanagedType( out _ );
			if ( !result )
			{
				AddSyntaxError( "Expecting unmanaged type in sizeof expression" );
				return false;
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.CloseParen )
			{
				AddSyntaxError( "Expecting ) in sizeof expression" );
				return false;
			}

			throw new Exception( Resources.DDExpressionException2 );
		}


		/// <summary>
		/// Accepts typeof(void) as well as any type that ParseType can resolve, and emits the Type
		/// through PushTypeOf.
		/// </summary>
		private bool ParseTypeOf()
		{
			Lexer.TokType next = m_lexer.GetToken();
			if ( next != Lexer.TokType.TypeOf )
			{
				AddSyntaxError( "Expecting 'typeof' keyword" );
				return false;
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.OpenParen )
			{
				AddSyntaxError( "Expecting ( in typeof expression" );
				return false;
			}

			Type t = null;
			if ( m_lexer.Peek() == Lexer.TokType.Void )
			{
				m_lexer.GetToken();
				t = typeof(void);
			}
			else
			{
				bool result = ParseType( out t );
				if ( !result || t == null )
				{
					AddSyntaxError( "Expecting type in typeof expression" );
					return false;
				}
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.CloseParen )
			{
				AddSyntaxError( "Expecting ) in typeof expression" );
				return false;
			}

			if ( t == null )
				throw new Exception( Resources.DDExpressionException3 );

			m_eval.PushTypeOf( t );

			return true;
		}


		/// <summary>
		/// Expects new Type(args). The Type value is pushed after the arguments, and then
		/// PushCreateObject is given the argument count, so the Evaluator finds the Type on top of
		/// the arguments.
		/// </summary>
		private bool ParseObjectCreationExpression()
		{
			Lexer.TokType next = m_lexer.GetToken();
			if ( next != Lexer.TokType.New )
			{
				AddSyntaxError( "Expecting 'new' keyword" );
				return false;
			}

			bool result = ParseType( out Type t );
			if ( !result || t == null )
			{
				AddSyntaxError( "Expecting data type after new keyword" );
				return false;
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.OpenParen )
			{
				AddSyntaxError( "Expecting ( in typeof expression" );
				return false;
			}

			int listCount = 0;
			if ( m_lexer.Peek() != Lexer.TokType.CloseParen )
			{
				result = ParseArgumentList( out listCount );
				if ( !result )
				{
					AddSyntaxError( "Expecting argument list in object create expression" );
					return false;
				}
			}

			next = m_lexer.GetToken();
			if ( next != Lexer.TokType.CloseParen )
			{
				AddSyntaxError( "Expecting ) in typeof expression" );
				return false;
			}

			m_eval.PushValue( t );
			m_eval.PushCreateObject( listCount );

			return true;
		}


		/// <summary>
		/// Parses comma-separated full expressions and counts them. At least one expression is
		/// required, and a trailing comma makes the next ParseExpression fail.
		/// </summary>
		private bool ParseExpressionList( out int listCount )
		{
			listCount = 0;
			while ( true )
			{
				bool result = ParseExpression();
				if ( !result )
					return false;

				listCount++;

				if ( m_lexer.Peek() == Lexer.TokType.Comma )
					m_lexer.GetToken();
				else
					break;
			}

			return true;
		}


		private bool ParseArgumentList( out int listCount )
		{
			return ParseExpressionList( out listCount );
		}


		private bool ParseUnmanagedType( out Type sysType )
		{
			return ParseType( out sysType );
		}


		/// <summary>
		/// Keyword types map directly to their System types. Identifiers go through
		/// ResolveTypeName, and other tokens are left unconsumed with a null type while still
		/// returning true.
		/// </summary>
		private bool ParseType( out Type type )
		{
			type = null;
			Lexer.TokType next = m_lexer.Peek();

			switch ( next )
			{
				case Lexer.TokType.Bool:
					m_lexer.GetToken();
					type = typeof(bool);
					break;

				case Lexer.TokType.Decimal:
					m_lexer.GetToken();
					type = typeof(decimal);
					break;

				case Lexer.TokType.SByte:
					m_lexer.GetToken();
					type = typeof(sbyte);
					break;

				case Lexer.TokType.Byte:
					m_lexer.GetToken();
					type = typeof(byte);
					break;

				case Lexer.TokType.Short:
					m_lexer.GetToken();
					type = typeof(short);
					break;

				case Lexer.TokType.UShort:
					m_lexer.GetToken();
					type = typeof(ushort);
					break;

				case Lexer.TokType.Int:
					m_lexer.GetToken();
					type = typeof(int);
					break;

				case Lexer.TokType.Uint:
					m_lexer.GetToken();
					type = typeof(uint);
					break;

				case Lexer.TokType.Long:
					m_lexer.GetToken();
					type = typeof(long);
					break;

                case Lexer.TokType.Ulong:
					m_lexer.GetToken();
					type = typeof(ulong);
					break;

				case Lexer.TokType.Char:
					m_lexer.GetToken();
					type = typeof(char);
					break;

				case Lexer.TokType.Float:
					m_lexer.GetToken();
					type = typeof(float);
					break;

				case Lexer.TokType.Double:
					m_lexer.GetToken();
					type = typeof(double);
					break;

				case Lexer.TokType.Object:
					m_lexer.GetToken();
					type = typeof(object);
					break;

				case Lexer.TokType.StringType:
					m_lexer.GetToken();
					type = typeof(string);
					break;

				case Lexer.TokType.Identifier:		// Not a build in type, so parse for delimited to build in type
				{
					string sType = CollectDelimitedPart();
					type = ResolveTypeName( sType );
				    break;
				}

				default:
					break;
			}

			// Normally at this point in the spec, we would process any number of Array Tokens "[" "]" to build up an array type,
            // however we will have to throw an exception here, since we are on a different platform.
			if ( m_lexer.Peek() == Lexer.TokType.OpenBracket )
			{
				// Array types are not supported: with a resolved type an exception is thrown,
				// while an unresolved name simply fails.
				if ( type == null )
					return false;
				throw new Exception( Resources.DDExpressionException4 );
			}

			return true;
		}


		/// <summary>
		/// First tries the whole dotted name. Otherwise it builds prefixes, switching to '+' after
		/// the first class match to reach nested types. A type is returned only when the last
		/// matching prefix covers every part: for "Outer.Inner", the prefix "Outer+Inner" must
		/// resolve.
		/// </summary>
		private Type ResolveTypeName( string name )
		{
			Type cz;

			cz = CheckForValidClassName( name );
			if ( cz != null )
				return ( cz );

			string[] parts = name.Split( new []{'.'});

			int mboxClass = -1;
			Type mbox = null;
			var sb = new System.Text.StringBuilder();

			for ( int i = 0; i < parts.Length; i++ )
			{
				if ( mboxClass != -1 )
					sb.Append( "+" );
				else if ( i != 0 )
					sb.Append( "." );
				sb.Append( parts[i] );
				string mboxClassName = sb.ToString();
				cz = CheckForValidClassName( mboxClassName );
				if ( cz != null )
				{
					mboxClass = i + 1;
					mbox = cz;
				}
			}

			if ( mboxClass != parts.Length )
				return null;

			return ( mbox );
		}


		/// <summary>
		/// Reads identifier (. identifier)* and returns the text with periods. If a period is not
		/// followed by an identifier, that period is still consumed and appended, as in "a.".
		/// </summary>
		private string CollectDelimitedPart()
		{
			var sb = new System.Text.StringBuilder();

			Lexer.TokType next = m_lexer.Peek();
			while ( next == Lexer.TokType.Identifier )
			{
				m_lexer.GetToken();			// read the id we didnt store in the peek
				sb.Append( m_lexer.GetTokenStr() );

				next = m_lexer.Peek();
				if ( next != Lexer.TokType.Period )
					break;

				m_lexer.GetToken();			// read the period    // we didnt store this in the peek either
				sb.Append( "." );

				next = m_lexer.Peek();

			}

			return ( sb.ToString() );
		}


		/// <summary>
		/// The list is created on first use, so m_errors stays null after an error-free parse.
		/// </summary>
		private void AddSyntaxError( string Message )
		{
			m_errors ??= new ArrayList();

			m_errors.Add( Message );
		}


		/// <summary>
		/// Requires a prior successful Parse(); m_eval is null before it.
		/// </summary>
		public object Execute()
		{
			//determine what has to happen at execution time, then execute it.
			object result = m_eval.Execute( m_thisObject, m_namedItems, m_namedValues );

			// The Evaluator reports a runtime failure by returning the exception as its result,
			// and it is raised here so that callers never get an exception as a value.
			var exception = result as Exception;
			if ( exception != null )
				throw exception;

			return ( result );
		}


		//Set The "this" object
		public void SetThisObject( object Value )
		{
			// Becomes the target of the this keyword, which is passed to the Evaluator at Execute
			// time.
			m_thisObject = Value;
		}


		//GetValue Event
		internal event GetNamedValueHandler GetNamedValue
		{
			// Same lock-free add and remove loop as CheckNamedItem. OnFetchValue reads this field,
			// so it must be set before Execute needs a named value.
			add
			{
				GetNamedValueHandler handler = m_getNamedValue;
				GetNamedValueHandler handler2;
				do
				{
					handler2 = handler;
					GetNamedValueHandler handler3 = (GetNamedValueHandler)Delegate.Combine( handler2, value );
					handler = Interlocked.CompareExchange<GetNamedValueHandler>( ref m_getNamedValue, handler3, handler2 );
				}
				while ( handler != handler2 );
			}
			remove
			{
				GetNamedValueHandler handler = m_getNamedValue;
				GetNamedValueHandler handler2;
				do
				{
					handler2 = handler;
					GetNamedValueHandler handler3 = (GetNamedValueHandler)Delegate.Remove( handler2, value );
					handler = Interlocked.CompareExchange<GetNamedValueHandler>( ref m_getNamedValue, handler3, handler2 );
				}
				while ( handler != handler2 );
			}
		}


		//NamedItems
		public void AddNamedItem( string name, object Value )
		{
			// Names and values are kept in parallel lists, and the same index pairs each name with
			// its value. Duplicate names are not rejected.
			if ( m_namedItems == null )
			{
				m_namedItems = new ArrayList();
				m_namedValues = new ArrayList();
			}

			m_namedItems.Add( name );
			m_namedValues.Add( Value );
		}


		//class data members

		private bool m_allowReadTypes;

		/// <summary>
		/// Holds the token position that the parse methods advance; ParseUnaryExpression saves and
		/// restores it to backtrack.
		/// </summary>
		private Lexer m_lexer;				// our lexical analyzer
		private Evaluator	m_eval;					// our evaluation stack

		/// <summary>
		/// Identifier parts waiting for ResolveIDStack, which empties it after every resolution.
		/// </summary>
		private ArrayList m_idStack;						// our ID stack, we have a special manner in which we need to process these
        private ArrayList m_errors;						// Have we encountered errors along the way?
		private object m_thisObject;						// the "this" reference

		/// <summary>
		/// Set together with m_namedValues by AddNamedItem, and null until the first item is added.
		/// </summary>
		private ArrayList m_namedItems;
		private ArrayList m_namedValues;


		// Named Item Callback
		internal delegate bool CheckNamedItemHandler( string name );
        private CheckNamedItemHandler m_checkNamedItem;

		// Named Value Callback
		internal delegate void GetNamedValueHandler( string name, out object Value);
		private GetNamedValueHandler m_getNamedValue;

		/// <summary>
		/// When true, an identifier chain that resolves to nothing is dropped silently instead of
		/// throwing.
		/// </summary>
		internal bool DontThrowExceptionInResolveIDStack;

	}		//end class Expression

}		//end namespace CalroRenamics.JaldaFen.DDExpression
