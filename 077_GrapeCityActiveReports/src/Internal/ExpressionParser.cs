/*
 * Turns an expression string in a C#-like syntax into a postfix operation stream for an evaluator.
 * It parses by recursive descent, with one method per precedence level from the conditional
 * operator down to primary expressions, and each level calls the tighter one first. Every method
 * pushes its operands before its operator, so "a + b" reaches the evaluator as a, b, Add.
 * Identifier chains wait in m_idStack until ResolveIDStack turns them into class references, named
 * items or member reads, using public types of loaded assemblies and names given to AddNamedItem
 * or accepted by CheckNamedItem. Callers set the expression, register named items and the this
 * object, call Parse, then Execute.
 */
using System;
using System.Collections;
using Opcodes = CalroRenamics.JaldaFen.DDExpression.Opcodes;
using ExpressionEvaluator2 = CalroRenamics.JaldaFen.DDExpression.Evaluator;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
	// Expression parser uses the LL(1) grammer from the Language Specification
	//

	internal class ExpressionParser 
	{
		/// <summary>
		/// Source of tokens: Peek looks one token ahead without consuming, GetToken consumes, and
		/// Position is saved and restored when a cast attempt has to be undone.
		/// </summary>
		private ExpressionLexer m_lexer ;
		/// <summary>
		/// Receives the postfix operation stream; Parse replaces it, so operations from an earlier
		/// Parse never mix with a new one.
		/// </summary>
		private ExpressionEvaluator2 m_eval ;
		/// <summary>
		/// Identifier parts seen by primary parsing but not yet emitted; ResolveIDStack drains it
		/// and leaves it empty whenever it returns normally.
		/// </summary>
		private ArrayList m_idStack ;
		internal delegate bool CheckNamedItemHandler(string name) ;
		/// <summary>
		/// Second chance for a name not found in m_namedItems; CheckForKnownIdentifiers asks it
		/// only after at least one AddNamedItem call, so with no registered items this handler is
		/// never consulted.
		/// </summary>
		internal event CheckNamedItemHandler CheckNamedItem ;
		/// <summary>
		/// Syntax error messages; created on the first error, so it stays null while parsing has
		/// found none.
		/// </summary>
		private ArrayList m_errors ;
		/// <summary>
		/// Names registered by AddNamedItem; index i here matches index i of m_namedValues, and
		/// both lists are handed to the evaluator on Execute.
		/// </summary>
		private ArrayList m_namedItems ;
		private ArrayList m_namedValues ;
		/// <summary>
		/// Object passed to the evaluator at Execute time as the target of the 'this' keyword.
		/// </summary>
		private object m_thisObject ;
		
		/// <summary>
		/// When true, an identifier chain that resolves to nothing is dropped without emitting any
		/// operation instead of throwing.
		/// </summary>
		internal bool DontThrowExceptionInResolveIDStack = false ;
		
		
		public ExpressionParser()
		{
			this.Clear() ;
		}
		
		public ExpressionParser(string expr)
		{
			this.Clear() ;
			m_lexer = new ExpressionLexer(expr) ;
		}
		
		/// <summary>
		/// Also drops named items, the this object and the evaluator, so any registration made
		/// before a new expression is assigned has to be repeated.
		/// </summary>
		private void Clear()
		{
			m_lexer = null ;
			m_eval = null ;
			m_errors = null ;
			m_idStack = new ArrayList() ;
			m_thisObject = null ;
			m_namedItems = null ;
			m_namedValues = null ;
		}
		
		/// <summary>
		/// Null until Parse has created an evaluator.
		/// </summary>
		internal ArrayList Params
		{
			get
			{
				if(m_eval == null)
					return null ;
				return m_eval.Params ;
			}	
		}
		
		public string Expr 
		{
			get 
			{
				return m_lexer.Expression ;	
			}
			set 
			{
				// Assigning a new expression resets all parse state, including named items and the
				// this object.
				Clear() ;
				m_lexer = new ExpressionLexer(value); 
			}
		}

		
		// Expression -> ConditionalExpression
		// ConditionalExpression ->
		//			ConditionalOrExpression
		//			ConditionalOrExpression ? Expression : Expression
		
		public bool Parse()
		{
			// A fresh evaluator per Parse call; the handler below routes its named value requests
			// to this parser's GetNamedValue event.
			m_eval = new ExpressionEvaluator2() ;
			m_eval.GetNamedValue += new ExpressionEvaluator2.NamedValueHandler (OnFetchValue);
			return ParseExpression() ;
		}

		/// <summary>
		/// Bridges evaluator lookups of named values to the GetNamedValue event; with no
		/// subscriber, evaluation stops with an exception instead of going on with an unset value.
		/// </summary>
		public void OnFetchValue(string propertyName, out object retObject)
		{			
			if(GetNamedValue != null)
			{
				GetNamedValue(propertyName, out retObject);
				return ;
			}

			// if the control has not handler for GetNamedValue then do not allow
			// the expression to proceed further.
			throw new Exception(ExpressionResources.DDExpressionException1);
			
		}

		/// <summary>
		/// Lowest precedence level: an || chain, optionally followed by "? expr : expr".
		/// </summary>
		private bool ParseExpression()
		{
			if(! ParseConditionalOrExpression())
				return false ;

			ExpressionLexer.TokType tok = m_lexer.Peek() ;
			if( tok == ExpressionLexer.TokType.Question)
			{
				//			ConditionalOrExpression ? Expression : Expression
				m_lexer.GetToken();

				// Both branches are parsed at the || level, not through ParseExpression, so a
				// conditional nested inside a branch needs parentheses, which send it back through
				// ParsePrimaryExpression.
				if(! ParseConditionalOrExpression())
				{
					AddSyntaxError("Expecting expression after '?'") ;
					return false ;
				}

				tok = m_lexer.GetToken() ;
				if(tok != ExpressionLexer.TokType.Colon)
				{
					AddSyntaxError("Expecting ':' in   expr1 ? expr2 : expr2") ;
				}

				if(! ParseConditionalOrExpression())
				{
					AddSyntaxError("Expecting expression ':' ") ;
					return false ;
				}
				
				// By now the condition and both branch values are on the stream, so "c ? 1 : 2"
				// yields c, 1, 2, IfTrue.
				m_eval.PushOp(Opcodes.IfTrue) ;
				return true ;

			}
			
			// ConditionalOrExpression 
			return true ;
		}
		
		// expr1 || expr2 || expr3 
		//		   and so on 
		private bool ParseConditionalOrExpression()
		{
			//	AndCondionalExpression || AndCondionalExpression
			if(! ParseConditionalAndExpression())
				return false ;

			// Each pass folds the next operand into the running result, giving left associativity:
			// "a || b || c" yields a, b, Cond_Or, c, Cond_Or.
			while(m_lexer.Peek() == ExpressionLexer.TokType.OrCond)
			{
				m_lexer.GetToken(); 	// ||
				
				if(! ParseConditionalAndExpression())
				{	
					AddSyntaxError("Expection expression after ||") ;
					return false ;
				}

				m_eval.PushOp(Opcodes.Cond_Or) ;
			}
			return true ;
		}
		
		// expr1 && expr2 
		//	and so on
		private bool ParseConditionalAndExpression()
		{
			// <InclusiveOrExpression> && <InclusiveOrExpression>
			if(! ParseInclusiveOrExpression())
				return false ;

			// Same loop shape one precedence step tighter, so "a || b && c" yields a, b, c, the &&
			// operation, then Cond_Or.
			while(m_lexer.Peek() == ExpressionLexer.TokType.AndCond)
			{
				m_lexer.GetToken(); 	// &&
				
				if(! ParseInclusiveOrExpression())
				{	
					AddSyntaxError("Expection expression after &&") ;
					return false ;
				}

				m_eval.PushOp(Opcodes.And) ;
			}
			return true ;
		}
		
		//    	expr1 | expr2 | expr3
		//   and  so on
		private bool ParseInclusiveOrExpression()
		{
			if(! ParseExclusiveOrExpression())
				return false ;

			while(m_lexer.Peek() == ExpressionLexer.TokType.Or)
			{
				m_lexer.GetToken(); 	// |
				
				if(! ParseExclusiveOrExpression())
				{	
					AddSyntaxError("Expection expression after |") ;
					return false ;
				}

				m_eval.PushOp(Opcodes.Or) ;
			}
			return true ;
		}
		
		//	expr1 ^ expr2 ^ expr3 
		//  and so on
		private bool ParseExclusiveOrExpression()
		{
			if(! ParseAndExpression())
				return false ;

			while(m_lexer.Peek() == ExpressionLexer.TokType.Xor)
			{
				m_lexer.GetToken(); 	// ^
				
				if(! ParseAndExpression())
				{	
					AddSyntaxError("Expection expression after ^") ;
					return false ;
				}

				m_eval.PushOp(Opcodes.Xor) ;
			}
			return true ;
		}
		
		// expr1 & expr2 & expr3 
		//  and so on
		private bool ParseAndExpression()
		{
			if(! ParseEqualityExpression())
				return false ;

			// & binds tighter than ^ and looser than == and !=, matching the C# order of these
			// levels.
			while(m_lexer.Peek() == ExpressionLexer.TokType.And)
			{
				m_lexer.GetToken(); 	// &
				
				if(! ParseEqualityExpression())
				{	
					AddSyntaxError("Expection expression after &") ;
					return false ;
				}

				m_eval.PushOp(Opcodes.And) ;
			}
			return true ;
		}
		
		// expr EQCond? ( expr | expr is DataType )  
		// expr NEQ ? ( expr | expr is DataType ) 
		private bool ParseEqualityExpression()
		{
			if(! ParseRelationalExpression())
				return false ;

			// Mixed == and != chains fold left to right: "a == b != c" yields a, b, Equal, c,
			// NotEqual.
			while(true)
			{
				ExpressionLexer.TokType type = m_lexer.Peek();
				if(type != ExpressionLexer.TokType.EQCond && type != ExpressionLexer.TokType.NoteQ)
					break ;
				m_lexer.GetToken();
				if(! ParseRelationalExpression())
				{
					if(type == ExpressionLexer.TokType.EQCond)
						AddSyntaxError("Expection expression after ==") ;
					else
						AddSyntaxError("Expection expression after !=") ;
					return false ;
				}

				if(type == ExpressionLexer.TokType.EQCond)
					m_eval.PushOp(Opcodes.Equal);
				else
					m_eval.PushOp(Opcodes.NotEqual);
			}
			return true ;
		}

		private bool ParseRelationalExpression()
		{
			// Operands of <, >, <=, >=, is and as are shift expressions, so "a + 1 < b" compares
			// the sum; the right side of is or as goes through primary parsing, where type
			// keywords push a type name instead of a value.
			if(! ParseShiftExpression())
				return false ;

			// Chains such as "a < b < c" are accepted and fold left: a, b, Less, c, Less.
			while(true)
			{
				ExpressionLexer.TokType tokType = m_lexer.Peek() ;
				string tokStr = m_lexer.GetTokenStr();

				// ShiftExpr
				//		ShiftExpr < RelationalExpr 
				// 		ShiftExpr > RelationalExpr 
				//		ShiftExpr <= RelationalExpr 
				//		ShiftExpr >= RelationalExpr 
				//		ShiftExpr is DataType
				//		ShiftExpr as DataType 
				if( tokType == ExpressionLexer.TokType.Less || 
					tokType == ExpressionLexer.TokType.Greater || 
					tokType == ExpressionLexer.TokType.LessEQ ||
					tokType == ExpressionLexer.TokType.GreaterEQ || 
					tokType == ExpressionLexer.TokType.Is ||
					tokType == ExpressionLexer.TokType.As 
				   )
				{
					m_lexer.GetToken() ;
					if(! ParseShiftExpression())
					{
						AddSyntaxError(string.Format("Expection expression after {0}", tokStr)) ;
						return false ;
					}

					// The token kind captured before the operand was parsed selects the opcode,
					// since the lexer has moved past the operator by now.
					switch(tokType)
					{
						case ExpressionLexer.TokType.Less :
							m_eval.PushOp(Opcodes.Less) ;
							break ;
						case ExpressionLexer.TokType.Greater :
							m_eval.PushOp(Opcodes.Greater) ;
							break ;
						case ExpressionLexer.TokType.LessEQ :
							m_eval.PushOp(Opcodes.LessEqual) ;
							break ;
						case ExpressionLexer.TokType.GreaterEQ :
							m_eval.PushOp(Opcodes.GreaterEqual) ;
							break ;
						case ExpressionLexer.TokType.Is :
							m_eval.PushOp(Opcodes.Is) ;
							break ;
						case ExpressionLexer.TokType.As :
							m_eval.PushOp(Opcodes.As) ;
							break ;
					}
				}
				else 
					// no more relational operators so the expression is OK
					break ;
				
			}
			return true ;
		}
		
		// expr << expr 
		// or 
		// expr >> expr 
		private bool ParseShiftExpression()
		{
			if(! ParseAdditiveExpression())
				return false ;

			// Shift sits between the relational and additive levels: "1 << 2 + 1" yields 1, 2, 1,
			// Add, ShiftLeft, a shift by 3.
			while(true)
			{
				ExpressionLexer.TokType tokType = m_lexer.Peek() ;
				string tokStr = m_lexer.GetTokenStr();
				if(tokType != ExpressionLexer.TokType.ShiftLeft && tokType != ExpressionLexer.TokType.ShiftRight)
					break ;
				
				m_lexer.GetToken() ;
					
				if(! ParseAdditiveExpression())
				{
					AddSyntaxError(string.Format("Expection expression after {0}", tokStr)) ;
					return false ;
				}
					
				if(tokType == ExpressionLexer.TokType.ShiftLeft)
					m_eval.PushOp(Opcodes.ShiftLeft);
				else 
					m_eval.PushOp(Opcodes.ShiftRight);
			}
			return true ;
		}

		private bool ParseAdditiveExpression()
		{
			if(! ParseMultiplicativeExpression())
				return false ;

			// Trace of "1 + 2 * 3": the first multiplicative call pushes 1, '+' is consumed, the
			// second call pushes 2, 3, Multiply, then Add follows, so multiplication binds
			// tighter; "8 - 3 - 2" yields 8, 3, Sub, 2, Sub, which is 3.
			while(true)
			{
				// MultiplicativeExpression 
				//		MultiplicativeExpr + AdditiveExpr 
				// 		MultiplicativeExpr - AdditiveExpr 
				ExpressionLexer.TokType tokType = m_lexer.Peek() ;
				string tokStr = m_lexer.GetTokenStr();
				if(tokType != ExpressionLexer.TokType.Plus && tokType != ExpressionLexer.TokType.Minus)
					break ;
				
				m_lexer.GetToken() ;
					
				if(! ParseMultiplicativeExpression())
				{
					AddSyntaxError(string.Format("Expection expression after {0}", tokStr)) ;
					return false ;
				}
					
				if(tokType == ExpressionLexer.TokType.Plus)
					m_eval.PushOp(Opcodes.Add);
				else 
					m_eval.PushOp(Opcodes.Sub);
			}
			return true ;
		}
		
		// multiplicative expr 
		// MultiplicativeExpr *  UnaryExpr 
		// MultiplicativeExpr / UnaryExpr 
		// MultiplicativeExpr % UnaryExpr 
		private bool ParseMultiplicativeExpression()
		{
			if(! ParseUnaryExpression())
				return false ;

			while(true)
			{
				ExpressionLexer.TokType tokType = m_lexer.Peek() ;
				string tokStr = m_lexer.GetTokenStr();
				if(tokType != ExpressionLexer.TokType.Multiply && tokType != ExpressionLexer.TokType.Divide && tokType != ExpressionLexer.TokType.Mod)
					break ;
				
				m_lexer.GetToken() ;
					
				if(! ParseUnaryExpression())
				{
					AddSyntaxError(string.Format("Expection expression after {0}", tokStr)) ;
					return false ;
				}
					
				// Only '%' remains at this point, so anything that is neither * nor / gets Mod.
				if(tokType == ExpressionLexer.TokType.Multiply)
					m_eval.PushOp(Opcodes.Multiply);
				else if(tokType == ExpressionLexer.TokType.Divide)
					m_eval.PushOp(Opcodes.Divide);
				else 
					m_eval.PushOp(Opcodes.Mod);
			}
			return true ;
		}


		// unary-expression:
		// 		primary 
		// 		+ unary-expression
		// 		- unary-expression
		// 		* unary-expression
		//		~ unary-expression
		//		! unary-expression
		//		cast-expression 
		private bool ParseUnaryExpression()
		{
			// Prefix operators recurse and push their opcode after the operand, so "-x" yields x,
			// ReverseSign and "-~x" yields x, BitwiseComplement, ReverseSign; a leading '+' emits
			// nothing.
			ExpressionLexer.TokType tokType = m_lexer.Peek() ;
			
			switch(tokType)
			{
				case ExpressionLexer.TokType.Plus :
				{
					m_lexer.GetToken();
					return ParseUnaryExpression();
				}
				case ExpressionLexer.TokType.Minus :
				{
					m_lexer.GetToken();
					bool status = ParseUnaryExpression();
					m_eval.PushOp(Opcodes.ReverseSign);
					return status ;
				}
				case ExpressionLexer.TokType.Multiply :
				{
					m_lexer.GetToken();
					bool status = ParseUnaryExpression();
					m_eval.PushOp(Opcodes.Dereference);
					return status ;
				}
				case ExpressionLexer.TokType.Complement :
				{
					m_lexer.GetToken();
					bool status = ParseUnaryExpression();
					m_eval.PushOp(Opcodes.BitwiseComplement);
					return status ;
				}
				case ExpressionLexer.TokType.Not :
				{
					m_lexer.GetToken();
					bool status = ParseUnaryExpression();
					m_eval.PushOp(Opcodes.Cond_Not);
					return status ;
				}
				case ExpressionLexer.TokType.OpenParen :
				{
					// '(' may start either a cast or a parenthesized expression, and one token of
					// lookahead cannot tell them apart. A cast is therefore tried first, and the
					// lexer is rewound to this position if it fails.
					int mark = m_lexer.Position ;
					if(ParseCastExpression())
					{
						return true ;
					}

					m_lexer.Position = mark ;
					// Messages from the failed cast attempt are discarded so they are not reported
					// for an expression that parses correctly as parentheses.
					m_errors.Clear() ;
					return ParsePrimaryExpression() ;
				}
				default :
				{
					return ParsePrimaryExpression() ;	
				}
			}
		}
		
		// ( TypeName ) expr 
		private bool ParseCastExpression()
		{
			// cast-expresison:
			//			( datatype ) unary-expression
			if(m_lexer.GetToken() != ExpressionLexer.TokType.OpenParen)
				return false ;
			
			Type tp ;
			// ParseType reports success with a null type when no type is present, as in "(a + b)"
			// where a names no type; the null check turns that into a failed cast and so into the
			// parenthesized fallback.
			if( ! ParseType(out tp) || tp == null)
			{
				AddSyntaxError("Expecting type in cast expression") ;
				return false ;
			}
			
			if(m_lexer.GetToken() != ExpressionLexer.TokType.CloseParen)
			{
				AddSyntaxError("Expecting ')' in cast expression") ;
				return false ;
			}
			
			// The cast operand is a unary expression, so "(int)x * 2" casts only x: x, the cast to
			// int, 2, Multiply.
			bool retVal = ParseUnaryExpression() ;
			m_eval.PushCast(tp);
			return retVal ;
		}
		
		private bool ParsePrimaryExpression()
		{
			// Handles one primary, then any postfix index, call or '.' continuation.
			ExpressionLexer.TokType tokType = m_lexer.Peek() ;
			Type tp = null ;
	
			switch(tokType)
			{
					#region Evaluate literal types
				// Literal tokens are consumed and pushed as constants; numeric values come from
				// the lexer's TokenValue after GetToken.
				case ExpressionLexer.TokType.True :
					m_lexer.GetToken();
					m_eval.PushValue(true) ;
					break ;
				case ExpressionLexer.TokType.False :
					m_lexer.GetToken();
					m_eval.PushValue(false) ;
					break ;
				case ExpressionLexer.TokType.Null :
					m_lexer.GetToken();
					m_eval.PushValue(null) ;
					break ;
				case ExpressionLexer.TokType.Integer :
					m_lexer.GetToken();
					m_eval.PushValue(m_lexer.TokenValue);
					break ;
				case ExpressionLexer.TokType.Real :
					m_lexer.GetToken();
					m_eval.PushValue(m_lexer.TokenValue);
					break ;
				case ExpressionLexer.TokType.Character :
					m_lexer.GetToken();
					// A character literal's value is the first character of its token text.
					m_eval.PushValue(m_lexer.GetTokenStr()[0]) ;
					break ;
				case ExpressionLexer.TokType.String :
					m_lexer.GetToken();
					m_eval.PushValue(m_lexer.GetTokenStr()) ;
					break ;
				#endregion
					
				#region Evaluate keywords
				case ExpressionLexer.TokType.SizeOf :
					return ParseSizeOf();
				case ExpressionLexer.TokType.TypeOf :
					ParseTypeOf();
					break ;
				// Emits the This opcode; the actual object is the one given to SetThisObject,
				// supplied at Execute.
				case ExpressionLexer.TokType.This :
					m_lexer.GetToken();
					m_eval.PushOp(Opcodes.This);
					break ;
				case ExpressionLexer.TokType.New :
					ParseObjectCreationExpression();
					break ;
				case ExpressionLexer.TokType.OpenParen :
				{
					// Reached for "( expr )" after the cast attempt in ParseUnaryExpression
					// failed; the inner expression uses the full grammar again, including the
					// conditional operator.
					m_lexer.GetToken();
					// ( expr ) 
					if(! ParseExpression())
						return false ;

					tokType = m_lexer.GetToken();
					if(tokType == ExpressionLexer.TokType.CloseParen)
						break ;
					
					AddSyntaxError("Expecting ) in parenthesized expression") ;
					return false ;
				}
				#endregion
					
				#region Evaluate DataTypes (Bool, Byte, Char, Float, etc)
				// Keyword type names in value position push a type name, which is what the right
				// side of is and as needs.
				case ExpressionLexer.TokType.Bool :	
					tp = typeof(bool) ;	
					m_eval.PushTypeName(tp) ;
					break ;
				case ExpressionLexer.TokType.Byte :	
					tp = typeof(byte) ;
					m_eval.PushTypeName(tp) ;	
					break ;
				case ExpressionLexer.TokType.Char :
					tp =typeof (char);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Decimal :
					tp = typeof (decimal);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Double :
					tp = typeof (double);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Float :
					tp = typeof (float);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Int :
					tp = typeof (int);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Long :
					tp = typeof (long);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Object :
					tp = typeof (object);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.SByte :
					tp = typeof (sbyte);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Short :
					tp = typeof (short);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.StringType :
					tp = typeof (string);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Uint :
					tp = typeof (uint);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.Ulong :
					tp = typeof (ulong);
					m_eval.PushTypeName(tp);
					break;
				case ExpressionLexer.TokType.UShort :
					tp = typeof (ushort);
					m_eval.PushTypeName(tp);
					break;
				#endregion
					
				#region Evaluate Identifiers '.', '(', and '['
				// Reads a dotted identifier chain such as a.b.c into both a list of parts and a
				// joined string; nothing is emitted until ResolveIDStack runs.
				case ExpressionLexer.TokType.Identifier :
				{
					m_lexer.GetToken();
					string idStr = m_lexer.GetTokenStr() ;
					tokType = m_lexer.Peek() ;
					ArrayList list = new ArrayList();
					list.Add(idStr) ;
					while(tokType == ExpressionLexer.TokType.Period)
					{
						// check whether it is an identifier 
						m_lexer.GetToken();
						tokType = m_lexer.Peek() ;
						if(tokType == ExpressionLexer.TokType.Identifier)
						{
							m_lexer.GetToken();
							list.Add(m_lexer.GetTokenStr());
							idStr = idStr + "." + m_lexer.GetTokenStr() ;
							tokType = m_lexer.Peek() ;
						}
					}

					// check whether the next character is '('
					// this ensures that the operator is not a ClassName
					if(m_lexer.Peek() == ExpressionLexer.TokType.OpenParen)
					{
						// Before a call, the parts go on separately so the call branch below can
						// pop the last one as the method name; "System.Math.Max(" leaves System,
						// Math, Max.
						for(int i=0 ; i< list.Count ; i++)
							m_idStack.Add((string)list[i]) ;
					}
					else
					{
						// Otherwise the whole chain is a single entry such as "Order.Total", which
						// ResolveIDStack splits at the dots if it cannot resolve it whole.
						m_idStack.Add(idStr) ;
					}
					break ;
				}
				// Bracketed field names let a name contain spaces: the tokens of "[Unit Price]"
				// become "Unit Price", pushed as a single m_idStack entry.
				case ExpressionLexer.TokType.OpenBracket :
				{
					// Handling [Field Name] (used for handling spaces in the field name)
					m_lexer.GetToken();
					tokType = m_lexer.GetToken() ;
					StringBuilder sb = new StringBuilder();
					while(tokType == ExpressionLexer.TokType.Identifier || tokType == ExpressionLexer.TokType.Period)
					{
						string idStr = m_lexer.GetTokenStr();
						if(tokType == ExpressionLexer.TokType.Period)
						{
							sb.Append(".");
						}
						else
						{
							// Consecutive identifier tokens are separated by exactly one space,
							// whatever spacing the source had.
							if(sb.Length > 0)
								sb.Append(" ");

							sb.Append(idStr);
						}
						tokType = m_lexer.GetToken() ;
					}

					if(tokType != ExpressionLexer.TokType.CloseBracket)
					{
						AddSyntaxError("Expecting ] in field name") ;
						return false ;	
					}

					string fieldName = sb.ToString();
					// "[]" has no name and is rejected.
					if(fieldName.Length > 0)
						m_idStack.Add(fieldName) ;
					else
					{
						AddSyntaxError("Expecting field name") ;
						return false ;
					}
					break ;
				}
				default :
				{
					AddSyntaxError("Expecting primary expression") ;
					return false ;
				}
					#endregion

			}
	
			tokType = m_lexer.Peek() ;
			if(tokType == ExpressionLexer.TokType.OpenBracket)
			{
				// Syntax for Indexed properties First[i,j]
				// For now we treat this as syntactic sugar for array expessions 

				// array-expression
				//	primaryexpr [ expr_list ]
				m_lexer.GetToken();
				
				int nArgs ;
				if(! ParseExpressionList(out nArgs))
					return false ;
					
				tokType = m_lexer.GetToken() ;
				if(tokType != ExpressionLexer.TokType.CloseBracket)
				{
					AddSyntaxError("Expecting ] in element access") ;
					return false ;
				}
				// The index values are pushed first and only then the pending identifiers, so for
				// "arr[0]" the stream is 0, then the operations for arr, then an array access with
				// one argument.
				ResolveIDStack() ;
				m_eval.PushArrayAccess(nArgs);
				tokType = m_lexer.Peek() ;
			}
			else if(tokType == ExpressionLexer.TokType.OpenParen)
			{
				// Syntax for Method Calls Foo()
				// invocation-exprssion :
				//	primary-expr ( expr-list? )

				int nArgs = 0 ;
				string invokable ;
				// The last identifier part is the method name, and the parts before it resolve to
				// the target, emitted before any argument. "System.Math.Max(1, 2)" yields the
				// class System.Math, 1, 2, then a call of Max with 2 arguments.
				invokable = (string)m_idStack[m_idStack.Count - 1];
				m_idStack.RemoveAt(m_idStack.Count - 1);
				ResolveIDStack() ;
					
				m_lexer.GetToken();
	
				// An empty "()" skips argument parsing and leaves nArgs at 0.
				if(m_lexer.Peek() != ExpressionLexer.TokType.CloseParen) // !empty arglist 
				{
					if(! ParseArgumentList(out nArgs))
						return false ;
				}
					
				// need ) to complete the invocation
				tokType = m_lexer.GetToken() ;
				if(tokType != ExpressionLexer.TokType.CloseParen)
				{
					AddSyntaxError("Expecting ) in invocation expression") ;
					return false ;
				}
					
				m_eval.PushInvoke(invokable, nArgs);
				tokType = m_lexer.Peek() ;
			}
				
			// After '.', the rest is parsed as a new primary, so its identifiers are resolved on
			// their own after the preceding part has been emitted.
			if(tokType == ExpressionLexer.TokType.Period)
			{
				// primary-expr
				//	primary-expr . identifier 
				m_lexer.GetToken();
				return ParsePrimaryExpression();
			}
			// Emits whatever identifiers a plain primary left pending; a literal leaves the stack
			// empty, which ResolveIDStack ignores.
			ResolveIDStack() ;
			return true ;
		}

		/// <summary>
		/// Turns pending identifier parts into operations. Unless the first part is a named item,
		/// it finds the longest leading run that names a public type and emits it as a class
		/// reference. Each part after a class or named item becomes a member read. A single dotted
		/// entry that matches nothing is split at its dots, and the process runs again on the
		/// parts.
		/// </summary>
		private void ResolveIDStack()
		{
			if(m_idStack.Count == 0)
				return ;

			bool retVal ;
			int numSubExp ;
			// Repeats only when the single-entry split below has produced new parts.
			do
			{
				numSubExp = 0 ;
				int exprCount ;
				StringBuilder sb = new StringBuilder() ;
				int count = m_idStack.Count ;
				int k = 0 ;
				string tmp ;
				bool	classNameFound = false ;
				int		classNameBegin = -1;
				string	className = null;

				retVal = false ;

				// A registered name takes precedence over a type name with the same first part, so
				// the class search is skipped.
				if(CheckForKnownIdentifiers((string)m_idStack[0]) == false)
				{
					k = 0 ;
					for(int i=0 ; i < count ; i++)
					{
						if(k != 0)
						{
							if(classNameBegin == -1)
								sb.Append(".") ;
							else 
								sb.Append("+"); //Nested Classes
						}
						sb.Append((string)m_idStack[i]) ;

						tmp = sb.ToString();
						// The last matching prefix is kept: for the parts System and Math,
						// "System.Math" matches and classNameBegin becomes 2, the index of the
						// first part after the class.
						if(CheckForValidClassName(tmp) != null)
						{
							classNameBegin = i + 1;
							className = tmp;
						}
						k++ ;
					}
				}

				if(classNameBegin != -1)
				{
					Type type = CheckForValidClassName(className) ;
					if(type != null)
					{
						classNameFound = true ;
						m_eval.PushClassName(type);
						numSubExp ++ ;
						sb = new StringBuilder();
						k = 0 ;
					}

					// Parts before classNameBegin are covered by the class reference, so the loop
					// below starts after them.
					exprCount = classNameBegin;
					sb = new StringBuilder();
				}
				else
				{
					exprCount = 0;
					sb = new StringBuilder();
				}
					
				k = 0 ;
				for(int i= exprCount ; i < count ; i++)
				{
					if(k !=0)
						sb.Append(".") ;
				
					sb.Append((string)m_idStack[i]) ;
					tmp = sb.ToString();
					k++ ;
					
					// Check if any known instance reference has been identified 
					if(classNameFound)
					{	// .field1.field2 ...
						m_eval.PushGetMember(tmp);
						numSubExp ++ ;
						sb = new StringBuilder();
						k = 0 ;
					}
					else
					{
						// Check for className.Field1.Field2 etc ...
						Type type = CheckForValidClassName(tmp) ;
						if(type != null)
						{
							classNameFound = true ;
							m_eval.PushClassName(type);
							numSubExp ++ ;
							sb = new StringBuilder();
							k = 0 ;
						}
						
						// Check the possibility of the first relative refenece name of 
						// being a property 
						if(i == 0 && CheckForKnownIdentifiers(tmp))
						{
							classNameFound = true ;
							m_eval.PushNamedItem(tmp);
							numSubExp ++ ;
							sb = new StringBuilder();
							k = 0 ;
						}
					}

				}
				
				// if there is one ID and one sub expr the id may contain a 
				// variable or a field name to be evaluated ..
				if(count == 1 && numSubExp == 0)
				{
					int i, prev ;
					prev = 0 ;
						
					int sbLen = sb.Length;
					for(i=0 ; i < sbLen ; i++)
					{
						if( sb[i].CompareTo('.') == 0)
						{
							// The first dot replaces the single joined entry with its parts.
							if(prev == 0)
								m_idStack.Clear() ;
							m_idStack.Add(sb.ToString(prev, i - prev)) ;
							prev = i + 1 ;
						}
					}
						
					if(prev > 0)
					{
						m_idStack.Add(sb.ToString(prev, sb.Length - prev));
						retVal = true ;
					}
				}
			} while(retVal) ;
			
			// Zero emitted operations means no part of the chain was recognised, as for an
			// unregistered plain name such as "Foo"; this throws unless the flag is set.
			if(numSubExp == 0)
			{
				if(this.DontThrowExceptionInResolveIDStack == false)
					throw new Exception(ExpressionResources.DDExpressionException1);
			}

			// Cleared even when nothing resolved, so leftovers never join the next chain.
			m_idStack.Clear() ;
		}
		
		/// <summary>
		/// Looks the exact full name up in each assembly loaded into the current AppDomain, in the
		/// order GetAssemblies returns them, and returns the first match whose IsPublic is true. A
		/// short name such as "Math", without its namespace, does not match.
		/// </summary>
		private static Type CheckForValidClassName(string name)
		{
			Assembly[] aList = AppDomain.CurrentDomain.GetAssemblies();
			int count = aList.Length ;

			for(int i=0 ; i < count ; i++)
			{
				Type type = null;
				if (aList[i] != null)
				{
					type = aList[i].GetType(name);
				}
		
				if(type != null && type.IsPublic)
				{
					return type ;
				}
			}
			return null ;
		}

		/// <summary>
		/// Registered names are checked before the CheckNamedItem event; with no AddNamedItem call
		/// at all, the result is false even when the event has a handler.
		/// </summary>
		private bool CheckForKnownIdentifiers(string tmp)
		{			
			// First check if in the NamedItems list.
			if(m_namedItems == null)
				return false ;

			if(m_namedItems.Contains(tmp) == true)
				return true ;

			// check if ReportModel are fields .
			return CheckNamedItem != null && CheckNamedItem(tmp) ;
		}

		private bool ParseSizeOf()
		{
			if(m_lexer.GetToken() != ExpressionLexer.TokType.SizeOf)
			{
				AddSyntaxError("Expecting 'sizeof' keyword");
				return false ;
			}
			
			if(m_lexer.GetToken() != ExpressionLexer.TokType.OpenParen)
			{
				AddSyntaxError("Expecting ( in sizeof expression") ;
				return false ;
			}
			
			Type tp ;
			if( ! ParseUnmanagedType(out tp))
			{
				AddSyntaxError("Expecting unmanaged type in sizeof expression");
				return false ;
			}

			if(m_lexer.GetToken() != ExpressionLexer.TokType.CloseParen)
			{
				AddSyntaxError("Expecting ) in sizeof expression");
				return false ;
			}
			throw new Exception(ExpressionResources.DDExpressionException2);
		}
			
		/// <summary>
		/// Parses "typeof ( Type )" and emits a type-of operation carrying the resolved Type; a
		/// name that does not resolve is a syntax error.
		/// </summary>
		private bool ParseTypeOf()
		{
			if(m_lexer.GetToken() != ExpressionLexer.TokType.TypeOf)
			{
				AddSyntaxError("Expecting 'typeof' keyword");
				return false ;
			}
			
			if(m_lexer.GetToken() != ExpressionLexer.TokType.OpenParen)
			{
				AddSyntaxError("Expecting ( in typeof expression") ;
				return false ;
			}
			
			Type tp = null;
			if(m_lexer.Peek() == ExpressionLexer.TokType.Void)
				tp = typeof(void) ;
			else if( ! ParseType(out tp) || tp == null)
			{
				AddSyntaxError("Expecting type in typeof expression");
				return false ;
			}

			if(m_lexer.GetToken() != ExpressionLexer.TokType.CloseParen)
			{
				AddSyntaxError("Expecting ) in typeof expression");
				return false ;
			}
			
			if(tp == null)
				throw new Exception(ExpressionResources.DDExpressionException3); 
			
			m_eval.PushTypeOf( tp );
			return true ;
		}
		
		/// <summary>
		/// Parses "new Type ( args )". The arguments are pushed first, then the Type as a plain
		/// value, then the create operation with the argument count. "new
		/// System.Text.StringBuilder(16)" yields 16, the StringBuilder type, then creation with 1
		/// argument.
		/// </summary>
		private bool ParseObjectCreationExpression()
		{
			if(m_lexer.GetToken() != ExpressionLexer.TokType.New)
			{
				AddSyntaxError("Expecting 'new' keyword");
				return false ;
			}
		
			Type tp = null;
			if( ! ParseType(out tp) || tp == null)
			{
				AddSyntaxError("Expecting data type after new keyword");
				return false ;
			}

			if(m_lexer.GetToken() != ExpressionLexer.TokType.OpenParen)
			{
				AddSyntaxError("Expecting ( in typeof expression") ;
				return false ;
			}

			// argument list, which corresponeds to a constructor 
			int nArgs = 0 ;
			if(m_lexer.Peek() != ExpressionLexer.TokType.CloseParen)
			{
				if( ! ParseArgumentList(out nArgs))
				{
					AddSyntaxError("Expecting argument list in object create expression") ;
					return false ;
				}		
			}
			if(m_lexer.GetToken() != ExpressionLexer.TokType.CloseParen)
			{
				AddSyntaxError("Expecting ) in typeof expression");
				return false ;
			}
			m_eval.PushValue(tp);
			m_eval.PushCreateObject(nArgs) ;	
			return true ;
		}

		/// <summary>
		/// Parses one or more comma-separated full expressions, pushing each in order and counting
		/// them: "1, a + b" gives 2. An empty list is not accepted, so callers test for the closing
		/// token first.
		/// </summary>
		private bool ParseExpressionList(out int nElements)
		{
			nElements = 0 ;
			for(;;)
			{
				if(! ParseExpression())
					return false ;
					
				nElements ++ ;

				if(m_lexer.Peek() != ExpressionLexer.TokType.Comma)
					break ;
				m_lexer.GetToken();
			}
			return true ;
		}
		
		private bool ParseArgumentList(out int nArgs)
		{
			// the ParseExprList should add expressions to our
			// arguemnt list. 
			return ParseExpressionList(out nArgs);		
		}
			
		private bool ParseUnmanagedType(out Type tp)
		{
			return ParseType(out tp);
		}
			
		/// <summary>
		/// Consumes a type keyword or a dotted identifier chain and returns the Type in tp. For any
		/// other token nothing is consumed and tp stays null while the result is still true, so
		/// callers must test tp for null.
		/// </summary>
		private bool ParseType(out Type tp)
		{
			// Type 
			//		TypeName 
			//			bool byte char decimal double float int long object
			// 			sbyte short string uint ulong ushort 
			//      ArrayType 
			tp = null ;
			ExpressionLexer.TokType tokType = m_lexer.Peek() ;
			switch(tokType)
			{
				case ExpressionLexer.TokType.Bool :
					 m_lexer.GetToken();
					 tp = typeof(bool);
					 break ;
				case ExpressionLexer.TokType.Decimal :
					m_lexer.GetToken();
					tp = typeof(decimal) ;
					break ;
				case ExpressionLexer.TokType.SByte :
					m_lexer.GetToken();
					tp = typeof(sbyte) ;
					break ;
				case ExpressionLexer.TokType.Byte :
					m_lexer.GetToken();
					tp = typeof(byte) ;
					break ;
				case ExpressionLexer.TokType.Short :
					m_lexer.GetToken();
					tp = typeof(short) ;
					break ;
				case ExpressionLexer.TokType.UShort :
					m_lexer.GetToken();
					tp = typeof(ushort) ;
					break ;
				case ExpressionLexer.TokType.Int :
					m_lexer.GetToken();
					tp = typeof(int) ;
					break ;
				case ExpressionLexer.TokType.Uint :
					m_lexer.GetToken();
					tp = typeof(uint) ;
					break ;
				case ExpressionLexer.TokType.Long :
					m_lexer.GetToken();
					tp = typeof(long) ;
					break ;
				case ExpressionLexer.TokType.Ulong :
					m_lexer.GetToken();
					tp = typeof(ulong) ;
					break ;
				case ExpressionLexer.TokType.Char :
					m_lexer.GetToken();
					tp = typeof(char) ;
					break ;
				case ExpressionLexer.TokType.Float :
					m_lexer.GetToken();
					tp = typeof(float) ;
					break ;
				case ExpressionLexer.TokType.Double :
					m_lexer.GetToken();
					tp = typeof(double) ;
					break ;
				case ExpressionLexer.TokType.Object :
					m_lexer.GetToken();
					tp = typeof(object) ;
					break ;
				case ExpressionLexer.TokType.StringType :
					m_lexer.GetToken();
					tp = typeof(string) ;
					break ;
				case ExpressionLexer.TokType.Identifier :
				{
					// An identifier may start a namespace-qualified or nested type name; an
					// unknown name still consumes its tokens and yields null.
					string tmp = CollectDelimitedPart();
					tp = ResolveTypeName(tmp) ;
					break ;
				}
			}
			// Expecting .[]* throw not implemented 
			tokType = m_lexer.Peek() ;
			if(tokType == ExpressionLexer.TokType.OpenBracket)
			{
				throw new Exception(ExpressionResources.DDExpressionException4) ;
			}
			return true ;
		}
		
		/// <summary>
		/// Resolves a dotted name to a type, first whole and then as a nested type path. For
		/// "Ns.Outer.Inner", "Ns" fails, "Ns.Outer" matches, and then "Ns.Outer+Inner" is tried.
		/// The result is null unless the final part completes a match.
		/// </summary>
		private Type ResolveTypeName(string tmp)
		{
			Type type ;
			type = CheckForValidClassName(tmp) ;
			if(type != null)
				return type ;

			// handle nested types ...
			
			string [] subTypes = tmp.Split('.');
			
			int classNameBegin = -1 ;
			Type classType = null ;

			StringBuilder sb = new StringBuilder();
			for(int i=0 ; i < subTypes.Length ; i++)
			{
				if(classNameBegin != -1)
					sb.Append("+");
				else if (i != 0)		// Append "." if the class is to be found
					sb.Append(".") ;

				sb.Append(subTypes[i]);
				type = CheckForValidClassName(sb.ToString());
				if(type != null)
				{
					classNameBegin = i + 1;
					classType = type ;
				}
			}

			// classNameBegin equals the part count only when the last lookup, the one covering
			// every part, matched.
			if(classNameBegin != subTypes.Length)	// means a valid class name is not found
				return null;
			return classType ;
		}

		/// <summary>
		/// Consumes Identifier (. Identifier)* and returns the parts joined with dots, such as
		/// "System.Text.StringBuilder".
		/// </summary>
		private string CollectDelimitedPart()
		{
			// IdentifierChain ::= Identifier (. Identifier)+ 
			StringBuilder sb = new StringBuilder();
			while(m_lexer.Peek() == ExpressionLexer.TokType.Identifier)
			{
				m_lexer.GetToken();
				sb.Append(m_lexer.GetTokenStr());
				if(m_lexer.Peek() != ExpressionLexer.TokType.Period)
					break ;
				m_lexer.GetToken();
				sb.Append(".");
			}
			return sb.ToString();
		}
				
		/// <summary>
		/// Messages are only collected here; the caller sees failure through the false returns.
		/// </summary>
		private void AddSyntaxError(string error)
		{
			if(m_errors == null)
				m_errors = new ArrayList() ;
			m_errors.Add(error) ;
		}
		
		/// <summary>
		/// Runs the operations emitted by Parse against the this object and the parallel name and
		/// value lists, so Parse must have run first. The evaluator hands back an exception as its
		/// result instead of throwing it, and it is thrown here so callers get a normal exception.
		/// </summary>
		public object Execute()
		{
			object obj = m_eval.Execute(m_thisObject, m_namedItems, m_namedValues);
			Exception ex = obj as Exception ;
			if(ex != null)
			{
				throw ex ;
			}
			return obj ;
		}
		
		/// <summary>
		/// Read only at Execute time, so it may be set after Parse; assigning Expr resets it.
		/// </summary>
		public void SetThisObject(object thisObject)
		{
			m_thisObject = thisObject ;
		}
		
		internal delegate void GetNamedValueHandler(string name, out object namedValue);
		/// <summary>
		/// Supplies named values during Execute via OnFetchValue; an expression that needs one
		/// throws when this event has no subscriber.
		/// </summary>
		internal event GetNamedValueHandler GetNamedValue;

		/// <summary>
		/// Appends a name and its value at the same index of two parallel lists, creating both on
		/// first use; registering a name twice keeps both entries. Names must be added before
		/// Parse, because parsing already decides which identifiers are named items.
		/// </summary>
		public void AddNamedItem(string name, object value)
		{
			if(m_namedItems == null)
			{
				m_namedItems = new ArrayList() ;
				m_namedValues = new ArrayList() ;
			}

			m_namedItems.Add(name) ;
			m_namedValues.Add(value) ;
		}
	}
}
