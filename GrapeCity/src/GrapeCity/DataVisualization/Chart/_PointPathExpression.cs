using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents point path expression.
    /// </summary>
    public class _PointPathExpression : IPointPathExpression
    {
        private IExpressionSyntaxTree _ast;

        /// <summary>
        /// Constructs <see cref="_PointPathExpression"/> from string.
        /// </summary>
        /// <param name="exprText">Point path expression.</param>
        public _PointPathExpression(string exprText)
        {
            // The text is parsed once, here. Each later evaluation reuses the same tree with
            // whatever adapter is passed in.
            _ast = _SyntaxTreeParser._defaultParser._parse(exprText);
        }

        /// <summary>
        /// Evaluates point path expression.
        /// </summary>
        /// <param name="adapter"><see cref="IPointPathExpressionAdapter"/>.</param>
        /// <returns>Evaluation value.</returns>
        public object _evaluate(IPointPathExpressionAdapter adapter)
        {
            // A new visitor is made for every call, so the adapter is tied to this one evaluation.
            // A single expression can be evaluated against many points.
            var _visitor = new _PointPathExpressionEvaluationVisitor(adapter);
            return _visitor._visit(_ast);
        }
    }

    /// <summary>
    /// Represents point path expression evaluation visitor.
    /// </summary>
    public class _PointPathExpressionEvaluationVisitor : ISyntaxTreeVisitor<object>
    {
        private IPointPathExpressionAdapter _adapter;

        /// <summary>
        /// Constructs <see cref="_PointPathExpressionEvaluationVisitor"/> from <see cref="IPointPathExpressionAdapter"/>.
        /// </summary>
        /// <param name="adapter"><see cref="IPointPathExpressionAdapter"/>.</param>
        public _PointPathExpressionEvaluationVisitor(IPointPathExpressionAdapter adapter)
        {
            _adapter = adapter;
        }

        /// <summary>
        /// Evaluates <see cref="IBinaryExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IBinaryExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitBinary(IBinaryExpressionSyntaxTree that)
        {
            // Both operands are always evaluated before the operator is chosen, so AndAlso and
            // OrElse do not short-circuit. Property reads on the right side run even when the left
            // side already decides the result.
            var left = _visit(that._leftOperand);
            var right = _visit(that._rightOperand);

            switch (that._kind)
            {
                case SyntaxTreeKind.Add:
                    return _AnyTypeExtension._add(left, right);
                case SyntaxTreeKind.Subtract:
                    return _AnyTypeExtension._subtract(left, right);
                case SyntaxTreeKind.Multiply:
                    return _AnyTypeExtension._multiply(left, right);
                case SyntaxTreeKind.Divide:
                    return _AnyTypeExtension._divide(left, right);
                case SyntaxTreeKind.Modulo:
                    return _AnyTypeExtension._modulo(left, right);
                case SyntaxTreeKind.Conditional:
                    // A binary node of kind Conditional falls through to the null result.
                    // Conditional nodes are evaluated by _visitConditional.
                    break;
                case SyntaxTreeKind.GreaterThan:
                    return _AnyTypeExtension._greaterThan(left, right);
                case SyntaxTreeKind.GreaterThanOrEqual:
                    return _AnyTypeExtension._greaterThanOrEqual(left, right);
                case SyntaxTreeKind.LessThan:
                    return _AnyTypeExtension._lessThan(left, right);
                case SyntaxTreeKind.LessThanOrEqual:
                    return _AnyTypeExtension._lessThanOrEqual(left, right);
                case SyntaxTreeKind.Equal:
                    return _AnyTypeExtension._equal(left, right);
                case SyntaxTreeKind.NotEqual:
                    return _AnyTypeExtension._notEqual(left, right);
                case SyntaxTreeKind.AndAlso:
                    return _AnyTypeExtension._and(left, right);
                case SyntaxTreeKind.OrElse:
                    return _AnyTypeExtension._or(left, right);
            }

            // Any kind not listed above, including Conditional, evaluates to null.
            return null;
        }

        /// <summary>
        /// Evaluates <see cref="IUnaryExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IUnaryExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitUnary(IUnaryExpressionSyntaxTree that)
        {
            var operand = _visit(that._operand);

            switch (that._kind)
            {
                case SyntaxTreeKind.Negate:
                    return _AnyTypeExtension._negative(operand);
                case SyntaxTreeKind.UnaryPlus:
                    return _AnyTypeExtension._positive(operand);
                case SyntaxTreeKind.Not:
                    return _AnyTypeExtension._not(operand);
                case SyntaxTreeKind.IsTrue:
                    // IsTrue converts its operand with the same rule that _visitConditional uses
                    // to test its condition.
                    return _Util.toBoolean(operand);
            }

            return null;
        }

        /// <summary>
        /// Evaluates <see cref="IConditionalExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IConditionalExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitConditional(IConditionalExpressionSyntaxTree that)
        {
            // All three parts are evaluated before the condition is tested. Property access in the
            // branch that is not chosen still runs against the adapter.
            var condition = _visit(that._condition);
            var valueWhenTrue = _visit(that._trueExpression);
            var valueWhenFalse = _visit(that._falseExpression);

            if (_Util.toBoolean(condition))
            {
                return valueWhenTrue;
            }
            else
            {
                return valueWhenFalse;
            }
        }

        /// <summary>
        /// Evaluates <see cref="IElementAccessExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IElementAccessExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitElementAccess(IElementAccessExpressionSyntaxTree that)
        {
            // Both the target and the key are evaluated before either is checked for null. A null
            // for either one makes the whole access null.
            var expr = _visit(that._expression);
            var argExpr = _visit(that._argumentExpression);

            if (expr == null)
            {
                return null;
            }

            if (argExpr == null)
            {
                return null;
            }

            if (expr is IPointPathExpressionAdapter)
            {
                // The key is turned into a string before lookup, so a numeric index such as 0 is
                // looked up as the name "0".
                return ((IPointPathExpressionAdapter)expr)._getPointPathPropertyValue(Extensions.toString(argExpr));
            }
            else
            {
                return _NativeExtension.getPropertyValue(expr, Extensions.toString(argExpr));
            }
        }

        /// <summary>
        /// Evaluates <see cref="IPropertyAccessExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IPropertyAccessExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitPropertyAccess(IPropertyAccessExpressionSyntaxTree that)
        {
            var expr = _visit(that._expression);
            // Adapters resolve names through their own lookup. Any other object, including a
            // nested value the adapter returned, goes through the general property reader.
            if (expr is IPointPathExpressionAdapter)
            {
                return ((IPointPathExpressionAdapter)expr)._getPointPathPropertyValue(that._name);
            }

            return _NativeExtension.getPropertyValue(expr, that._name);
        }

        /// <summary>
        /// Evaluates <see cref="IParenthesizedExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IParenthesizedExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitParents(IParenthesizedExpressionSyntaxTree that)
        {
            return _visit(that._expression);
        }

        /// <summary>
        /// Evaluates <see cref="ILiteralExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="ILiteralExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitLiteral(ILiteralExpressionSyntaxTree that)
        {
            switch (that._kind)
            {
                case SyntaxTreeKind.True:
                    return true;
                case SyntaxTreeKind.False:
                    return false;
                case SyntaxTreeKind.Null:
                    return null;
                // Number and String literals return the value the parser stored, unchanged. Any
                // other literal kind yields null.
                case SyntaxTreeKind.Number:
                case SyntaxTreeKind.String:
                    return that._value;
            }

            return null;
        }

        /// <summary>
        /// Evaluates <see cref="IIdentifierExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IIdentifierExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitIdentifier(IIdentifierExpressionSyntaxTree that)
        {
            // A bare identifier evaluates to its own name, not to a looked-up value. In "@[x]" the
            // key is therefore the text "x". A lone "x" simply yields the string "x".
            return that._name;
        }

        /// <summary>
        /// Evaluates <see cref="IIdentifierExpressionSyntaxTree"/>
        /// </summary>
        /// <param name="that"><see cref="IIdentifierExpressionSyntaxTree"/>.</param>
        /// <returns>Evaluation result.</returns>
        public object _visitAt(IIdentifierExpressionSyntaxTree that)
        {
            // "@" is the only node that reaches the current data point. Every adapter lookup
            // starts from this value.
            return _adapter;
        }

        /// <summary>
        /// Evaluates syntax tree.
        /// </summary>
        /// <param name="syntaxTree">Syntax tree.</param>
        /// <returns>Evaluation result.</returns>
        public object _visit(IExpressionSyntaxTree syntaxTree)
        {
            if (syntaxTree == null)
            {
                return null;
            }
            // Every tree node must derive from _ExpressionSyntaxTree. A node that only implements
            // IExpressionSyntaxTree makes this cast throw. A null subtree evaluates to null
            // instead of throwing.
            return ((_ExpressionSyntaxTree)syntaxTree)._accept(this);
        }
    }

    /// <summary>
    /// Represents syntax tree at.
    /// </summary>
    public class _AtExpressionSyntaxTree : _ExpressionSyntaxTree, IIdentifierExpressionSyntaxTree
    {
        /// <summary>
        /// Gets name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// This explicit member exposes Name through the interface's underscore-named property.
        /// Both always return the same value.
        /// </summary>
        string IIdentifierExpressionSyntaxTree._name
        {
            get { return Name; }
        }

        /// <summary>
        /// Constructs <see cref="_AtExpressionSyntaxTree"/>.
        /// </summary>
        public _AtExpressionSyntaxTree() : base(SyntaxTreeKind.At)
        {
            // The name is always "@", whatever the source text was.
            Name = "@";
        }

        /// <summary>
        /// Accepts visitor.
        /// </summary>
        /// <typeparam name="R">Evaluation result type.</typeparam>
        /// <param name="visitor"><see cref="ISyntaxTreeVisitor{R}"/>.</param>
        /// <returns>Evaluation result.</returns>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            // Although this node implements IIdentifierExpressionSyntaxTree, it dispatches to
            // _visitAt rather than _visitIdentifier. Because of this it yields the adapter, not
            // its name.
            return visitor._visitAt(this);
        }
    }

    /// <summary>
    /// Represents syntax tree for expression.
    /// </summary>
    public abstract class _ExpressionSyntaxTree : IExpressionSyntaxTree
    {
        /// <summary>
        /// Gets syntax tree kind.
        /// </summary>
        public SyntaxTreeKind Kind { get; private set; }

        /// <summary>
        /// This explicit member exposes Kind through the interface. Kind is set once by the
        /// constructor and never changes afterwards.
        /// </summary>
        SyntaxTreeKind IExpressionSyntaxTree._kind
        {
            get { return Kind; }
        }

        /// <summary>
        /// Constructs <see cref="_ExpressionSyntaxTree"/>.
        /// </summary>
        /// <param name="kind"><see cref="SyntaxTreeKind"/>.</param>
        public _ExpressionSyntaxTree(SyntaxTreeKind kind)
        {
            Kind = kind;
        }

        /// <summary>
        /// Accepts Syntax tree visitor.
        /// </summary>
        /// <typeparam name="R">Evaluation result type.</typeparam>
        /// <param name="visitor"><see cref="ISyntaxTreeVisitor{T}"/>.</param>
        /// <returns>Evaluation result.</returns>
        public abstract R _accept<R>(ISyntaxTreeVisitor<R> visitor);
    }

    /// <summary>
    /// Represents syntax tree for binary expression.
    /// </summary>
    public class _BinaryExpressionSyntaxTree : _ExpressionSyntaxTree, IBinaryExpressionSyntaxTree
    {
        /// <summary>
        /// Gets syntax tree for left operand.
        /// </summary>
        public IExpressionSyntaxTree _leftOperand { get; private set; }

        /// <summary>
        /// Gets syntax tree for right operand.
        /// </summary>
        public IExpressionSyntaxTree _rightOperand { get; private set; }

        /// <summary>
        /// Constructs <see cref="_BinaryExpressionSyntaxTree"/>.
        /// </summary>
        /// <param name="kind"><see cref="SyntaxTreeKind"/>.</param>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        public _BinaryExpressionSyntaxTree(SyntaxTreeKind kind, IExpressionSyntaxTree left, IExpressionSyntaxTree right) : base(kind)
        {
            // The operands are stored exactly as given. A null operand is allowed and evaluates to
            // null when visited.
            _leftOperand = left;
            _rightOperand = right;
        }

        /// <summary>
        /// Accepts visitor.
        /// </summary>
        /// <typeparam name="R">Evaluation result type.</typeparam>
        /// <param name="visitor"><see cref="ISyntaxTreeVisitor{R}"/>.</param>
        /// <returns>Evaluation result.</returns>
        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            return visitor._visitBinary(this);
        }
    }
}
