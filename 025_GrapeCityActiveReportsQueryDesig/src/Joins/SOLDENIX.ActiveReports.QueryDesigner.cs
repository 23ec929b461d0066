/*
 * Defines an expression tree for SQL query text, together with helpers for releasing resources and
 * for working with sequences and item collections. SqlExpression.Parse sets a dialect grammar to
 * its expression root, parses the text, and passes the first child of the tree's root to
 * QueryBuilder. Format hands a node to SqlQueryRenderer for the chosen dialect. Each concrete node
 * overrides Equals and GetHashCode to compare by structure, so equal trees can be matched or used
 * as dictionary keys. OperatorPrecedence ranks operators for callers that need to know which one
 * binds tighter. DisposableCollection gathers disposables and plain callbacks and releases them
 * together in insertion order.
 */
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Groups disposables so one Dispose call releases all of them; a plain Action can be added too
    /// and runs as a disposal step.
    /// </summary>
    internal sealed class DisposableCollection : System.Collections.Generic.IEnumerable<System.IDisposable>, System.Collections.IEnumerable, System.IDisposable
    {
        /// <summary>
        /// Set once inside the lock, so a second Dispose call returns early and no item is disposed
        /// twice.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Each Add replaces this list with a new one, so an enumerator already running over the
        /// old list is left untouched.
        /// </summary>
        private System.Collections.Generic.IList<System.IDisposable> items = new System.Collections.Generic.List<System.IDisposable>();
        private readonly object syncRoot = new object();
        /// <summary>
        /// Keeps the order of adding: existing items come first, then the new ones in array order,
        /// and that order is the disposal order.
        /// </summary>
        public void Add(params System.IDisposable[] disposables)
        {
            items = new System.Collections.Generic.List<System.IDisposable>(System.Linq.Enumerable.Concat<System.IDisposable>((System.Collections.Generic.IEnumerable<System.IDisposable>)items, (System.Collections.Generic.IEnumerable<System.IDisposable>)disposables));
        }

        /// <summary>
        /// Wraps the single item in a one-element array and reuses the array overload.
        /// </summary>
        public void Add(System.IDisposable disposable)
        {
            Add(new System.IDisposable[]
            {
                disposable
            });
        }

        /// <summary>
        /// Each action becomes a DelegateDisposable whose bool state is a dummy value the lambda
        /// ignores, so disposing it simply calls the action.
        /// </summary>
        public void Add(params System.Action[] actions)
        {
            System.IDisposable[] disposables = System.Linq.Enumerable.ToArray<DelegateDisposable<bool>>(System.Linq.Enumerable.Select<System.Action, DelegateDisposable<bool>>((System.Collections.Generic.IEnumerable<System.Action>)actions, action => new DelegateDisposable<bool>(state => action(), true)));
            Add(disposables);
        }

        /// <summary>
        /// Double-checked flag: the unlocked test skips the lock on repeat calls, and the test
        /// inside the lock makes sure that only one caller proceeds when calls race.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
            }

            // Runs outside the lock once the flag is set; CanDispose skips null entries and the
            // collection itself, so adding the collection to itself does not recurse.
            EnumerableExtensions.ForEach<System.IDisposable>(System.Linq.Enumerable.Where<System.IDisposable>((System.Collections.Generic.IEnumerable<System.IDisposable>)items, new System.Func<System.IDisposable, bool>(CanDispose)), item => item.Dispose());
            // Drops every reference after disposal so the released items can be collected.
            items.Clear();
        }

        /// <summary>
        /// The collection initializer calls Add with the whole array, which binds to the params
        /// IDisposable[] overload.
        /// </summary>
        public static DisposableCollection From(params System.IDisposable[] disposables)
        {
            return new DisposableCollection()
            {
                disposables
            };
        }

        /// <summary>
        /// The initializer passes the array to Add(params Action[]), so each callback is wrapped
        /// before it is stored.
        /// </summary>
        public static DisposableCollection From(params System.Action[] actions)
        {
            return new DisposableCollection()
            {
                actions
            };
        }

        public System.Collections.Generic.IEnumerator<System.IDisposable> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Filter used by Dispose: null entries and a reference to this same collection are left
        /// out.
        /// </summary>
        private bool CanDispose(System.IDisposable item)
        {
            return item != null && !object.ReferenceEquals(item, this);
        }
    }

    /// <summary>
    /// Adapts a callback and a fixed state value to IDisposable; each Dispose call invokes the
    /// callback again with that same state.
    /// </summary>
    internal sealed class DelegateDisposable<T0> : System.IDisposable
    {
        private readonly System.Action<T0> action;
        private readonly T0 state;
        /// <summary>
        /// Rejects a null action at construction, so Dispose can call it without a check.
        /// </summary>
        public DelegateDisposable(System.Action<T0> action, T0 state)
        {
            if (action == null)
            {
                throw new System.ArgumentNullException("action");
            }

            this.action = action;
            this.state = state;
        }

        public void Dispose()
        {
            action(state);
        }
    }

    internal static class EnumerableExtensions
    {
        /// <summary>
        /// Eagerly runs the action on each element in enumeration order; a null action is rejected
        /// before any element is read.
        /// </summary>
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> source, System.Action<T> action)
        {
            if (action == null)
            {
                throw new System.ArgumentNullException("action");
            }

            foreach (T item in source)
            {
                action(item);
            }
        }
    }

    /// <summary>
    /// Ranks binary operators by how tightly they bind, where a higher number binds tighter:
    /// multiplicative 10, additive 9, comparisons and LIKE/IN 8, And 7, Or 6.
    /// </summary>
    internal static class OperatorPrecedence
    {
        private static readonly System.Collections.Generic.Dictionary<GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType, int> priority = new System.Collections.Generic.Dictionary<GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType, int>()
        {
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Multiple, 10},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Divide, 10},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Remainder, 10},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Plus, 9},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Minus, 9},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Equal, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.NotEqual, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.GreaterThan, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.LessThan, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.GreaterThanOrEqual, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.LessThanOrEqual, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Like, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.NotLike, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.In, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.NotIn, 8},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.And, 7},
            {GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Or, 6}
        };

        /// <summary>
        /// Returns a positive value when a binds tighter than b, a negative one when it binds
        /// looser, and zero on a tie. Example: Multiple against Plus gives 10.CompareTo(9) = 1, and
        /// Or against And gives 6.CompareTo(7) = -1.
        /// </summary>
        public static int ComparePriority(this GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType a, GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType b)
        {
            // Any type outside the table, such as Literal, counts as equal in rank to every other
            // type instead of failing the lookup.
            if (!priority.ContainsKey(a) || !priority.ContainsKey(b))
            {
                return 0;
            }

            return priority[a].CompareTo(priority[b]);
        }
    }

    /// <summary>
    /// Base of every node in the expression tree; NodeType holds the operation kind and IsBracketed
    /// records whether the node appears in parentheses.
    /// </summary>
    internal abstract class SqlExpression
    {
        private GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType nodeType;
        private bool isBracketed;
        /// <summary>
        /// Parses one standalone expression instead of a full statement, using the grammar of the
        /// given dialect.
        /// </summary>
        public static SqlExpression Parse(string s, GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect dialect)
        {
            SqlDialectAdapter grammar = new SqlDialectAdapter(dialect);
            // Pointing the grammar's root at the expression rule makes the parser accept a bare
            // expression such as a join condition.
            grammar.Root = grammar.ExpressionRoot;
            QueryParser parser = new QueryParser(grammar);
            ParseTree tree = parser.Parse(s);
            QueryBuilder builder = new QueryBuilder();
            // The expression node is the first child of the tree's root, and QueryBuilder turns
            // that parse node into a SqlExpression.
            return builder.ConvertExpression(tree.Root.ChildNodes[0]);
        }

        protected SqlExpression()
        {
        }

        protected SqlExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type)
        {
            NodeType = type;
        }

        public GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType NodeType
        {
            get
            {
                return nodeType;
            }

            set
            {
                nodeType = value;
            }
        }

        public bool IsBracketed
        {
            get
            {
                return isBracketed;
            }

            set
            {
                isBracketed = value;
            }
        }

        /// <summary>
        /// Builds a new renderer for each call, so the text always reflects the node's current
        /// properties in the requested dialect.
        /// </summary>
        public virtual string Format(GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect dialect)
        {
            SqlQueryRenderer renderer = new SqlQueryRenderer(dialect);
            return renderer.GetExpressionText(this);
        }

        /// <summary>
        /// Fallback equality: reference, then NodeType, then exact runtime type, and finally the
        /// rendered MsSql text compared ordinally, so two nodes are equal when they render to the
        /// same text.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            SqlExpression other = obj as SqlExpression;
            if (other is null)
            {
                return false;
            }

            if (NodeType != other.NodeType)
            {
                return false;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // MsSql is used on both sides, so the result does not depend on any dialect held by
            // the caller.
            return string.Equals(other.Format(GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect.MsSql), Format(GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect.MsSql));
        }

        /// <summary>
        /// Uses the same NodeType and MsSql text as Equals, so nodes that are equal by that test
        /// also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked (NodeType.GetHashCode() * 397 ^ Format(GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect.MsSql).GetHashCode());
        }
    }

    /// <summary>
    /// Node with one operand; the operation comes from NodeType.
    /// </summary>
    internal sealed class UnaryExpression : SqlExpression
    {
        private SqlExpression operand;
        public UnaryExpression() : base()
        {
        }

        public UnaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression operand) : this(type, operand, false)
        {
        }

        public UnaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression operand, bool isBracketed) : base(type)
        {
            Operand = operand;
            IsBracketed = isBracketed;
        }

        public SqlExpression Operand
        {
            get
            {
                return operand;
            }

            set
            {
                operand = value;
            }
        }

        /// <summary>
        /// Compares NodeType and the operand recursively; IsBracketed is not compared, so a
        /// bracketed and an unbracketed copy count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            UnaryExpression other = obj as UnaryExpression;
            if (other is null)
            {
                return false;
            }

            return NodeType == other.NodeType && object.Equals(other.Operand, Operand);
        }

        /// <summary>
        /// Mixes the NodeType hash with the operand hash, multiplying by 397 before the XOR, and
        /// uses 0 for a null operand.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked (NodeType.GetHashCode() * 397 ^ (Operand != null ? Operand.GetHashCode() : 0));
        }
    }

    /// <summary>
    /// Node with two operands whose operator comes from NodeType, for example arithmetic,
    /// comparison, And or Or.
    /// </summary>
    internal sealed class BinaryExpression : SqlExpression
    {
        private SqlExpression left;
        private SqlExpression right;
        public BinaryExpression() : base()
        {
        }

        public BinaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression left, SqlExpression right) : this(type, left, right, false)
        {
        }

        public BinaryExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression left, SqlExpression right, bool isBracketed) : base(type)
        {
            Left = left;
            Right = right;
            IsBracketed = isBracketed;
        }

        public SqlExpression Left
        {
            get
            {
                return left;
            }

            set
            {
                left = value;
            }
        }

        public SqlExpression Right
        {
            get
            {
                return right;
            }

            set
            {
                right = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            BinaryExpression other = obj as BinaryExpression;
            if (other is null)
            {
                return false;
            }

            // The order of the operands matters, so a = b and b = a are not equal; IsBracketed is
            // ignored.
            return NodeType == other.NodeType && object.Equals(Left, other.Left) && object.Equals(Right, other.Right);
        }

        /// <summary>
        /// Folds in NodeType, then Left, then Right, multiplying by 397 at each step so that
        /// swapping the operands changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked ((NodeType.GetHashCode() * 397 ^ (Left != null ? Left.GetHashCode() : 0)) * 397 ^ (Right != null ? Right.GetHashCode() : 0));
        }
    }

    /// <summary>
    /// Holds the tested value and the two bounds of a range test; NodeType says which range
    /// operation applies.
    /// </summary>
    internal sealed class BetweenExpression : SqlExpression
    {
        private SqlExpression expression;
        private SqlExpression from;
        private SqlExpression to;
        public BetweenExpression() : base()
        {
        }

        public BetweenExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression expression, SqlExpression from, SqlExpression to) : this(type, expression, from, to, false)
        {
        }

        public BetweenExpression(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType type, SqlExpression expression, SqlExpression from, SqlExpression to, bool isBracketed) : base(type)
        {
            Expression = expression;
            From = from;
            To = to;
            IsBracketed = isBracketed;
        }

        public SqlExpression Expression
        {
            get
            {
                return expression;
            }

            set
            {
                expression = value;
            }
        }

        public SqlExpression From
        {
            get
            {
                return from;
            }

            set
            {
                from = value;
            }
        }

        public SqlExpression To
        {
            get
            {
                return to;
            }

            set
            {
                to = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            BetweenExpression other = obj as BetweenExpression;
            if (other is null)
            {
                return false;
            }

            // The expression and both bounds must match in position; swapping From and To makes
            // the nodes unequal.
            return NodeType == other.NodeType && object.Equals(Expression, other.Expression) && object.Equals(From, other.From) && object.Equals(To, other.To);
        }

        public override int GetHashCode()
        {
            return unchecked ((NodeType.GetHashCode() * 397 ^ (Expression != null ? Expression.GetHashCode() : 0)) * 397 ^ (From != null ? From.GetHashCode() : 0)) * 397 ^ (To != null ? To.GetHashCode() : 0);
        }
    }

    /// <summary>
    /// Function call node whose NodeType is always Function; every argument sits in the single
    /// Arguments expression.
    /// </summary>
    internal sealed class FunctionExpression : SqlExpression
    {
        private string functionName;
        private SqlExpression arguments;
        public FunctionExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Function)
        {
        }

        public FunctionExpression(string functionName, SqlExpression arguments) : this(functionName, arguments, false)
        {
        }

        public FunctionExpression(string functionName, SqlExpression arguments, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Function)
        {
            FunctionName = functionName;
            Arguments = arguments;
            IsBracketed = isBracketed;
        }

        public string FunctionName
        {
            get
            {
                return functionName;
            }

            set
            {
                functionName = value;
            }
        }

        public SqlExpression Arguments
        {
            get
            {
                return arguments;
            }

            set
            {
                arguments = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            FunctionExpression other = obj as FunctionExpression;
            if (other is null)
            {
                return false;
            }

            // Function names are compared ordinally without case, so COUNT and count match; the
            // arguments must be equal structurally.
            return string.Equals(FunctionName, other.FunctionName, System.StringComparison.OrdinalIgnoreCase) && object.Equals(other.Arguments, Arguments);
        }

        public override int GetHashCode()
        {
            // The hash uses a case-insensitive string hash of the name, so names that differ only
            // in case hash alike, in step with Equals.
            return unchecked ((NodeType.GetHashCode() * 397 ^ (FunctionName != null ? System.StringComparer.OrdinalIgnoreCase.GetHashCode(FunctionName) : 0)) * 397 ^ (Arguments != null ? Arguments.GetHashCode() : 0));
        }
    }

    /// <summary>
    /// Constant value node; the constructors accept a double or a string, and both are stored as
    /// object.
    /// </summary>
    internal sealed class LiteralExpression : SqlExpression
    {
        private object value;
        public LiteralExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal)
        {
        }

        /// <summary>
        /// The double is boxed into Value, so it equals another literal only when that literal also
        /// holds a double of the same value.
        /// </summary>
        public LiteralExpression(double value) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal)
        {
            Value = value;
        }

        public LiteralExpression(string value) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Literal)
        {
            Value = value;
        }

        public object Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            LiteralExpression other = obj as LiteralExpression;
            if (other is null)
            {
                return false;
            }

            // Uses object.Equals on the stored values, so the number 1.0 and the string "1" are
            // different literals; NodeType is not compared.
            return object.Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            return unchecked (NodeType.GetHashCode() * 397 ^ (Value != null ? Value.GetHashCode() : 0));
        }
    }

    /// <summary>
    /// Dotted identifier stored as its separate parts, for example {"dbo", "Orders"} for
    /// dbo.Orders.
    /// </summary>
    internal sealed class QualifiedNameExpression : SqlExpression
    {
        private string[] name;
        public QualifiedNameExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.QualifiedName)
        {
        }

        public QualifiedNameExpression(string[] name) : this(name, false)
        {
        }

        /// <summary>
        /// A null array is rejected here; the parameterless constructor leaves Name null until it
        /// is set.
        /// </summary>
        public QualifiedNameExpression(string[] name, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.QualifiedName)
        {
            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }

            Name = name;
            IsBracketed = isBracketed;
        }

        public string[] Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Joins the parts with dots and adds no quoting, so {"dbo", "Orders"} becomes dbo.Orders.
        /// </summary>
        public override string ToString()
        {
            return string.Join(".", Name);
        }

        /// <summary>
        /// Part-by-part comparison shared with WildcardExpression: both arrays must be non-null and
        /// of equal length, and each pair is compared with the invariant culture ignoring case, so
        /// {"DBO","orders"} equals {"dbo","Orders"}.
        /// </summary>
        public static bool Equals(string[] first, string[] second)
        {
            if (first.Length != second.Length)
            {
                return false;
            }

            // The index-aware Where yields each position whose parts differ, and any such position
            // makes the arrays unequal.
            return !System.Linq.Enumerable.Any<string>(System.Linq.Enumerable.Where<string>((System.Collections.Generic.IEnumerable<string>)first, (t, i) => !string.Equals(t, second[i], System.StringComparison.InvariantCultureIgnoreCase)));
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            QualifiedNameExpression other = obj as QualifiedNameExpression;
            if (other is null)
            {
                return false;
            }

            // Resolves to the static string-array overload, not to object.Equals, because both
            // arguments are string arrays.
            return Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            // The hash is built from the name parts without regard to case, so it stays in step
            // with Equals, which compares the parts case-insensitively.
            return unchecked (NodeType.GetHashCode() * 397 ^ (Name != null ? System.Linq.Enumerable.Aggregate<string, int>((System.Collections.Generic.IEnumerable<string>)Name, 0, (h, p) => h * 397 ^ (p != null ? System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(p) : 0)) : 0));
        }
    }

    /// <summary>
    /// Star selector, either bare or qualified by owner parts such as a table name or alias.
    /// </summary>
    internal sealed class WildcardExpression : SqlExpression
    {
        private string[] owner;
        public WildcardExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Wildcard)
        {
            // An empty owner array means a bare *, so Owner is never null after either constructor
            // runs.
            Owner = new string[0];
        }

        public WildcardExpression(string[] owner) : this(owner, false)
        {
        }

        public WildcardExpression(string[] owner, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Wildcard)
        {
            // Null is stored as an empty array so that ToString, Equals and GetHashCode can read
            // Owner without a null check.
            Owner = owner ?? new string[0];
            IsBracketed = isBracketed;
        }

        public string[] Owner
        {
            get
            {
                return owner;
            }

            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// Adds "*" after the owner parts: {"t"} gives t.* and an empty owner gives *.
        /// </summary>
        public override string ToString()
        {
            return string.Join(".", System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Concat<string>((System.Collections.Generic.IEnumerable<string>)Owner, (System.Collections.Generic.IEnumerable<string>)new string[]
            {
                "*"
            })));
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            WildcardExpression other = obj as WildcardExpression;
            if (other is null)
            {
                return false;
            }

            // Reuses the case-insensitive part comparison, so two bare wildcards are always equal
            // to each other.
            return QualifiedNameExpression.Equals(Owner, other.Owner);
        }

        public override int GetHashCode()
        {
            // The hash is built from the owner parts without regard to case, so it stays in step
            // with Equals, which compares the parts case-insensitively.
            return unchecked (NodeType.GetHashCode() * 397 ^ System.Linq.Enumerable.Aggregate<string, int>((System.Collections.Generic.IEnumerable<string>)Owner, 0, (h, p) => h * 397 ^ (p != null ? System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(p) : 0)));
        }
    }

    /// <summary>
    /// Ordered list of expressions, for example the values in an IN list.
    /// </summary>
    internal sealed class TupleExpression : SqlExpression
    {
        private System.Collections.Generic.IList<SqlExpression> expressions;
        public TupleExpression() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Tuple)
        {
        }

        public TupleExpression(System.Collections.Generic.IEnumerable<SqlExpression> expressions) : this(expressions, false)
        {
        }

        public TupleExpression(System.Collections.Generic.IEnumerable<SqlExpression> expressions, bool isBracketed) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Tuple)
        {
            // The constructor copies the input into a read-only list; null becomes an empty list,
            // so later changes to the source sequence do not reach the node.
            Expressions = System.Linq.Enumerable.ToList<SqlExpression>(expressions ?? System.Linq.Enumerable.Empty<SqlExpression>()).AsReadOnly();
            IsBracketed = isBracketed;
        }

        /// <summary>
        /// Builds a tuple holding a single expression.
        /// </summary>
        public TupleExpression(SqlExpression first) : this(new SqlExpression[]
        {
            first
        })
        {
        }

        public System.Collections.Generic.IList<SqlExpression> Expressions
        {
            get
            {
                return expressions;
            }

            set
            {
                expressions = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            TupleExpression other = obj as TupleExpression;
            if (other is null)
            {
                return false;
            }

            // A difference in length settles it before any element is compared.
            if (Expressions.Count != other.Expressions.Count)
            {
                return false;
            }

            // Elements are compared in position with object.Equals, so (a, b) differs from (b, a).
            return !System.Linq.Enumerable.Any<SqlExpression>(System.Linq.Enumerable.Where<SqlExpression>((System.Collections.Generic.IEnumerable<SqlExpression>)Expressions, (t, i) => !object.Equals(t, other.Expressions[i])));
        }

        public override int GetHashCode()
        {
            // XOR of the element hashes ignores order, which still agrees with Equals because
            // equal tuples hold equal elements; every element must be non-null for this fold.
            return unchecked (NodeType.GetHashCode() * 397 ^ System.Linq.Enumerable.Aggregate<SqlExpression, int>((System.Collections.Generic.IEnumerable<SqlExpression>)Expressions, 0, (h, e) => h ^ e.GetHashCode()));
        }
    }

    /// <summary>
    /// Named query parameter node whose NodeType is always Parameter.
    /// </summary>
    internal sealed class ParameterExpression2 : SqlExpression
    {
        private string name;
        public ParameterExpression2() : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Parameter)
        {
        }

        public ParameterExpression2(string name) : base(GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType.Parameter)
        {
            Name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            ParameterExpression2 other = obj as ParameterExpression2;
            if (other is null)
            {
                return false;
            }

            // Names are compared with string.Equals, which is ordinal and case-sensitive, so @Id
            // and @id are different parameters.
            return string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            return unchecked (NodeType.GetHashCode() * 397 ^ (Name != null ? Name.GetHashCode() : 0));
        }
    }

    internal static class CollectionExtensions
    {
        /// <summary>
        /// Removes only the first match; at least one element must match, because FindIndex returns
        /// -1 otherwise and that value goes straight to RemoveAt.
        /// </summary>
        public static void Remove<T>(this System.Collections.Generic.IList<T> list, System.Func<T, bool> predicate)
        {
            int index = FindIndex<T>(list, predicate);
            list.RemoveAt(index);
        }

        /// <summary>
        /// Returns the zero-based position of the first element that matches, or -1 when none
        /// match. Example: {4, 7, 9} with x &gt; 5 gives 1.
        /// </summary>
        public static int FindIndex<T>(this System.Collections.Generic.IEnumerable<T> source, System.Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Lazily pairs elements by position and stops when the shorter sequence ends. Example: {1,
        /// 2, 3} with {"a", "b"} yields two results.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TR> Zip<T1, T2, TR>(this System.Collections.Generic.IEnumerable<T1> first, System.Collections.Generic.IEnumerable<T2> second, System.Func<T1, T2, TR> resultSelector)
        {
            using (System.Collections.Generic.IEnumerator<T1> firstEnumerator = first.GetEnumerator())
            using (System.Collections.Generic.IEnumerator<T2> secondEnumerator = second.GetEnumerator())
            {
                // MoveNext on the first sequence runs first, so the first sequence may move one
                // element further than the number of results when the second is shorter.
                while (firstEnumerator.MoveNext() && secondEnumerator.MoveNext())
                {
                    yield return resultSelector(firstEnumerator.Current, secondEnumerator.Current);
                }
            }
        }

        /// <summary>
        /// Lazily adds the given items after the source; nothing is read until the result is
        /// enumerated.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> Append<T>(this System.Collections.Generic.IEnumerable<T> source, params T[] items)
        {
            return System.Linq.Enumerable.Concat<T>((System.Collections.Generic.IEnumerable<T>)source, (System.Collections.Generic.IEnumerable<T>)items);
        }

        /// <summary>
        /// Looks up a setting by key and converts it to the requested type.
        /// </summary>
        public static object Get(this System.Collections.Generic.IDictionary<string, object> dictionary, string key, object defaultValue, System.Type type)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                // A missing key returns defaultValue exactly as given, without passing it through
                // the conversion.
                return defaultValue;
            }

            // A found value always goes through ValueConverter.ConvertTo with the requested type,
            // even when it already has that type.
            return ValueConverter.ConvertTo(value, type);
        }
    }

    /// <summary>
    /// Builds read-only IItemCollection instances and shares a single empty instance for each
    /// element type.
    /// </summary>
    internal static class ItemCollections
    {
        /// <summary>
        /// Reads the source exactly once; an empty source returns the shared empty instance without
        /// allocating a list.
        /// </summary>
        public static GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T> ToItemCollection<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            using (var enumerator = source.GetEnumerator())
            {
                // The first MoveNext decides whether the result is empty; the do-while then adds
                // that first element before moving again.
                if (!enumerator.MoveNext())
                {
                    return Empty<T>();
                }

                // The list is local to this method and goes only into the wrapper, so nothing else
                // holds a reference that could change it.
                var list = new System.Collections.Generic.List<T>();
                do
                {
                    list.Add(enumerator.Current);
                }
                while (enumerator.MoveNext());
                return new ReadOnlyItemCollection<T>(list);
            }
        }

        /// <summary>
        /// Returns the same instance on every call for a given T, so callers can test for reference
        /// equality.
        /// </summary>
        public static GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T> Empty<T>()
        {
            return EmptyItemCollection<T>.Instance;
        }

        /// <summary>
        /// Read-only view over a list that the wrapper does not copy, with only a count, indexed
        /// reads and enumeration.
        /// </summary>
        private class ReadOnlyItemCollection<T> : GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T>
        {
            private readonly System.Collections.Generic.IList<T> items;
            public ReadOnlyItemCollection(System.Collections.Generic.IList<T> items)
            {
                this.items = items;
            }

            public int Count
            {
                get
                {
                    return items.Count;
                }
            }

            public System.Collections.Generic.IEnumerator<T> GetEnumerator()
            {
                return items.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return items.GetEnumerator();
            }

            public T this[int index]
            {
                get
                {
                    return items[index];
                }
            }
        }

        /// <summary>
        /// Collection with no items; the private constructor means the static Instance is the only
        /// object of this class for each T.
        /// </summary>
        private class EmptyItemCollection<T> : GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T>
        {
            /// <summary>
            /// One field exists per closed generic type, so IItemCollection&lt;int&gt; and
            /// IItemCollection&lt;string&gt; each get their own singleton.
            /// </summary>
            public static readonly GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T> Instance = new EmptyItemCollection<T>();
            private EmptyItemCollection()
            {
            }

            public System.Collections.Generic.IEnumerator<T> GetEnumerator()
            {
                // An iterator block with a bare yield break produces a sequence that ends at the
                // first MoveNext.
                yield break;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public int Count
            {
                get
                {
                    return 0;
                }
            }

            public T this[int index]
            {
                get
                {
                    // No index is valid, so every read throws IndexOutOfRangeException whatever
                    // the index.
                    throw new System.IndexOutOfRangeException();
                }
            }
        }
    }
}
