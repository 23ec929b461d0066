namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a literal expression syntax tree.
    /// </summary>
    public class _LiteralExpressionSyntaxTree : _ExpressionSyntaxTree, ILiteralExpressionSyntaxTree
    {
        /// <summary>
        /// The value is kept as given with no conversion, so the literal kind passed to the
        /// constructor is what tells visitors how to read it.
        /// </summary>
        private object m_value;

        /// <summary>
        /// The literal value.
        /// </summary>
        public object _value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        /// <summary>
        /// Creates a new instance of a literal expression syntax tree.
        /// </summary>
        /// <param name="kind">The syntax tree kind.</param>
        /// <param name="value">The literal value.</param>
        public _LiteralExpressionSyntaxTree(SyntaxTreeKind kind, object value) : base(kind)
        {
            this._value = value;
        }

        /// <summary>
        /// Accepts a <c>SyntaxTreeVisitor</c>.
        /// </summary>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            // Double dispatch: the visitor picks its literal handler, so a new visitor has to
            // implement _visitLiteral to handle this node.
            return visitor._visitLiteral(this);
        }
    }
}
