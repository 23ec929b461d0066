namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a unary expression syntax tree.
    /// </summary>
    public class _UnaryExpressionSyntaxTree : _ExpressionSyntaxTree, IUnaryExpressionSyntaxTree
    {
        /// <summary>
        /// Only the operand is stored; which unary operator applies comes from the kind passed to
        /// the base constructor.
        /// </summary>
        private IExpressionSyntaxTree m_operand;

        /// <summary>
        /// The operand.
        /// </summary>
        public IExpressionSyntaxTree _operand
        {
            get
            {
                return m_operand;
            }
            private set
            {
                m_operand = value;
            }
        }

        /// <summary>
        /// Creates a new instance of a unary expression syntax tree.
        /// </summary>
        /// <param name="kind">The syntax tree kind.</param>
        /// <param name="operant">The operant.</param>
        public _UnaryExpressionSyntaxTree(SyntaxTreeKind kind, IExpressionSyntaxTree operant) : base(kind)
        {
            // The parameter is spelled "operant", but it sets the same single operand field.
            this._operand = operant;
        }

        /// <summary>
        /// Accepts a <c>SyntaxTreeVisitor</c>.
        /// </summary>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            // The visitor has to read _kind to tell one unary operator from another, because all
            // of them share this visit method.
            return visitor._visitUnary(this);
        }
    }
}
