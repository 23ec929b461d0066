/*
 * Compiles a textual expression with C-style operators into operations on an evaluator from
 * CalroRenamics.JaldaFen.DDExpression, and can then run it. A recursive-descent chain has one
 * method per precedence level, from the conditional "?:" down to primary expressions. It reads
 * tokens from an ExpressionLexer and pushes operands before their operator, so the evaluator
 * receives postfix order. Dotted identifiers wait in m_idStack until ResolveIDStack turns them
 * into class names, named items or member reads, by probing the loaded assemblies and the
 * named-item list. Callers set the expression, add named items and the this-object, call Parse
 * and, if it returns true, call Execute.
 */
using ExpressionEvaluator2 = CalroRenamics.JaldaFen.DDExpression.Evaluator;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ExpressionParser
    {
        /// <summary>
        /// Token source shared by every Parse method: where one method leaves the position is where
        /// the next one starts. ParseUnaryExpression rewinds it after a failed cast attempt.
        /// </summary>
        private ExpressionLexer m_lexer;
        /// <summary>
        /// Built fresh by Parse and null before that; it collects the pushed operations and runs
        /// them in Execute.
        /// </summary>
        private ExpressionEvaluator2 m_eval;
        /// <summary>
        /// Identifier segments read but not yet emitted to the evaluator; ParsePrimaryExpression
        /// fills it and ResolveIDStack empties it.
        /// </summary>
        private System.Collections.ArrayList m_idStack;
        /// <summary>
        /// Asked by CheckForKnownIdentifiers about a name missing from the named-item list. It is
        /// consulted only once at least one named item has been added.
        /// </summary>
        internal delegate bool CheckNamedItemHandler(string name);
        internal event CheckNamedItemHandler CheckNamedItem;
        /// <summary>
        /// Syntax error messages in the order they were found. AddSyntaxError creates the list
        /// lazily, so it stays null while no error has occurred.
        /// </summary>
        private System.Collections.ArrayList m_errors;
        /// <summary>
        /// Parallel to m_namedValues: the name at index i pairs with the value at index i. Both
        /// lists are handed to the evaluator by Execute.
        /// </summary>
        private System.Collections.ArrayList m_namedItems;
        private System.Collections.ArrayList m_namedValues;
        /// <summary>
        /// Handed to the evaluator's Execute alongside the named items; set by SetThisObject and
        /// reset to null by Clear.
        /// </summary>
        private object m_thisObject;
        /// <summary>
        /// Raised through OnFetchValue whenever the evaluator asks for a value by name.
        /// </summary>
        internal delegate void GetNamedValueHandler(string name, out object value);
        internal event GetNamedValueHandler GetNamedValue;
        /// <summary>
        /// When true, ResolveIDStack drops identifiers it cannot resolve instead of throwing, so no
        /// operation is emitted for them.
        /// </summary>
        internal bool DontThrowExceptionInResolveIDStack = false;
        public ExpressionParser()
        {
            Clear();
        }
        /// <summary>
        /// Same as the parameterless constructor followed by setting Expr.
        /// </summary>
        public ExpressionParser(string expression)
        {
            Clear();
            m_lexer = new ExpressionLexer(expression);
        }
        /// <summary>
        /// Resets all per-expression state, including the named items, the this-object and the
        /// evaluator. m_idStack is recreated rather than nulled, since identifier parsing adds to
        /// it without a null check.
        /// </summary>
        private void Clear()
        {
            m_lexer = null;
            m_eval = null;
            m_errors = null;
            m_idStack = new System.Collections.ArrayList();
            m_thisObject = null;
            m_namedItems = null;
            m_namedValues = null;
        }
        /// <summary>
        /// The evaluator's Params list, or null until Parse has created the evaluator.
        /// </summary>
        internal System.Collections.ArrayList Params
        {
            get
            {
                if (m_eval == null) return null;

                return m_eval.Params;
            }
        }
        public string Expr
        {
            get
            {
                return m_lexer.Expression;
            }
            // Because the setter calls Clear, named items and the this-object must be added again
            // after each change, and Parse must run again before Execute.
            set
            {
                Clear();
                m_lexer = new ExpressionLexer(value);
            }
        }
        /// <summary>
        /// Creates a new evaluator, routes its named-value requests to OnFetchValue, then parses
        /// from the lexer's current position. A syntax error makes it return false, with the
        /// messages kept in m_errors.
        /// </summary>
        public bool Parse()
        {
            m_eval = new ExpressionEvaluator2();
            m_eval.GetNamedValue +=
                new ExpressionEvaluator2.NamedValueHandler(OnFetchValue);

            return ParseExpression();
        }

        /// <summary>
        /// Forwards an evaluator request for a named value to the GetNamedValue subscribers. With
        /// no subscriber it throws, so an expression that needs named values fails at Execute
        /// unless a handler is attached.
        /// </summary>
        public void OnFetchValue(string name, out object value)
        {
            if (GetNamedValue != null)
                GetNamedValue(name, out value);
            else
                throw new System.Exception(ExpressionResources.DDExpressionException1);
        }
        /// <summary>
        /// Top level. "a ? b : c" emits a, b, c and then IfTrue. Each branch is parsed at the ||
        /// level, so a conditional nested inside a branch needs parentheses.
        /// </summary>
        bool ParseExpression()
        {
            if (!ParseConditionalOrExpression())
                return false;

            ExpressionLexer.TokType token = m_lexer.Peek();

            if (token == ExpressionLexer.TokType.Question)
            {
                m_lexer.GetToken();
                if (!ParseConditionalOrExpression())
                {
                    AddSyntaxError("Expecting expression after '?'");
                    return false;
                }

                token = m_lexer.GetToken();
                if (token != ExpressionLexer.TokType.Colon)
                {
                    AddSyntaxError("Expecting ':' in   expr1 ? expr2 : expr2");
                }
                if (!ParseConditionalOrExpression())
                {
                    AddSyntaxError("Expecting expression ':' ");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.IfTrue);
                return true;
            }
            return true;
        }
        /// <summary>
        /// Left-associative loop: "a || b || c" emits a, b, Cond_Or, c, Cond_Or. Every binary level
        /// below has the same shape with its own operators, and each takes its operands from the
        /// next level down; that nesting is what fixes precedence.
        /// </summary>
        bool ParseConditionalOrExpression()
        {
            if (!ParseConditionalAndExpression())
                return false;

            while (m_lexer.Peek() == ExpressionLexer.TokType.OrCond)
            {
                m_lexer.GetToken();
                if (!ParseConditionalAndExpression())
                {
                    AddSyntaxError("Expection expression after ||");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Cond_Or);
            }
            return true;
        }
        /// <summary>
        /// &amp;&amp; binds tighter than || because this level is what ParseConditionalOrExpression
        /// reads its operands through.
        /// </summary>
        bool ParseConditionalAndExpression()
        {
            if (!ParseInclusiveOrExpression()) return false;
            while (m_lexer.Peek() == ExpressionLexer.TokType.AndCond)
            {
                m_lexer.GetToken();
                if (!ParseInclusiveOrExpression())
                {
                    AddSyntaxError("Expection expression after &&");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.And);
            }	// and block end
            return true;
        }
        /// <summary>
        /// Precedence runs | below ^ below &amp;: each of these levels parses its operands through
        /// the next method down.
        /// </summary>
        bool ParseInclusiveOrExpression()
        {
            if (!ParseExclusiveOrExpression())
                return false;

            while (m_lexer.Peek() == ExpressionLexer.TokType.Or)
            {
                m_lexer.GetToken();
                if (!ParseExclusiveOrExpression())
                {
                    AddSyntaxError("Expection expression after |");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Or);
            }	// or block end
            return true;
        }
        bool ParseExclusiveOrExpression()
        {
            if (!ParseAndExpression())
                return false;

            while (m_lexer.Peek() == ExpressionLexer.TokType.Xor)
            {
                m_lexer.GetToken();
                if (!ParseAndExpression())
                {
                    AddSyntaxError("Expection expression after ^");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Xor);
            }
            return true;
        }
        bool ParseAndExpression()
        {
            if (!ParseEqualityExpression()) return false;
            while (m_lexer.Peek() == ExpressionLexer.TokType.And)
            {
                m_lexer.GetToken();
                if (!ParseEqualityExpression())
                {
                    AddSyntaxError("Expection expression after &");
                    return false;
                }
                m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.And);
            }	// and block end
            return true;
        }
        /// <summary>
        /// The peeked operator is kept in t, so that after the right operand is parsed it still
        /// selects both the opcode and the error message.
        /// </summary>
        bool ParseEqualityExpression()
        {
            if (!ParseRelationalExpression())
                return false;
            while (true)
            {
                ExpressionLexer.TokType t = m_lexer.Peek();

                if (t == ExpressionLexer.TokType.EQCond ||
                    t == ExpressionLexer.TokType.NoteQ)
                {
                    m_lexer.GetToken();

                    if (!ParseRelationalExpression())
                    {
                        if (t == ExpressionLexer.TokType.EQCond)
                            AddSyntaxError("Expection expression after ==");
                        else
                            AddSyntaxError("Expection expression after !=");
                        return false;
                    }
                    if (t == ExpressionLexer.TokType.EQCond)
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Equal);
                    else
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.NotEqual);
                }
                else
                    break;
            }
            return true;
        }
        /// <summary>
        /// &lt;, &gt;, &lt;=, &gt;=, is and as share one level, so "x as T" binds like a
        /// comparison. The loop is left-associative: "a &lt; b &lt; c" emits a, b, Less, c, Less.
        /// </summary>
        bool ParseRelationalExpression()
        {
            if (!ParseShiftExpression())
                return false;
            while (true)
            {
                ExpressionLexer.TokType t = m_lexer.Peek();
                // The token text is captured only so the error message can name the operator.
                string opStr = m_lexer.GetTokenStr();

                if (t == ExpressionLexer.TokType.Less ||
                    t == ExpressionLexer.TokType.Greater ||
                    t == ExpressionLexer.TokType.LessEQ ||
                    t == ExpressionLexer.TokType.GreaterEQ ||
                    t == ExpressionLexer.TokType.Is ||
                    t == ExpressionLexer.TokType.As)
                {
                    m_lexer.GetToken();

                    if (!ParseShiftExpression())
                    {
                        AddSyntaxError(string.Format("Expection expression after {0}", opStr));
                        return false;
                    }

                    switch (t)
                    {
                        case ExpressionLexer.TokType.Less:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Less);
                            break;
                        case ExpressionLexer.TokType.Greater:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Greater);
                            break;
                        case ExpressionLexer.TokType.LessEQ:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.LessEqual);
                            break;
                        case ExpressionLexer.TokType.GreaterEQ:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.GreaterEqual);
                            break;
                        case ExpressionLexer.TokType.Is:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Is);
                            break;
                        case ExpressionLexer.TokType.As:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.As);
                            break;
                    }
                }
                else
                    break;
            }
            return true;
        }
        /// <summary>
        /// Shift operators bind looser than + and -: "1 &lt;&lt; 2 + 1" emits 1, 2, 1, Add,
        /// ShiftLeft.
        /// </summary>
        bool ParseShiftExpression()
        {
            if (!ParseAdditiveExpression())
                return false;
            while (true)
            {
                ExpressionLexer.TokType t = m_lexer.Peek();
                string opStr = m_lexer.GetTokenStr();
                if (t == ExpressionLexer.TokType.ShiftLeft ||
                    t == ExpressionLexer.TokType.ShiftRight)
                {
                    m_lexer.GetToken();
                    if (!ParseAdditiveExpression())
                    {
                        AddSyntaxError(string.Format("Expection expression after {0}", opStr));
                        return false;
                    }
                    if (t == ExpressionLexer.TokType.ShiftLeft)
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.ShiftLeft);
                    else
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.ShiftRight);
                }
                else
                    break;
            }
            return true;
        }
        /// <summary>
        /// Worked example: "8 - 3 - 2" emits 8, 3, Sub, 2, Sub, which evaluates as (8 - 3) - 2 = 3.
        /// </summary>
        bool ParseAdditiveExpression()
        {
            if (!ParseMultiplicativeExpression())
                return false;
            while (true)
            {
                ExpressionLexer.TokType t = m_lexer.Peek();
                string opStr = m_lexer.GetTokenStr();
                if (t == ExpressionLexer.TokType.Plus ||
                    t == ExpressionLexer.TokType.Minus)
                {
                    m_lexer.GetToken();
                    if (!ParseMultiplicativeExpression())
                    {
                        AddSyntaxError(string.Format("Expection expression after {0}", opStr));
                        return false;
                    }
                    if (t == ExpressionLexer.TokType.Plus)
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Add);
                    else
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Sub);
                }
                else
                    break;
            }
            return true;
        }
        /// <summary>
        /// For "1 + 2 * 3", ParseAdditiveExpression gets 1 from here. Its second call to this
        /// method then emits 2, 3, Multiply before Add is pushed, giving 1, 2, 3, Multiply, Add.
        /// </summary>
        bool ParseMultiplicativeExpression()
        {
            if (!ParseUnaryExpression())
                return false;
            while (true)
            {
                ExpressionLexer.TokType t = m_lexer.Peek();
                string opStr = m_lexer.GetTokenStr();
                if (t == ExpressionLexer.TokType.Multiply ||
                    t == ExpressionLexer.TokType.Divide ||
                    t == ExpressionLexer.TokType.Mod)
                {
                    m_lexer.GetToken();
                    if (!ParseUnaryExpression())
                    {
                        AddSyntaxError(string.Format("Expection expression after {0}", opStr));
                        return false;
                    }
                    switch (t)
                    {
                        case ExpressionLexer.TokType.Multiply:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Multiply);
                            break;
                        case ExpressionLexer.TokType.Divide:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Divide);
                            break;
                        case ExpressionLexer.TokType.Mod:
                            m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Mod);
                            break;
                    }
                }
                else
                    break;
            }
            return true;
        }
        /// <summary>
        /// Prefix operators recurse, so they can stack: "- -x" emits x, ReverseSign, ReverseSign. A
        /// leading + emits nothing. Each operator is pushed after its operand, which keeps the
        /// postfix order of the binary levels.
        /// </summary>
        bool ParseUnaryExpression()
        {
            ExpressionLexer.TokType t = m_lexer.Peek();
            switch (t)
            {
                case ExpressionLexer.TokType.Plus:
                    m_lexer.GetToken();
                    return ParseUnaryExpression();
                case ExpressionLexer.TokType.Minus:
                    m_lexer.GetToken();
                    {
                        bool retVal = ParseUnaryExpression();
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.ReverseSign);
                        return retVal;
                    }
                // A leading * is read as dereference, not multiplication, because here it stands
                // where an operand is expected.
                case ExpressionLexer.TokType.Multiply:
                    m_lexer.GetToken();
                    {
                        bool retVal = ParseUnaryExpression();
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Dereference);
                        return retVal;
                    }
                case ExpressionLexer.TokType.Complement:
                    m_lexer.GetToken();
                    {
                        bool retVal = ParseUnaryExpression();
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.BitwiseComplement);
                        return retVal;
                    }
                case ExpressionLexer.TokType.Not:
                    m_lexer.GetToken();
                    {
                        bool retVal = ParseUnaryExpression();
                        m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.Cond_Not);
                        return retVal;
                    }
                // An opening parenthesis can start a cast "(int)x" or a grouped expression
                // "(a+b)". The cast is tried first; if it fails, the lexer is rewound and the
                // attempt's errors are discarded. ParsePrimaryExpression then reads the
                // parenthesis as grouping.
                case ExpressionLexer.TokType.OpenParen:
                    {
                        int oldPos = m_lexer.Position;
                        if (ParseCastExpression())
                            return true;
                        else
                        {
                            m_lexer.Position = oldPos;
                            m_errors.Clear();
                        }
                    }
                    break;
            }
            return ParsePrimaryExpression();
        }
        /// <summary>
        /// Reads "(" Type ")" and then a unary operand, emitting the operand before PushCast, so
        /// "(int)-x" casts the negated value. ParseType finds no type for an identifier that no
        /// loaded assembly defines, and that failure is what sends "(a)" back to grouping.
        /// </summary>
        bool ParseCastExpression()
        {
            //OpenParen Type CloseParen UnaryExpression

            if (m_lexer.GetToken() != ExpressionLexer.TokType.OpenParen)
                return false;
            System.Type dataType;
            if (!ParseType(out dataType) || dataType == null)
            {
                AddSyntaxError("Expecting type in cast expression");
                return false;
            }
            if (m_lexer.GetToken() != ExpressionLexer.TokType.CloseParen)
            {
                AddSyntaxError("Expecting ')' in cast expression");
                return false;
            }
            bool retVal = ParseUnaryExpression();
            m_eval.PushCast(dataType);
            return retVal;
        }
        /// <summary>
        /// Emits one operand, then handles any trailing element access, invocation or period.
        /// Identifier paths are queued in m_idStack rather than emitted at once, because whether a
        /// call follows decides how a path like "a.b" is split.
        /// </summary>
        bool ParsePrimaryExpression()
        {
            ExpressionLexer.TokType t = m_lexer.Peek();
            System.Type dataType = null;
            switch (t)
            {
                case ExpressionLexer.TokType.True:
                    m_lexer.GetToken();
                    m_eval.PushValue(true);
                    break;
                case ExpressionLexer.TokType.False:
                    m_lexer.GetToken();
                    m_eval.PushValue(false);
                    break;
                case ExpressionLexer.TokType.Null:
                    m_lexer.GetToken();
                    m_eval.PushValue(null);
                    break;
                // Numeric literals push the lexer's converted TokenValue rather than the token
                // text.
                case ExpressionLexer.TokType.Integer:
                    m_lexer.GetToken();
                    m_eval.PushValue(m_lexer.TokenValue);
                    break;
                case ExpressionLexer.TokType.Real:
                    m_lexer.GetToken();
                    m_eval.PushValue(m_lexer.TokenValue);
                    break;
                // Only the first character of the token text is pushed.
                case ExpressionLexer.TokType.Character:
                    m_lexer.GetToken();
                    m_eval.PushValue(m_lexer.GetTokenStr()[0]);
                    break;
                case ExpressionLexer.TokType.String:
                    m_lexer.GetToken();
                    m_eval.PushValue(m_lexer.GetTokenStr());
                    break;
                case ExpressionLexer.TokType.SizeOf:
                    return ParseSizeOf();
                case ExpressionLexer.TokType.TypeOf:
                    if (!ParseTypeOf()) return false;
                    break;
                case ExpressionLexer.TokType.This:
                    m_lexer.GetToken();
                    m_eval.PushOp(CalroRenamics.JaldaFen.DDExpression.Opcodes.This);
                    break;
                case ExpressionLexer.TokType.New:
                    if (!ParseObjectCreationExpression()) return false;
                    break;
                case ExpressionLexer.TokType.OpenParen:
                    m_lexer.GetToken();
                    if (!ParseExpression())
                        return false;
                    t = m_lexer.GetToken();
                    if (t != ExpressionLexer.TokType.CloseParen)
                    {
                        AddSyntaxError("Expecting ) in parenthesized expression");
                        return false;
                    }
                    break;
                // The keyword-type cases only peek; the token is consumed after the switch once
                // dataType has been set.
                case ExpressionLexer.TokType.Bool:
                    dataType = typeof(bool);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Byte:
                    dataType = typeof(byte);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Char:
                    dataType = typeof(char);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Decimal:
                    dataType = typeof(decimal);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Double:
                    dataType = typeof(double);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Float:
                    dataType = typeof(float);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Int:
                    dataType = typeof(int);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Long:
                    dataType = typeof(long);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Object:
                    dataType = typeof(object);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.SByte:
                    dataType = typeof(sbyte);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Short:
                    dataType = typeof(short);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.StringType:
                    dataType = typeof(string);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Uint:
                    dataType = typeof(uint);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.Ulong:
                    dataType = typeof(ulong);
                    m_eval.PushTypeName(dataType);
                    break;
                case ExpressionLexer.TokType.UShort:
                    dataType = typeof(ushort);
                    m_eval.PushTypeName(dataType);
                    break;
                // Reads Identifier (. Identifier)*, keeping both the list of segments and the
                // joined dotted text. A period that is not followed by an identifier is consumed
                // and left out of the name.
                case ExpressionLexer.TokType.Identifier:
                    {
                        m_lexer.GetToken();
                        string id = m_lexer.GetTokenStr();
                        t = m_lexer.Peek();
                        System.Collections.ArrayList idStr = new System.Collections.ArrayList();
                        idStr.Add(id);
                        while (t == ExpressionLexer.TokType.Period)
                        {
                            m_lexer.GetToken();
                            t = m_lexer.Peek();
                            if (t == ExpressionLexer.TokType.Identifier)
                            {
                                m_lexer.GetToken();
                                idStr.Add(m_lexer.GetTokenStr());
                                id = id + '.' + m_lexer.GetTokenStr();
                                t = m_lexer.Peek();
                            }
                        }
                        // Before a call, each segment goes onto m_idStack separately so the
                        // invocation branch can pop the last one as the method name:
                        // "System.Math.Max(" queues System, Math and Max.
                        if (m_lexer.Peek() == ExpressionLexer.TokType.OpenParen)
                        {
                            for (int i = 0; i < idStr.Count; i++)
                            {
                                m_idStack.Add((string)idStr[i]);
                            }
                        }
                        else
                        {
                            // Otherwise the whole dotted text is one entry, such as
                            // "Fields.Amount". ResolveIDStack splits it at the dots only if it
                            // cannot resolve it whole.
                            m_idStack.Add(id);
                        }
                        break;
                    }
                case ExpressionLexer.TokType.OpenBracket:
                    {
                        // this is used to quote the field names so that
                        // you can use fields with '.' in them
                        m_lexer.GetToken();
                        t = m_lexer.GetToken();
                        string id = "";
                        // Identifiers inside the brackets are joined with single spaces and
                        // periods are appended as they come, so "[Order Date]" yields the single
                        // name "Order Date". Any other token ends the name and must be "]".
                        while (t == ExpressionLexer.TokType.Identifier || t == ExpressionLexer.TokType.Period)
                        {
                            string tokStr = m_lexer.GetTokenStr();
                            if (t == ExpressionLexer.TokType.Period)
                            {
                                id += '.';
                            }
                            else
                            {
                                if (id.Length > 0)
                                    id += ' ';
                                id += tokStr;
                            }
                            t = m_lexer.GetToken();
                        }
                        if (t != ExpressionLexer.TokType.CloseBracket)
                        {
                            AddSyntaxError("Expecting ] in field name");
                            return false;
                        }
                        // Empty brackets are an error; otherwise the name is queued as one entry.
                        if (id.Length > 0)
                            m_idStack.Add(id);
                        else
                        {
                            AddSyntaxError("Expecting field name");
                            return false;
                        }
                    }
                    break;
                default:
                    AddSyntaxError("Expecting primary expression");
                    return false;
            }
            // Consumes the keyword-type token that the cases above left unread.
            if (dataType != null) m_lexer.GetToken();
            t = m_lexer.Peek();

            // Element access: the pending identifier is resolved before the index expressions are
            // parsed, and PushArrayAccess receives the index count.
            if (t == ExpressionLexer.TokType.OpenBracket)
            {
                m_lexer.GetToken();
                // Resolving first empties m_idStack, so identifiers inside the index expressions
                // are queued on their own rather than mixed with the array's name.
                ResolveIDStack();
                int expCount;
                if (!ParseExpressionList(out expCount))
                    return false;
                t = m_lexer.GetToken();
                if (t != ExpressionLexer.TokType.CloseBracket)
                {
                    AddSyntaxError("Expecting ] in element access");
                    return false;
                }

                // "a[i, j]" passes 2.
                m_eval.PushArrayAccess(expCount);

                t = m_lexer.Peek();

            }
            else if (t == ExpressionLexer.TokType.OpenParen)
            {
                int argCount = 0;

                // The last queued segment is the method name; the remaining segments form the call
                // target, which is resolved and emitted before the arguments. For an unqualified
                // "F(1)" the stack is then empty and ResolveIDStack returns at once.
                object funcName = m_idStack[m_idStack.Count - 1];
                m_idStack.RemoveAt(m_idStack.Count - 1);

                ResolveIDStack();
                m_lexer.GetToken();
                // An empty argument list is checked here because ParseArgumentList requires at
                // least one expression.
                if (m_lexer.Peek() != ExpressionLexer.TokType.CloseParen)
                {
                    if (!ParseArgumentList(out argCount))
                        return false;
                }
                t = m_lexer.GetToken();
                if (t != ExpressionLexer.TokType.CloseParen)
                {
                    AddSyntaxError("Expecting ) in invocation expression");
                    return false;
                }

                // For "System.Math.Max(1, 2)" the emitted order is the System.Math class name, 1,
                // 2, then PushInvoke("Max", 2).
                m_eval.PushInvoke((string)funcName, argCount);
                t = m_lexer.Peek();

            }

            // A period after an index or call hands the rest to a recursive parse. That call does
            // the final ResolveIDStack, so this level returns without its own.
            if (t == ExpressionLexer.TokType.Period)
            {
                m_lexer.GetToken();

                return ParsePrimaryExpression();
            }

            // Emits any identifiers still queued, such as a plain "Fields.Amount" with no postfix.
            ResolveIDStack();
            return true;
        }
        /// <summary>
        /// Turns m_idStack into evaluator operations. The longest prefix naming a public type in a
        /// loaded assembly becomes PushClassName, and a first segment found among the named items
        /// becomes PushNamedItem. After either, each later segment becomes its own PushGetMember.
        /// If nothing resolves it throws, unless DontThrowExceptionInResolveIDStack is set;
        /// otherwise the stack is cleared.
        /// </summary>
        void ResolveIDStack()
        {
            if (m_idStack.Count == 0)
                return;

            bool done;
            int succesCount;
            do
            {
                succesCount = 0;

                int i;
                int j;
                string str;

                int length = m_idStack.Count;
                int wordCount = 0;
                System.Text.StringBuilder curIDStr = new System.Text.StringBuilder();
                bool isClassName = false;
                int pureNameStart = -1;
                string pureAssemblyName = null;

                done = false;

                // if we have MyNamespace.MyClass.MyProperty then we need to resolve
                // MyNamespace.MyClass part not the part for the individual pieces
                // else we may resolve the MyNamespace not the full class name.
                if (!CheckForKnownIdentifiers((string)m_idStack[0]))
                {
                    wordCount = 0;

                    // The prefix scan joins segments with '.' until a type is found and with '+'
                    // after that, recording the last prefix that resolved. For System, Math, PI:
                    // "System" fails, "System.Math" resolves so pureNameStart becomes 2, and
                    // "System.Math+PI" is tried next.
                    for (i = 0; i < length; i++)
                    {
                        if (wordCount != 0)
                        {
                            if (pureNameStart == -1)
                                curIDStr.Append('.');
                            else
                                curIDStr.Append('+');
                        }

                        curIDStr.Append((string)m_idStack[i]);
                        str = curIDStr.ToString();
                        if (CheckForValidClassName(str) != null)
                        {
                            pureNameStart = i + 1;
                            pureAssemblyName = str;
                        }
                        wordCount++;
                    }
                }

                // The resolved class is emitted and the member loop starts right after it, at
                // pureNameStart; in the example above that leaves "PI" to become PushGetMember.
                if (pureNameStart != -1)
                {
                    System.Type dataType = CheckForValidClassName(pureAssemblyName);
                    if (dataType != null)
                    {
                        isClassName = true;
                        m_eval.PushClassName(dataType);
                        succesCount++;

                        curIDStr = new System.Text.StringBuilder();
                        wordCount = 0;
                    }

                    i = pureNameStart;
                    curIDStr = new System.Text.StringBuilder();
                }
                else
                {
                    // With no class prefix, the member loop starts at segment 0 and tests each
                    // growing dotted name itself.
                    i = 0;
                    curIDStr = new System.Text.StringBuilder();
                }

                wordCount = 0;
                for (j = i; j < length; j++)
                {
                    if (wordCount != 0)
                        curIDStr.Append('.');

                    curIDStr.Append((string)m_idStack[j]);
                    str = curIDStr.ToString();
                    wordCount++;
                    // Once a class or named item is known, every following segment is emitted as
                    // its own member access and the builder restarts. "Item.A.B", with Item a
                    // named item, gives PushNamedItem("Item"), PushGetMember("A"),
                    // PushGetMember("B").
                    if (isClassName)
                    {
                        m_eval.PushGetMember(str);
                        succesCount++;

                        curIDStr = new System.Text.StringBuilder();
                        wordCount = 0;
                    }
                    else
                    {
                        System.Type dataType = CheckForValidClassName(str);
                        if (dataType != null)
                        {
                            isClassName = true;
                            m_eval.PushClassName(dataType);
                            succesCount++;

                            curIDStr = new System.Text.StringBuilder();
                            wordCount = 0;
                        }
                        // Named items are matched only at the first segment, and only against that
                        // segment's whole text.
                        if (j == 0 && CheckForKnownIdentifiers(str))
                        {
                            isClassName = true;
                            m_eval.PushNamedItem(str);
                            succesCount++;

                            curIDStr = new System.Text.StringBuilder();
                            wordCount = 0;
                        }
                    }
                }

                // A single entry that resolved to nothing is split at each '.', the stack is
                // replaced by the parts and the loop runs again, so "Fields.Amount" becomes Fields
                // and Amount. An entry without a dot leaves start at 0, which ends the loop.
                if (length == 1 && succesCount == 0)
                {
                    int start = 0;
                    for (int k = 0; k < curIDStr.Length; k++)
                    {
                        if (curIDStr[k].CompareTo('.') == 0)
                        {
                            if (start == 0)
                                m_idStack.Clear();

                            m_idStack.Add(curIDStr.ToString(start, k - start));
                            start = k + 1;
                        }
                    } // for
                    if (start > 0)
                    {
                        m_idStack.Add(curIDStr.ToString(start, curIDStr.Length - start));
                        done = true;
                    }
                } // if
            } while (done);

            // succesCount here reflects only the last pass of the loop.
            if (succesCount == 0 && !DontThrowExceptionInResolveIDStack)
                throw new System.Exception(ExpressionResources.DDExpressionException1);
            else
                m_idStack.Clear();
        }
        /// <summary>
        /// Returns the first public type named textName among the assemblies loaded in the current
        /// application domain, in GetAssemblies order, or null if there is none. Names follow
        /// reflection's format: the namespace is dotted and nested types come after '+'. Every call
        /// scans all assemblies, and the resolvers call it once per prefix.
        /// </summary>
        static System.Type CheckForValidClassName(string textName)
        {
            System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            int cnt = assemblies.Length;
            for (int i = 0; i < cnt; i++)
            {
                System.Type dataType = assemblies[i]?.GetType(textName);
                if (dataType != null && dataType.IsPublic)
                    return dataType;
            }
            return null;
        }

        /// <summary>
        /// A name counts as known if AddNamedItem stored it or, failing that, if the CheckNamedItem
        /// handler accepts it. While no named item has been added, the handler is never asked.
        /// </summary>
        bool CheckForKnownIdentifiers(string name)
        {
            if (m_namedItems == null)
                return false;

            if (m_namedItems.Contains(name))
                return true;

            if (CheckNamedItem != null)
            {
                return (bool)CheckNamedItem(name);
            }

            return false;
        }
        /// <summary>
        /// Checks the form sizeof ( type ) and returns false with a message on a syntax error. A
        /// well-formed sizeof throws DDExpressionException2 instead of emitting anything.
        /// </summary>
        bool ParseSizeOf()
        {
            ExpressionLexer.TokType t;
            t = m_lexer.GetToken();

            if (t != ExpressionLexer.TokType.SizeOf)
            {
                AddSyntaxError("Expecting 'sizeof' keyword");
                return false;
            }
            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.OpenParen)
            {
                AddSyntaxError("Expecting ( in sizeof expression");
                return false;
            }

            System.Type type;
            if (!ParseUnmanagedType(out type))
            {
                AddSyntaxError("Expecting unmanaged type in sizeof expression");
                return false;
            }

            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.CloseParen)
            {
                AddSyntaxError("Expecting ) in sizeof expression");
                return false;
            }
            throw new System.Exception(ExpressionResources.DDExpressionException2);
        }

        /// <summary>
        /// Reads typeof ( type ) and emits PushTypeOf with the resolved System.Type, so the type
        /// itself, not an instance, becomes the operand.
        /// </summary>
        bool ParseTypeOf()
        {
            ExpressionLexer.TokType t;
            t = m_lexer.GetToken();

            if (t != ExpressionLexer.TokType.TypeOf)
            {
                AddSyntaxError("Expecting 'typeof' keyword");
                return false;
            }
            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.OpenParen)
            {
                AddSyntaxError("Expecting ( in typeof expression");
                return false;
            }

            System.Type type = null;
            if (m_lexer.Peek() == ExpressionLexer.TokType.Void)
                type = typeof(void);
            else if (!ParseType(out type) || type == null)
            {
                AddSyntaxError("Expecting type in typeof expression");
                return false;
            }

            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.CloseParen)
            {
                AddSyntaxError("Expecting ) in typeof expression");
                return false;
            }
            if (type == null)
                throw new System.Exception(ExpressionResources.DDExpressionException3);
            else
                m_eval.PushTypeOf(type);
            return true;
        }

        /// <summary>
        /// In "new T(args)" the arguments are emitted first, then the Type itself as a value, then
        /// PushCreateObject with the argument count.
        /// </summary>
        bool ParseObjectCreationExpression()
        {
            ExpressionLexer.TokType t;
            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.New)
            {
                AddSyntaxError("Expecting 'new' keyword");
                return false;
            }
            System.Type type = null;
            if (!ParseType(out type) || type == null)
            {
                AddSyntaxError("Expecting data type after new keyword");
                return false;
            }
            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.OpenParen)
            {
                AddSyntaxError("Expecting ( in typeof expression");
                return false;
            }
            int argCount = 0;
            if (m_lexer.Peek() != ExpressionLexer.TokType.CloseParen)
            {
                if (!ParseArgumentList(out argCount))
                {
                    AddSyntaxError("Expecting argument list in object create expression");
                    return false;
                }
            }
            t = m_lexer.GetToken();
            if (t != ExpressionLexer.TokType.CloseParen)
            {
                AddSyntaxError("Expecting ) in typeof expression");
                return false;
            }
            m_eval.PushValue(type);
            m_eval.PushCreateObject(argCount);
            return true;
        }

        /// <summary>
        /// Reads one or more full expressions separated by commas and counts them in expCount. Each
        /// is emitted in order, so "f(1, 2+3)" emits 1, 2, 3, Add and reports 2.
        /// </summary>
        bool ParseExpressionList(out int expCount)
        {
            expCount = 0;

            while (true)
            {
                if (!ParseExpression())
                    return false;
                expCount++;
                if (m_lexer.Peek() != ExpressionLexer.TokType.Comma)
                    break;
                m_lexer.GetToken();
            }
            return true;
        }

        bool ParseArgumentList(out int argCount)
        {
            //
            // Just use ParseExpressionList for this right now.
            //
            return ParseExpressionList(out argCount);
        }

        /// <summary>
        /// Accepts exactly the types ParseType accepts.
        /// </summary>
        bool ParseUnmanagedType(out System.Type type)
        {
            return ParseType(out type);
        }
        /// <summary>
        /// Maps a keyword type or a dotted identifier to a System.Type and emits nothing. For an
        /// unknown name or any other token, type stays null but the method still returns true, so
        /// callers must also test type for null. A resolved type followed by "[" throws
        /// DDExpressionException4; an unresolved one returns false there.
        /// </summary>
        bool ParseType(out System.Type type)
        {
            ExpressionLexer.TokType t;
            type = null;

            t = m_lexer.Peek();
            switch (t)
            {
                case ExpressionLexer.TokType.Bool:
                    m_lexer.GetToken();
                    type = typeof(bool);
                    break;
                case ExpressionLexer.TokType.Decimal:
                    m_lexer.GetToken();
                    type = typeof(decimal);
                    break;
                case ExpressionLexer.TokType.SByte:
                    m_lexer.GetToken();
                    type = typeof(sbyte);
                    break;
                case ExpressionLexer.TokType.Byte:
                    m_lexer.GetToken();
                    type = typeof(byte);
                    break;
                case ExpressionLexer.TokType.Short:
                    m_lexer.GetToken();
                    type = typeof(short);
                    break;
                case ExpressionLexer.TokType.UShort:
                    m_lexer.GetToken();
                    type = typeof(ushort);
                    break;
                case ExpressionLexer.TokType.Int:
                    m_lexer.GetToken();
                    type = typeof(int);
                    break;
                case ExpressionLexer.TokType.Uint:
                    m_lexer.GetToken();
                    type = typeof(uint);
                    break;
                case ExpressionLexer.TokType.Long:
                    m_lexer.GetToken();
                    type = typeof(long);
                    break;
                case ExpressionLexer.TokType.Ulong:
                    m_lexer.GetToken();
                    type = typeof(ulong);
                    break;
                case ExpressionLexer.TokType.Char:
                    m_lexer.GetToken();
                    type = typeof(char);
                    break;
                case ExpressionLexer.TokType.Float:
                    m_lexer.GetToken();
                    type = typeof(float);
                    break;
                case ExpressionLexer.TokType.Double:
                    m_lexer.GetToken();
                    type = typeof(double);
                    break;
                case ExpressionLexer.TokType.Object:
                    m_lexer.GetToken();
                    type = typeof(object);
                    break;
                case ExpressionLexer.TokType.StringType:
                    m_lexer.GetToken();
                    type = typeof(string);
                    break;
                // The whole dotted name is consumed even when it does not resolve;
                // ParseUnaryExpression undoes this by rewinding after a failed cast.
                case ExpressionLexer.TokType.Identifier:
                    string typeName = CollectDelimitedPart();
                    type = ResolveTypeName(typeName);
                    break;
            }
            if (m_lexer.Peek() == ExpressionLexer.TokType.OpenBracket)
            {
                if (type == null)
                    return false;
                throw new System.Exception(ExpressionResources.DDExpressionException4);
            }
            return true;
        }
        /// <summary>
        /// Tries the dotted text directly first. Otherwise it rebuilds the name prefix by prefix,
        /// switching to '+' after the first prefix that names a type, the way nested types are
        /// named in reflection. The result counts only if the last word also matched: for "A.B.C"
        /// where only "A.B" is a type, wordCount ends at 2, not 3, and null is returned.
        /// </summary>
        System.Type ResolveTypeName(string textName)
        {
            System.Type dataType = CheckForValidClassName(textName);
            if (dataType != null)
                return dataType;
            string[] words = textName.Split('.');
            int length = words.Length;
            int wordCount = -1;
            System.Type pureType = null;
            System.Text.StringBuilder pureName = new System.Text.StringBuilder();
            for (int i = 0; i < length; i++)
            {
                if (wordCount != -1)
                    pureName.Append('+');
                else if (i != 0)
                    pureName.Append('.');
                pureName.Append(words[i]);
                dataType = CheckForValidClassName(pureName.ToString());
                if (dataType != null)
                {
                    wordCount = i + 1;
                    pureType = dataType;
                }
            }
            if (wordCount != length)
                return null;
            return pureType;
        }


        /// <summary>
        /// Reads Identifier (. Identifier)* into a dotted string, stopping at the first identifier
        /// not followed by a period. A period followed by anything other than an identifier is
        /// still consumed and kept, leaving a trailing dot such as "a.".
        /// </summary>
        string CollectDelimitedPart()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            while (m_lexer.Peek() == ExpressionLexer.TokType.Identifier)
            {
                m_lexer.GetToken();
                buf.Append(m_lexer.GetTokenStr());
                if (m_lexer.Peek() != ExpressionLexer.TokType.Period)
                    break;
                m_lexer.GetToken();
                buf.Append('.');
            }
            return buf.ToString();
        }
        /// <summary>
        /// Creates the list on first use; messages then accumulate for the rest of the parse.
        /// </summary>
        void AddSyntaxError(string error)
        {
            if (m_errors == null)
                m_errors = new System.Collections.ArrayList();
            m_errors.Add(error);
        }
        /// <summary>
        /// Runs the compiled operations with the this-object and the named items; Parse must have
        /// run first, since m_eval is null until then. A returned Exception is rethrown, so an
        /// exception object never comes back as a result.
        /// </summary>
        public object Execute()
        {
            object retVal = m_eval.Execute(m_thisObject, m_namedItems, m_namedValues);
            System.Exception ex = retVal as System.Exception;
            if (ex != null)
                throw ex;
            return retVal;
        }
        /// <summary>
        /// Clear resets this when Expr is set, so call it after setting the expression.
        /// </summary>
        public void SetThisObject(object theObject)
        {
            m_thisObject = theObject;
        }

        /// <summary>
        /// Both lists are created together on the first add. A duplicate name is stored again, and
        /// CheckForKnownIdentifiers only asks whether a name is present. Add items before Parse,
        /// because identifier resolution consults them while parsing.
        /// </summary>
        public void AddNamedItem(string name, object value)
        {
            if (m_namedItems == null)
            {
                m_namedItems = new System.Collections.ArrayList();
                m_namedValues = new System.Collections.ArrayList();
            }
            m_namedItems.Add(name);
            m_namedValues.Add(value);
        }
    }
}
