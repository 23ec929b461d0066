namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a property access expression syntax tree.
    /// </summary>
    public class _PropertyAccessExpressionSyntaxTree : _ExpressionSyntaxTree, IPropertyAccessExpressionSyntaxTree
    {
        /// <summary>
        /// The receiver of the access, for example the tree for "a" in "a.b". Chained accesses
        /// nest, so "a.b.c" keeps "a.b" here.
        /// </summary>
        private IExpressionSyntaxTree m_expression;
        /// <summary>
        /// Stored exactly as written; matching rules for the name belong to the visitor that
        /// resolves it.
        /// </summary>
        private string m_name;

        /// <summary>
        /// The expression whose property is accessed.
        /// </summary>
        public IExpressionSyntaxTree _expression
        {
            get
            {
                return m_expression;
            }
            private set
            {
                m_expression = value;
            }
        }

        /// <summary>
        /// The accessed property name.
        /// </summary>
        public string _name
        {
            get
            {
                return m_name;
            }
            private set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Creates a new instance of a property access expression syntax tree.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="name">The name.</param>
        public _PropertyAccessExpressionSyntaxTree(IExpressionSyntaxTree expression, string name)
            : base(SyntaxTreeKind.PropertyAccess)
        {
            this._expression = expression;
            this._name = name;
        }

        /// <summary>
        /// Accepts a <c>SyntaxTreeVisitor</c>.
        /// </summary>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            // Visitors get the receiver tree and the name separately and decide for themselves how
            // to evaluate the receiver.
            return visitor._visitPropertyAccess(this);
        }
    }
}
