/*
 * Turns parsed expression trees into EvalFn closures that are built once and then run against an
 * IContext as often as needed. The public Compile screens out null, plain-text and invalid input,
 * then hands off to the private recursive Compile. Its result is wrapped so that any exception
 * other than SecurityException comes back as Null. The recursive Compile handles constants, then
 * offers the node to the resolver's Compile hook, then dispatches by node kind; each branch
 * compiles child nodes up front and returns a lambda that evaluates them per call. Culture for
 * date text comes from the context's App when it implements ICultureObject, otherwise the
 * invariant culture is used.
 */
namespace GrapeCity.Data.ExpressionInfo.Compilation
{
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;
    using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;
    using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;
    using GrapeCity.Enterprise.Data.VisualBasicReplacement;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security;

    internal static partial class ExpressionCompiler2
    {
        /// <summary>
        /// Carries a parent link, data, the App object and a per-delegate result cache. Global is a
        /// shared instance made with the default constructor, so its App starts null.
        /// </summary>
        internal sealed class EvaluationContext2 : ExpressionCompiler2.IContext
        {
            public static readonly ExpressionCompiler2.EvaluationContext2 Global = new ExpressionCompiler2.EvaluationContext2();

            public ExpressionCompiler2.EvaluationContext2 ParentContext { get; set; }

            public ExpressionCompiler2.DataContext Data { get; }

            public IDynamicObject App { get; private set; }

            /// <summary>
            /// Delegate keys compare by method and target, so lambdas closing over different nodes
            /// are distinct keys even when built by the same code.
            /// </summary>
            public Dictionary<EvalFn, Variant> Cache = new Dictionary<EvalFn, Variant>();
        }

        /// <summary>
        /// One compiled node: it reads whatever it needs from the context on each call and yields a
        /// Variant.
        /// </summary>
        public delegate Variant EvalFn(ExpressionCompiler2.IContext context);

        /// <summary>
        /// Shared result for anything that cannot be evaluated; it ignores its context.
        /// </summary>
        private static readonly ExpressionCompiler2.EvalFn NullFn = new ExpressionCompiler2.EvalFn(_ => Variant.Null);

        public static ExpressionCompiler2.EvalFn Compile(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, ICompileResolver context = null)
        {
            if (expression == null || expression is NothingExpressionInfo) { return NullFn; }
            // Non-expression text is parsed by ResultParser on every call, and this lambda is
            // returned without the NoExceptionFn wrapper, so parse failures reach the caller.
            if (!expression.IsExpression) { return context2 => Variant.FromObject(ResultParser.Parse(expression.Expression)); }
            if (!expression.IsValid())
            {
                return NullFn;
            }

            // The top level is always compiled as scalar, and a missing resolver falls back to one
            // that declines every hook.
            return NoExceptionFn(Compile(context ?? DefaultCompileResolver.Instance, expression, true));
        }

        /// <summary>
        /// Guards a compiled function at evaluation time only; exceptions thrown while compiling,
        /// such as ArgumentOutOfRangeException for an unknown operator, are not caught here.
        /// </summary>
        private static ExpressionCompiler2.EvalFn NoExceptionFn(ExpressionCompiler2.EvalFn fn)
        {
            return context =>
            {
                try
                {
                    return fn(context);
                }
                catch (SecurityException)
                {
                    // Security failures are rethrown with their stack intact rather than hidden as
                    // Null.
                    throw;
                }
                catch (Exception)
                {
                    return Variant.Null;
                }
            };
        }

        /// <summary>
        /// Extension hooks: returning true with o set replaces built-in compilation for that node,
        /// and false lets the built-in path continue. The active resolver is passed back in as cc.
        /// </summary>
        internal interface ICompileResolver
        {
            bool Compile(ICompileResolver cc, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, out ExpressionCompiler2.EvalFn o);

            bool TryCompileId(ICompileResolver cc, IdentifierExpressionInfo id, bool scalar, out ExpressionCompiler2.EvalFn o);

            bool TryCompileFunc(FunctionExpressionInfo functionExpressionInfo, bool scalar, out ExpressionCompiler2.EvalFn o);
        }

        public interface IContext
        {
            IDynamicObject App { get; }
        }

        /// <summary>
        /// Declines every hook, so only the built-in compilation in this class applies.
        /// </summary>
        private class DefaultCompileResolver : ExpressionCompiler2.ICompileResolver
        {
            public static ExpressionCompiler2.DefaultCompileResolver Instance = new ExpressionCompiler2.DefaultCompileResolver();

            public bool Compile(ExpressionCompiler2.ICompileResolver cc, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, out ExpressionCompiler2.EvalFn o)
            {
                o = null;
                return false;
            }

            public bool TryCompileId(ExpressionCompiler2.ICompileResolver cc, IdentifierExpressionInfo id, bool scalar, out ExpressionCompiler2.EvalFn o)
            {
                o = null;
                return false;
            }

            public bool TryCompileFunc(FunctionExpressionInfo functionExpressionInfo, bool scalar, out ExpressionCompiler2.EvalFn o)
            {
                o = null;
                return false;
            }
        }

        private static ExpressionCompiler2.EvalFn Compile(ExpressionCompiler2.ICompileResolver cc, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, bool scalar)
        {
            // These checks are repeated here because this overload is also reached for
            // sub-expressions and qualifiers, where null means "no qualifier".
            if (expression == null || expression is NothingExpressionInfo) { return NullFn; }
            if (!expression.IsExpression) { return context => Variant.FromObject(ResultParser.Parse(expression.Expression)); }
            if (!expression.IsValid())
            {
                return NullFn;
            }

            var c = expression as ConstantExpressionInfo;
            if (c != null)
            {
                // The constant is converted to a Variant on each call rather than once. Constants
                // are handled before the resolver hook, so a resolver cannot override them.
                return _ => Variant.FromObject(c.Value);
            }

            ExpressionCompiler2.EvalFn fn;
            // The resolver sees every non-constant node before the kind-specific compilers do.
            if (cc.Compile(cc, expression, out fn))
            {
                return fn;
            }

            var id = expression as IdentifierExpressionInfo;
            if (id != null) { return CompileIdentifierExpression(cc, id, scalar); }

            var func = expression as FunctionExpressionInfo;
            if (func != null) { return CompileFunctionExpression(cc, func, scalar); }

            var cmp = expression as CompoundExpressionInfo;
            if (cmp != null) { return CompileCompoundExpression(cc, cmp); }

            var cast = expression as IntrinsicCastExpressionInfo;
            if (cast != null) { return CompileCastExpression(cc, cast); }

            var nw = expression as NewExpressionInfo;
            if (nw != null) { return CompileNewExpression(cc, nw); }

            // Node kinds not listed above evaluate to Null instead of failing.
            return NullFn;
        }

        /// <summary>
        /// Converts Date results to text so that a compound expression of unknown result type works
        /// on strings; all other Variant types pass through unchanged.
        /// </summary>
        private static ExpressionCompiler2.EvalFn ValueFn(ExpressionCompiler2.EvalFn fn)
        {
            return context =>
            {
                var v = fn(context);
                if (v.Type != VariantType.Date) { return v; }

                var dt = (DateTime)v.ToObject();
                var css = context?.App as ExpressionCompiler2.ICultureObject;
                var culture = (css?.Culture) ?? CultureInfo.InvariantCulture;
                var tick = dt.TimeOfDay.Ticks;
                // A value whose date part is zero (total ticks equal time-of-day ticks) or falls
                // on 1899-12-30 is treated as time-only and formatted with "T". Midnight on a zero
                // date also lands here, because this test runs first.
                if (tick == dt.Ticks || (dt.Year == 1899 && dt.Month == 12 && dt.Day == 30))
                {
                    return Variant.FromObject(dt.ToString("T", culture));
                }

                // A real date at exactly midnight formats with the short date pattern "d".
                if (tick == 0)
                {
                    return Variant.FromObject(dt.ToString("d", culture));
                }

                // A value with both date and time uses the parameterless ToString, which follows
                // the current thread culture rather than the resolved one.
                return Variant.FromObject(dt.ToString());
            };
        }

        private static ExpressionCompiler2.EvalFn CompileIdentifierExpression(ExpressionCompiler2.ICompileResolver cc, IdentifierExpressionInfo id, bool scalar)
        {
            // Bracketed identifiers are rejected before the resolver is asked.
            if (id.Expression.StartsWith("["))
            {
                return NullFn;
            }

            ExpressionCompiler2.EvalFn fn;
            if (cc.TryCompileId(cc, id, scalar, out fn))
            {
                return fn;
            }

            // With no qualifier this yields NullFn, so the target is Null and the name is looked
            // up on App.
            var targetFn = Compile(cc, id.Qualifier, scalar);
            var name = id.Identifier;
            return context =>
            {
                var target = targetFn(context);
                if (target.IsNull)
                {
                    return Variant.FromObject(context.App.GetValue(name));
                }

                var v = target.ToObject();
                var dynamicObject = v as IDynamicObject;
                if (dynamicObject != null)
                {
                    return Variant.FromObject(dynamicObject.GetValue(name));
                }

                // Strings are excluded because a string is also IEnumerable and would otherwise be
                // split into chars. Each element's member is read through DynamicDispatch; scalar
                // mode keeps only the first result, or null when the sequence is empty.
                if (v is IEnumerable && !(v is string))
                {
                    var values = ((IEnumerable)v).Cast<object>().Select(val => DynamicDispatch.Invoke(name, val, null)).ToArray();
                    return Variant.FromObject(scalar ? values.FirstOrDefault() : values);
                }

                return Variant.FromObject(DynamicDispatch.Invoke(name, v, null));
            };
        }

        private static ExpressionCompiler2.EvalFn CompileFunctionExpression(ExpressionCompiler2.ICompileResolver cc, FunctionExpressionInfo functionExpressionInfo, bool scalar)
        {
            ExpressionCompiler2.EvalFn funcFn;
            if (cc.TryCompileFunc(functionExpressionInfo, scalar, out funcFn))
            {
                return funcFn;
            }

            // Calls without a qualifier go to App or become the IIf special case.
            if (functionExpressionInfo.Qualifier == null)
            {
                return CompileUnqualifiedFunctionExpression(cc, functionExpressionInfo, scalar);
            }

            var targetFn = Compile(cc, functionExpressionInfo.Qualifier, scalar);
            var methodName = functionExpressionInfo.MethodName;

            // Arguments inherit the caller's scalar mode, unlike the constructor arguments in
            // CompileNewExpression, which are always scalar.
            ExpressionCompiler2.EvalFn[] args = functionExpressionInfo.Arguments.Select(a => Compile(cc, a, scalar)).ToArray();

            return context =>
            {
                var target = targetFn(context);
                // A Null target short-circuits before any argument is evaluated.
                if (target.IsNull) { return target; }
                var argumentValues = args.Select(o => o(context).ToObject()).ToArray();
                var v = target.ToObject();
                var dyn = v as IDynamicObject;
                if (dyn != null) { return InvokeDynamic(dyn, methodName, argumentValues); }
                return Variant.FromObject(DynamicDispatch.Invoke(methodName, v, argumentValues));
            };
        }

        private static ExpressionCompiler2.EvalFn CompileUnqualifiedFunctionExpression(ExpressionCompiler2.ICompileResolver cc, FunctionExpressionInfo functionExpressionInfo, bool scalar)
        {
            var fn = functionExpressionInfo.MethodName;
            ExpressionCompiler2.EvalFn[] args = functionExpressionInfo.Arguments.Select(a => Compile(cc, a, scalar)).ToArray();

            // IIf is matched case-insensitively and evaluates only the branch the condition picks,
            // whereas every other function evaluates all its arguments first.
            if (string.Equals(fn, "IIf", StringComparison.OrdinalIgnoreCase))
            {
                return context => ((bool)args[0](context) ? args[1] : args[2])(context);
            }

            return context =>
            {
                var argumentValues = args.Select(o => o(context).ToObject()).ToArray();
                // Arguments have already been evaluated by this point, so their side effects
                // happen even when App is null and the result is Null.
                if (context.App == null) { return Variant.Null; }
                return InvokeDynamic(context.App, fn, argumentValues);
            };
        }

        private static bool IsNumericConversion(string fn)
        {
            // Exact, case-sensitive match on these two names only.
            return fn == "ToDouble" || fn == "ToSingle";
        }

        private static Variant InvokeDynamic(IDynamicObject dynamicObject, string fn, object[] argumentValues)
        {
            var result = dynamicObject.Invoke(fn, argumentValues);
            // A null result counts as "not handled", so a method that really returns null also
            // falls through to the property lookup below.
            if (result != null) { return Variant.FromObject(result); }
            var v = dynamicObject.GetValue(fn);
            if (v == null) { return Variant.Null; }
            dynamicObject = v as IDynamicObject;
            // The fallback reads fn as a value and invokes that value with an empty member name,
            // treating it as callable; a null value gives Null.
            return Variant.FromObject(dynamicObject != null ? dynamicObject.Invoke(string.Empty, argumentValues) : DynamicDispatch.Invoke(string.Empty, v, argumentValues));
        }

        private static ExpressionCompiler2.EvalFn CompileNewExpression(ExpressionCompiler2.ICompileResolver cc, NewExpressionInfo expr)
        {
            ExpressionCompiler2.EvalFn[] args = expr.Arguments.Select(a => Compile(cc, a, true)).ToArray();
            return context =>
            {
                // The type is resolved on every call; when it cannot be found, the arguments are
                // never evaluated.
                var type = FrameworkInvoke.ResolveType(expr.QualifierName);
                if (type == null) { return Variant.Null; }
                var argumentValues = args.Select(o => o(context).ToObject()).ToArray();
                // The constructor is reached through DynamicDispatch under the name ".ctor".
                return Variant.FromObject(DynamicDispatch.InvokeStatic(".ctor", type, argumentValues));
            };
        }

        private static ExpressionCompiler2.EvalFn CompileCompoundExpression(ExpressionCompiler2.ICompileResolver cc, CompoundExpressionInfo cmp)
        {
            // The right operand is compiled first because unary operators have only this side;
            // they return before InfoLeft is touched.
            var right = Compile(cc, cmp.InfoRight, true);
            switch (cmp.OperatorType)
            {
                case OperatorType.UnaryPlus: return context => +right(context);
                case OperatorType.Negate: return context => -right(context);
                case OperatorType.Not: return context => !right(context);
            }

            var left = Compile(cc, cmp.InfoLeft, true);
            // Only when the compound's own result type is unknown are DateTime operands turned
            // into text by ValueFn before the operator is applied.
            if (cmp.ResultType == default(ExpressionResultType))
            {
                if (cmp.InfoRight.ResultType == ExpressionResultType.DateTime)
                {
                    right = ValueFn(right);
                }

                if (cmp.InfoLeft.ResultType == ExpressionResultType.DateTime)
                {
                    left = ValueFn(left);
                }
            }

            switch (cmp.OperatorType)
            {
                case OperatorType.UnaryPlus: return context => +right(context);
                case OperatorType.Negate: return context => -right(context);
                case OperatorType.Not: return context => !right(context);
                case OperatorType.Plus: return context => left(context) + right(context);
                case OperatorType.Minus: return context => left(context) - right(context);
                case OperatorType.Multiply: return context => left(context) * right(context);
                case OperatorType.Divide: return context => left(context) / right(context);
                // Both sides are converted to long before dividing, so 7 \ 2 gives 3.
                case OperatorType.IntegralDivide: return context => new Variant((long)left(context) / (long)right(context));
                case OperatorType.Concatenate: return context =>
                    {
                        // Concatenation resolves the culture per call from App, the same way
                        // ValueFn does.
                        var css = context?.App as ExpressionCompiler2.ICultureObject;
                        var culture = (css?.Culture) ?? CultureInfo.InvariantCulture;
                        return new Variant(
                            Variant.DateToString(left(context), culture) + Variant.DateToString(right(context), culture));
                    };
                case OperatorType.ShiftLeft: return context => left(context) << (int)right(context);
                case OperatorType.ShiftRight: return context => left(context) >> (int)right(context);
                case OperatorType.Power: return context => Variant.Pow(left(context), right(context));
                case OperatorType.Modulus: return context =>  left(context) % right(context);
                case OperatorType.Or: return context => Variant.Or(left(context), right(context));
                // Short-circuits: the right side runs only if the left is false. The result is
                // always a boolean Variant, and a string operand throws in Condition.
                case OperatorType.OrElse: return context => Condition(left(context)) || Condition(right(context)) ? Variant.True : Variant.False;
                case OperatorType.And: return context => Variant.And(left(context), right(context));
                // The right side runs only if the left is true; Or, And and Xor instead always
                // evaluate both sides.
                case OperatorType.AndAlso: return context => Condition(left(context)) && Condition(right(context)) ? Variant.True : Variant.False;
                case OperatorType.Xor: return context => Variant.Xor(left(context), right(context));
                // Both sides are cast to string and matched with StrLikeBinary.
                case OperatorType.Like: return context => new Variant(StringType.StrLikeBinary((string)left(context), (string)right(context)));
                // Compares the ToObject results with object reference equality, unlike Equals,
                // which uses Variant's own == operator.
                case OperatorType.Is: return context => new Variant(left(context).ToObject() == right(context).ToObject());
                case OperatorType.Equals: return context => new Variant(left(context) == right(context));
                case OperatorType.NotEquals: return context => new Variant(left(context) != right(context));
                case OperatorType.LessThan: return context => new Variant(left(context) < right(context));
                case OperatorType.LessThanEquals: return context => new Variant(left(context) <= right(context));
                case OperatorType.GreaterThan: return context => new Variant(left(context) > right(context));
                case OperatorType.GreaterThanEquals: return context => new Variant(left(context) >= right(context));
            }
            // Reached during compilation, not evaluation, so the public Compile lets it propagate.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Converts a Variant to bool for AndAlso and OrElse. String operands are rejected rather
        /// than parsed; at run time the outer wrapper turns this exception into Null.
        /// </summary>
        private static bool Condition(Variant v)
        {
            if (v.Type == VariantType.String)
            {
                throw new InvalidOperationException();
            }

            return (bool)v;
        }

        private static ExpressionCompiler2.EvalFn CompileCastExpression(ExpressionCompiler2.ICompileResolver cc, IntrinsicCastExpressionInfo cast)
        {
            var val = Compile(cc, cast.Value, true);
            switch (cast.IntrinsicType)
            {
                case IntrinsicType.Boolean: return context => new Variant((bool)val(context));

                case IntrinsicType.Byte:
                case IntrinsicType.Short:
                // Byte and Short share the int conversion, so their results are not narrowed to
                // the smaller type.
                case IntrinsicType.Integer: return context => new Variant((int)val(context));

                case IntrinsicType.Long: return context => new Variant((long)val(context));
                case IntrinsicType.Decimal: return context => new Variant((decimal)val(context));
                case IntrinsicType.Single:
                // Single shares the double conversion.
                case IntrinsicType.Double: return context => new Variant((double)val(context));
                case IntrinsicType.Date: return context => new Variant((DateTime)val(context));
                case IntrinsicType.Char: return context =>
                    {
                        var v = val(context);
                        if (v.Type == VariantType.String)
                        {
                            var s = v.ToString();
                            // A string yields its first character as a one-character string, not a
                            // char, and an empty string yields Null.
                            return s.Length == 0 ? Variant.Null : new Variant(s.Substring(0, 1));
                        }

                        // Non-string values go through Convert.ToChar, so for example 65 becomes
                        // the char 'A'.
                        return new Variant(System.Convert.ToChar(v.ToObject()));
                    };
                case IntrinsicType.String: return context => new Variant((string)val(context));
                // Object casts return the inner function itself with no wrapper.
                case IntrinsicType.Object: return val;
            }

            // Intrinsic types not handled above fail at compile time.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// When a context's App implements this, its Culture drives date formatting in ValueFn and
        /// in concatenation.
        /// </summary>
        internal interface ICultureObject : IDynamicObject
        {
            CultureInfo Culture { get; }
        }
    }
}
