namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a parenthesized expression syntax tree.
    /// </summary>
    public class _ParenthesizedExpressionSyntaxTree : _ExpressionSyntaxTree, IParenthesizedExpressionSyntaxTree
    {
        /// <summary>
        /// Set only in the constructor, so the inner expression cannot be swapped after the node is
        /// built.
        /// </summary>
        private IExpressionSyntaxTree m_expression;

        /// <summary>
        /// The inner expression.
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
        /// Creates a new instance of a parenthesized expression syntax tree.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public _ParenthesizedExpressionSyntaxTree(IExpressionSyntaxTree expression) : base(SyntaxTreeKind.Parens)
        {
            this._expression = expression;
        }

        /// <summary>
        /// Accepts a <c>SyntaxTreeVisitor</c>.
        /// </summary>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            // Parentheses get their own visit method so that visitors can keep the grouping, for
            // example when they print the expression back out.
            return visitor._visitParents(this);
        }
    }
}
