/*
 * Defines the tree of SQL expression nodes that the query designer parses text into and renders
 * back to text. Parse sends a string through the grammar and parser and hands the first child of
 * the parse tree's root to SqlQueryBuilder, which builds the nodes; Format goes the other way
 * through SqlRenderer for a chosen dialect. Each node type overrides Equals and GetHashCode to
 * compare child nodes or values, so trees built separately from the same text can match. The base
 * class falls back to comparing the MsSql rendering, and ColumnReference and WildcardExpression
 * reuse that hash.
 */
using System;
using System.Linq;
using SqlDialect = GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal abstract class SqlExpression
	{
		/// <summary>
		/// Returns the node built from the first child of the parse tree's root.
		/// </summary>
		public static SqlExpression Parse(string s, SqlDialect dialect)
		{
			IGrammar c = new IGrammar(dialect);
			// Root is switched to the expression rule before the parser is built from the grammar,
			// so parsing starts at a single expression.
			c.Root = c.ExpressionRoot;
			QueryParser p = new QueryParser(c);
			ParseTree r = p.Parse(s);
			SqlQueryBuilder n = new SqlQueryBuilder();
			return n.ParseExpression(r.Root.ChildNodes[0]);
		}

		protected SqlExpression() { }

		protected SqlExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type)
		{
			NodeType = type;
		}

		/// <summary>
		/// Has a public setter, so it can differ from the value a subclass constructor sets.
		/// </summary>
		public GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType NodeType { get; set; }

		/// <summary>
		/// Stored on every node but compared by none of the subclass Equals overrides.
		/// </summary>
		public bool IsBracketed { get; set; }

		public virtual string Format(SqlDialect dialect)
		{
			SqlRenderer f = new SqlRenderer(dialect);
			return f.GetExpressionText(this);
		}

		/// <summary>
		/// Two nodes are equal when their NodeType and runtime class match and they render to the
		/// same text in the MsSql dialect, so equality here depends on the renderer.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			SqlExpression node = obj as SqlExpression;
			if (node == null)
				return false;
			if (NodeType != node.NodeType)
				return false;
			if (GetType() != node.GetType())
				return false;
			return string.Equals(node.Format(SqlDialect.MsSql), Format(SqlDialect.MsSql));
		}

		public override int GetHashCode()
		{
			// Hashes the same MsSql text that Equals compares, so nodes that are equal here get
			// the same hash.
			return NodeType.GetHashCode() * 397 ^ Format(SqlDialect.MsSql).GetHashCode();
		}
	}

	internal sealed class UnaryExpression2 : SqlExpression
	{
		public UnaryExpression2() { }

		public UnaryExpression2(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression operand) : this(type, operand, false) { }

		public UnaryExpression2(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression operand, bool isBracketed) : base(type)
		{
			this.Operand = operand;
			this.IsBracketed = isBracketed;
		}

		public SqlExpression Operand { get; set; }

		/// <summary>
		/// Compares NodeType and the operand tree; a null Operand only equals another null Operand,
		/// because object.Equals handles nulls.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			UnaryExpression2 unary = obj as UnaryExpression2;
			if (unary == null)
				return false;
			if (NodeType != unary.NodeType)
				return false;
			return object.Equals(unary.Operand, this.Operand);
		}

		public override int GetHashCode()
		{
			// Combines hashes as h * 397 ^ next; if NodeType hashes to 3 and Operand to 5, the
			// result is 1191 ^ 5 = 1186.
			return NodeType.GetHashCode() * 397 ^ (Operand != null ? Operand.GetHashCode() : 0);
		}
	}

	internal sealed class BinaryExpression : SqlExpression
	{
		public BinaryExpression() { }

		public BinaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression left, SqlExpression right) : this(type, left, right, false) { }

		public BinaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression left, SqlExpression right, bool isBracketed) : base(type)
		{
			this.Left = left;
			this.Right = right;
			this.IsBracketed = isBracketed;
		}

		public SqlExpression Left { get; set; }

		public SqlExpression Right { get; set; }

		/// <summary>
		/// Equal only when NodeType, Left and Right all match, in that order; swapping the operands
		/// of a commutative operator gives unequal nodes.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			BinaryExpression binary = obj as BinaryExpression;
			if (binary == null)
				return false;
			if (NodeType != binary.NodeType)
				return false;
			if (!object.Equals(Left, binary.Left))
				return false;
			return object.Equals(Right, binary.Right);
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 before each XOR keeps operand position in the hash, so Left and
			// Right swapped usually hash differently.
			return (NodeType.GetHashCode() * 397 ^ (Left != null ? Left.GetHashCode() : 0)) * 397 ^ (Right != null ? Right.GetHashCode() : 0);
		}
	}

	internal sealed class BetweenExpression : SqlExpression
	{
		public BetweenExpression() { }

		public BetweenExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression expression, SqlExpression from, SqlExpression to) : this(type, expression, from, to, false) { }

		public BetweenExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression expression, SqlExpression from, SqlExpression to, bool isBracketed) : base(type)
		{
			this.Expression = expression;
			this.From = from;
			this.To = to;
			this.IsBracketed = isBracketed;
		}

		public SqlExpression Expression { get; set; }

		public SqlExpression From { get; set; }

		public SqlExpression To { get; set; }

		/// <summary>
		/// Compares the tested expression and both bounds in order, each through object.Equals so
		/// null children are allowed.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			BetweenExpression ternary = obj as BetweenExpression;
			if (ternary == null)
				return false;
			if (NodeType != ternary.NodeType)
				return false;
			if (!object.Equals(Expression, ternary.Expression))
				return false;
			if (!object.Equals(From, ternary.From))
				return false;
			return object.Equals(To, ternary.To);
		}

		public override int GetHashCode()
		{
			return ((NodeType.GetHashCode() * 397 ^ (Expression != null ? Expression.GetHashCode() : 0)) * 397 ^ (From != null ? From.GetHashCode() : 0)) * 397 ^ (To != null ? To.GetHashCode() : 0);
		}
	}

	internal sealed class FunctionExpression : SqlExpression
	{
		public FunctionExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Function) { }

		public FunctionExpression(string functionName, SqlExpression arguments) : this(functionName, arguments, false) { }

		public FunctionExpression(string functionName, SqlExpression arguments, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Function)
		{
			this.FunctionName = functionName;
			this.Arguments = arguments;
			this.IsBracketed = isBracketed;
		}
		public string FunctionName { get; set; }

		public SqlExpression Arguments { get; set; }

		/// <summary>
		/// NodeType is not compared; the class check is enough because every constructor sets it to
		/// Function. Names match ignoring case, so COUNT and count are equal when their arguments
		/// are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			FunctionExpression call = obj as FunctionExpression;
			if (call == null)
				return false;
			if (string.Equals(FunctionName, call.FunctionName, StringComparison.OrdinalIgnoreCase))
				return object.Equals(call.Arguments, this.Arguments);
			return false;
		}

		public override int GetHashCode()
		{
			return (NodeType.GetHashCode() * 397 ^ (FunctionName != null ? FunctionName.GetHashCode() : 0)) * 397 ^ (Arguments != null ? Arguments.GetHashCode() : 0);
		}
	}

	internal sealed class LiteralExpression : SqlExpression
	{
		public LiteralExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal) { }

		public LiteralExpression(double value) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal)
		{
			Value = value;
		}

		public LiteralExpression(string value) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal)
		{
			Value = value;
		}

		/// <summary>
		/// Holds a boxed double or a string from the typed constructors; the setter accepts any
		/// object.
		/// </summary>
		public object Value { get; set; }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			LiteralExpression literal = obj as LiteralExpression;
			if (literal == null)
				return false;
			// object.Equals compares boxed values, so two literals of 1.0 are equal, while the
			// double 1 and the string "1" are not.
			return object.Equals(literal.Value, Value);
		}

		public override int GetHashCode()
		{
			return NodeType.GetHashCode() * 397 ^ (Value != null ? Value.GetHashCode() : 0);
		}
	}

	internal sealed class ColumnReference : SqlExpression
	{
		public ColumnReference() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.QualifiedName) { }

		public ColumnReference(string[] name) : this(name, false) { }

		public ColumnReference(string[] name, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.QualifiedName)
		{
			if (name == null)
				throw new ArgumentNullException(StringResolver.GetString(30606));

			this.Name = name;
			this.IsBracketed = isBracketed;
		}

		/// <summary>
		/// Holds the name parts in order.
		/// </summary>
		public string[] Name { get; set; }

		public override string ToString()
		{
			return String.Join(StringResolver.GetString(30622), Name);
		}

		/// <summary>
		/// Equal when both arrays have the same length and each pair of parts matches under the
		/// invariant culture, ignoring case; for example {"dbo","Orders"} equals {"DBO","orders"},
		/// and {"Orders"} does not equal {"dbo","Orders"}.
		/// </summary>
		public static bool Equals(string[] a, string[] b)
		{
			if (a.Length != b.Length)
				return false;

			return !a.Where((t, i) => !string.Equals(t, b[i], StringComparison.InvariantCultureIgnoreCase)).Any();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;

			ColumnReference expression = obj as ColumnReference;
			if (expression == null)
				return false;

			// Both arguments are string[], so this resolves to the static string[] overload above
			// rather than object.Equals.
			return Equals(Name, expression.Name);
		}

		public override int GetHashCode()
		{
			// Uses the base hash of NodeType and MsSql text, not the name parts compared by
			// Equals.
			return base.GetHashCode();
		}
	}

	internal sealed class WildcardExpression : SqlExpression
	{
		public WildcardExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Wildcard)
		{
			// An empty owner array stands for an unqualified wildcard and keeps ToString and
			// Equals clear of null.
			Owner = new string[0];
		}

		public WildcardExpression(string[] owner) : this(owner, false) { }

		public WildcardExpression(string[] owner, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Wildcard)
		{
			Owner = owner ?? new string[0];
			IsBracketed = isBracketed;
		}
		public string[] Owner { get; set; }

		public override string ToString()
		{
			// Joins the owner parts with one more resource string as the last segment; with no
			// owner the result is just that segment.
			return String.Join(StringResolver.GetString(30576), Owner.Concat(new [] { StringResolver.GetString(30553) }).ToArray());
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;

			WildcardExpression expression = obj as WildcardExpression;
			if (expression == null)
				return false;

			// Reuses the part-by-part comparison that ignores case, so owners compare the same way
			// as column names.
			return ColumnReference.Equals(Owner, expression.Owner);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	internal sealed class ArgumentList : SqlExpression
	{
		public ArgumentList() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Tuple) { }

		public ArgumentList(System.Collections.Generic.IEnumerable<SqlExpression> expressions) : this(expressions, false) { }

		public ArgumentList(System.Collections.Generic.IEnumerable<SqlExpression> expressions, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Tuple)
		{
			// Copies the input into a read-only list, so later changes to the source sequence
			// don't reach this node; null becomes an empty list.
			Expressions = (expressions ?? Enumerable.Empty<SqlExpression>()).ToList().AsReadOnly();
			IsBracketed = isBracketed;
		}

		public ArgumentList(SqlExpression first) : this(new[] { first }) { }

		public System.Collections.Generic.IList<SqlExpression> Expressions { get; set; }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;

			ArgumentList tuple = obj as ArgumentList;
			if (tuple == null)
			{
				return false;
			}

			if (Expressions.Count != tuple.Expressions.Count)
			{
				return false;
			}

			// Checks counts first, then compares elements pairwise by position, using the static
			// object.Equals with two arguments.
			return !Expressions.Where((t, i) => !Equals(t, tuple.Expressions[i])).Any();
		}

		public override int GetHashCode()
		{
			// XOR of element hashes ignores order, so (a, b) and (b, a) hash alike even though
			// Equals tells them apart.
			return NodeType.GetHashCode() * 397 ^ Expressions.Aggregate(0, (h, e) => h ^ e.GetHashCode());
		}
	}

	internal sealed class ParameterExpression2 : SqlExpression
	{
		public ParameterExpression2() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Parameter) { }

		public ParameterExpression2(string name) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Parameter)
		{
			Name = name;
		}

		public string Name { get; set; }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;

			ParameterExpression2 expression = obj as ParameterExpression2;
			if (expression == null)
				return false;

			// Names are compared ordinally and with case, unlike function names.
			return string.Equals(Name, expression.Name);
		}

		public override int GetHashCode()
		{
			return NodeType.GetHashCode() * 397 ^ (Name != null ? Name.GetHashCode() : 0);
		}
	}
}
