/*
 * Turns parsed expression trees into delegates that take an evaluation context and return a
 * Variant, and defines the context types those delegates read. Compile is the public entry: it
 * settles null, literal and invalid expressions, then hands the tree to CompileInternal, which
 * dispatches on node kind and recurses into child nodes, so a tree becomes nested closures.
 * Function calls are resolved in turn through aggregates, lookups, hierarchy helpers, the static
 * VB-style function tables and, at evaluation time, the function registry or dynamic dispatch on
 * the application object. Contexts carry either a record set or a single record plus the
 * application object; aggregate delegates build one leaf context per record, and a parent
 * context's cache lets those leaves share one aggregate result. The delegate that Compile returns
 * turns most runtime exceptions into a null result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
using GrapeCity.Data.DataEngine.Functions2;

namespace GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation
{
    /// <summary>
    /// Holds no mutable static state; per-expression state lives in the compiled closures and in
    /// the contexts passed to them at evaluation time.
    /// </summary>
    public static class Eval
    {
        /// <summary>
        /// Delegate, representing compiled expression.
        /// </summary>
        public delegate Variant EvalFn(IContext context);

        /// <summary>
        /// A context with no application object whose Data is always the empty record set, shared
        /// by callers that evaluate without data.
        /// </summary>
        public static readonly IContext GlobalContext = new NoDataContext(null);

        /// <summary>
        /// One shared delegate that ignores its context and returns Variant.Null; it is the result
        /// for null, Nothing, invalid and unsupported expressions.
        /// </summary>
        private static readonly Eval.EvalFn NullFn = _ => Variant.Null;

        /// <summary>
        /// Picks one of three strategies. An aggregate that references fields, or any CountRows,
        /// iterates the records of the evaluation context through MakeAggregate. A recursive or
        /// scope-specified aggregate without field references is not computed: Count gives zero and
        /// every other function gives null. Anything else evaluates the first argument once and
        /// aggregates over that value, treating an enumerable object as a sequence. If Describe
        /// yields nothing, the aggregate compiles to null.
        /// </summary>
        private static Eval.EvalFn CompileAggregate(CompileContext cc, AggregateFunction fn, FunctionExpressionInfo expr)
        {
            var desc = AggregateHelper.Describe(expr);
            if (desc == null)
            {
                return NullFn;
            }

            // Arguments are compiled with scalar false, so a member access over an enumerable
            // yields the whole array of member values instead of only the first one, which is what
            // an aggregate needs to range over.
            var args = Array.ConvertAll(desc.Arguments, a => Eval.CompileInternal(cc, a, false));

            // Field references make the value depend on each record, so the work moves to
            // MakeAggregate, which re-evaluates the arguments once per record of the scope.
            if (fn == AggregateFunction.CountRows || desc.Arguments.Any(a => a.HasFieldRefs()))
            {
                return MakeAggregate(fn, args);
            }

            // Without field references these forms are not computed from the argument at all;
            // Count answers zero so that a count is still numeric, and the other functions answer
            // null.
            if (desc.IsRecursive || desc.IsScopeSpecified)
            {
                if (fn == AggregateFunction.Count)
                {
                    return _ => Variant.Zero;
                }

                return NullFn;
            }

            return ctx =>
            {
                // Only the first compiled argument is evaluated on this path; it is evaluated once
                // per call with the caller's context.
                var argVal = args[0](ctx);

                IEnumerable<Variant> values;
                // An object that is enumerable becomes the value sequence, for example an array
                // {1, null, 3} gives three Variants; any other value is a one-element sequence, so
                // Sum(5) aggregates just the value 5.
                if (argVal.Type == VariantType.Object && argVal.ToObject() is IEnumerable enumerable)
                {
                    values = enumerable.Cast<object>().Select(Variant.FromObject);
                }
                else
                {
                    values = new[] { argVal };
                }

                // First, Last, ToArray and Count are answered straight from the sequence. First
                // and Last of an empty sequence give default(Variant). Count skips nulls and
                // returns a long, so {1, null, 3} gives 2.
                switch (fn)
                {
                    case AggregateFunction.First:
                        return values.FirstOrDefault();

                    case AggregateFunction.Last:
                        return values.LastOrDefault();

                    case AggregateFunction.ToArray:
                        return Variant.FromObject(values.Select(t => t.ToObject()).ToArray());

                    case AggregateFunction.Count:
                        return Variant.FromObject(values.Where(v => !v.IsNull).LongCount());
                }

                // The remaining functions use an Aggregate object: every value is accumulated in
                // order and GetValue reports the result.
                var agrFn = Aggregate.Create(fn);
                foreach (var value in values)
                {
                    agrFn.Accumulate(value);
                }

                return agrFn.GetValue();
            };
        }

        /// <summary>
        /// Builds a delegate that evaluates the compiled arguments once per record of the context's
        /// record set. Data is typed RecordSet, so the pattern test below fails only when Data is
        /// null, and that case returns null.
        /// </summary>
        private static Eval.EvalFn MakeAggregate(AggregateFunction fn, Eval.EvalFn[] args)
        {
            return ctx =>
            {
                if (!(ctx.Data is RecordSet dataScope))
                {
                    return Variant.Null;
                }

                switch (fn)
                {
                    case AggregateFunction.First:
                        // First and Last evaluate the argument in a fresh context for only the
                        // first or last record, which has no parent and no lookup store; an empty
                        // scope gives null.
                        var firstRecord = dataScope.Records.FirstOrDefault();
                        return firstRecord != null ? args[0](CreateContext(firstRecord, ctx.App)) : Variant.Null;
                    case AggregateFunction.Last:
                        var lastRecord = dataScope.Records.LastOrDefault();
                        return lastRecord != null ? args[0](CreateContext(lastRecord, ctx.App)) : Variant.Null;

                    case AggregateFunction.ToArray:
                        // Collects each record's argument value, drops nulls and returns the rest
                        // as an object array, so per-record values 1, null, 3 give [1, 3].
                        var arrayValues = dataScope.Records.Select(r => new { Record = r, Value = args[0](CreateContext(r, ctx.App)) })
                                                   .Where(qr => !qr.Value.IsNull)
                                                   .Select(r => r.Value);
                        return Variant.FromObject(arrayValues.Select(t => t.ToObject()).ToArray());

                    case AggregateFunction.CountRows:
                        // CountRows counts records whatever their values and returns an int from
                        // Count(), while Count below returns a long.
                        return Variant.FromObject(dataScope.Records.Count());
                    case AggregateFunction.Count:
                        // Count evaluates the argument per record and counts only the non-null
                        // results, so three records with values 1, null, 3 give 2.
                        var achievedValues = dataScope.Records
                                                      .Select(r => new { Record = r, Value = args[0](CreateContext(r, ctx.App)) })
                                                      .Where(qr => !qr.Value.IsNull)
                                                      .Select(r => r.Value);
                        Variant v = Variant.FromObject(achievedValues.LongCount());
                        return v;

                    case AggregateFunction.Sum:
                    case AggregateFunction.Avg:
                    case AggregateFunction.Max:
                    case AggregateFunction.Min:
                    case AggregateFunction.CountDistinct:
                    case AggregateFunction.StDev:
                    case AggregateFunction.StDevP:
                    case AggregateFunction.Var:
                    case AggregateFunction.VarP:
                    case AggregateFunction.Median:
                    case AggregateFunction.Mode:
                        // Accumulates the first argument over every record of a given record set.
                        // Each record gets a leaf context whose parent is the current context, so
                        // nested aggregates inside the argument can use that context's cache in
                        // turn.
                        Func<EvalFn, RecordSet, Variant> evalAggregateFn = (arg, scope) =>
                        {
                            var aggregate = Aggregate.Create(fn);
                            var scopeValues = scope.Records
                                                   .Select(record => new { record, recordScope = CreateContext(record, ctx, ctx.App, null) })
                                                   .Select(rs => arg(rs.recordScope));
                            foreach (var scopeValue in scopeValues)
                            {
                                aggregate.Accumulate(scopeValue);
                            }

                            return aggregate.GetValue();
                        };
                        // When the current context is a leaf under a caching parent, the aggregate
                        // covers the parent's whole record set rather than the leaf's single row.
                        // The first leaf computes it and stores it under the compiled argument
                        // delegate; later leaves of the same parent read the cache, so evaluating
                        // Sum per row over 1000 rows scans the rows once instead of 1000 times.
                        if (ctx is IContextWithParent context && context.ParentContext != null)
                        {
                            Dictionary<EvalFn, Variant> cache;
                            if (context.ParentContext.Cache != null && context.ParentContext.Cache.ContainsKey(args[0]))
                            {
                                return context.ParentContext.Cache[args[0]];
                            }
                            // The parent's cache starts null and is created on first use; after
                            // that each distinct argument delegate has at most one entry, because
                            // the ContainsKey check above runs before Add.
                            cache = context.ParentContext.Cache;
                            if (cache == null)
                            {
                                cache = new Dictionary<EvalFn, Variant>();
                                context.ParentContext.Cache = cache;
                            }
                            var value = evalAggregateFn(args[0], context.ParentContext.Data);
                            cache.Add(args[0], value);
                            return value;
                        }

                        // Without a caching parent the aggregate covers only the current scope's
                        // records.
                        return evalAggregateFn(args[0], dataScope);

                    // Functions not listed above receive all argument values of each record
                    // together as one array per Accumulate call, which is how aggregates with
                    // several arguments get their inputs.
                    default:
                        var agrFn = Aggregate.Create(fn);
                        var scopedValues = dataScope.Records
                                                    .Select(r => new { record = r, recordScope = CreateContext(r, ctx.App) })
                                                    .Select(r => new
                                                                 {
                                                                         recordScope = r,
                                                                         vals = args.Select(a => a(r.recordScope)).ToArray()
                                                                 });

                        foreach (var args1 in scopedValues)
                        {
                            agrFn.Accumulate(args1.vals);
                        }

                        return agrFn.GetValue();
                }
            };
        }

        /// <summary>
        /// GetCrossAggregate needs exactly five arguments, otherwise compiling throws. They are
        /// evaluated once here with a null context and converted to int, so they must be evaluable
        /// without data, such as constants. At evaluation time only a CrossAggregateContext
        /// answers; any other context gives null.
        /// </summary>
        private static Eval.EvalFn CompileGetCrossAggregateFn(CompileContext cc, FunctionExpressionInfo expr, bool scalar)
        {
            if (expr.Arguments.Length != 5)
            {
                throw new ArgumentOutOfRangeException("args", "Invalid arguments list for CrossAggregate function");
            }

            var args = expr.Arguments.Select(a => Eval.CompileInternal(cc, a, scalar)).ToArray();
            var argsValues = args.Select(arg => (int)arg(null)).ToArray();

            return ctx =>
            {
                if (ctx is CrossAggregateContext context)
                {
                    return context.GetCrossAggregate(argsValues[0], argsValues[1], argsValues[2], argsValues[3], argsValues[4]);
                }

                return Variant.Null;
            };
        }

        /// <summary>
        /// Public factory for a context that has an application object but no records.
        /// </summary>
        public static IContext CreateContext(IExpressionContext app)
        {
            return new NoDataContext(app);
        }

        /// <summary>
        /// Wraps a whole record set, for example a group, with no lookup store and row number zero.
        /// </summary>
        internal static IContext CreateContext(RecordSet records, IExpressionContext app = null)
        {
            return new Context(records, app);
        }

        /// <summary>
        /// Like the overload above but with a lookup store, so Lookup and LookupSet can resolve
        /// inside this context.
        /// </summary>
        internal static IContext CreateContext(RecordSet records, IExpressionContext app, ILookupStore<ExpressionInfo> lookupStore)
        {
            return new Context(records, app, lookupStore);
        }

        /// <summary>
        /// Record.Empty yields a no-data context instead of a leaf, so Data is the empty set; any
        /// other record becomes a leaf with no parent and no lookup store.
        /// </summary>
        public static IContext CreateContext(Record record, IExpressionContext expressionContext)
        {
            if (record != Record.Empty)
            {
                return new LeafContext(record, null, expressionContext);
            }

            return CreateContext(expressionContext);
        }

        /// <summary>
        /// A leaf whose parent is kept only when it implements IContextWithCache, which is what
        /// lets MakeAggregate share results across sibling leaves.
        /// </summary>
        internal static IContext CreateContext(Record record, IContext parentContext = null, IExpressionContext app = null, ILookupStore<ExpressionInfo> lookupStore = null)
        {
            return new LeafContext(record, parentContext, app, lookupStore);
        }

        /// <summary>
        /// Wraps one record as a one-row record set context that carries the lookup store and
        /// reports the given row number from RowNumber.
        /// </summary>
        internal static IContext CreateContext(Record record, IExpressionContext app, ILookupStore<ExpressionInfo> lookupStore, int rowNumber = 0)
        {
            return new Context(RecordSet.SingleRowOrEmpty(record), app, lookupStore, rowNumber);
        }

        /// <summary>
        /// Public entry point. A non-expression is returned as literal text, with True or False
        /// text turned into a boolean; null, Nothing and invalid expressions give null. Only the
        /// compiled tree is wrapped by Safe, and exceptions thrown while compiling, such as an
        /// unknown operator or a wrong argument count, propagate to the caller.
        /// </summary>
        public static Eval.EvalFn Compile(ExpressionInfo expression, CompileContext context = null)
        {
            if (expression == null || expression is NothingExpressionInfo)
            {
                return NullFn;
            }

            if (!expression.IsExpression)
            {
                return _ => Variant.FromObject(LiteralParse(expression.Expression));
            }

            if (!expression.IsValid())
            {
                return NullFn;
            }

            var result = Safe(CompileInternal(context, expression, true));

            return result;
        }

        /// <summary>
        /// Case-insensitive match against the boolean strings: "TRUE" gives true, "false" gives
        /// false, and any other text such as "yes" stays a string.
        /// </summary>
        private static object LiteralParse(string s)
        {
            if (string.Equals(s, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (string.Equals(s, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return s;
        }

        /// <summary>
        /// Wraps a compiled delegate so that DataEngineException, SecurityException and
        /// DataException still propagate, while every other exception, for example the
        /// InvalidOperationException from BoolOpArg, makes the whole expression evaluate to null.
        /// The specific catch clauses must come before the general one, or C# rejects the general
        /// clause as hiding them.
        /// </summary>
        private static Eval.EvalFn Safe(Eval.EvalFn fn)
        {
            return ctx =>
            {
                try
                {
                    return fn(ctx);
                }
                catch (DataEngineException)
                {
                    throw;
                }
                catch (SecurityException)
                {
                    throw;
                }
                catch (DataException)
                {
                    throw;
                }
                catch (Exception)
                {
                    return Variant.Null;
                }
            };
        }

        /// <summary>
        /// Recursive core used for every subexpression. The checks run in a fixed order: null or
        /// Nothing, plain literal, invalid, constant, then field reference. Any node that
        /// ResolveFieldReference maps to a field reference compiles to a field lookup before the
        /// node-kind switch, whatever its kind; unknown node kinds compile to null.
        /// </summary>
        private static Eval.EvalFn CompileInternal(CompileContext cc, ExpressionInfo expression, bool scalar)
        {
            if (expression == null || expression is NothingExpressionInfo)
            {
                return NullFn;
            }

            if (!expression.IsExpression)
            {
                return _ => Variant.FromObject(LiteralParse(expression.Expression));
            }

            if (!expression.IsValid())
            {
                return NullFn;
            }

            if (expression is ConstantExpressionInfo c)
            {
                // The constant's value is captured once at compile time and returned unchanged for
                // every context.
                return _ => Variant.FromObject(c.Value);
            }

            var exprRef = expression.ResolveFieldReference();
            if (exprRef != null)
            {
                return CompileField(cc, exprRef);
            }

            switch ((object)expression)
            {
                case IdentifierExpressionInfo id:
                    return CompileId(cc, id, scalar);

                case FunctionExpressionInfo f:
                    return CompileFunc(cc, f, scalar);

                case CompoundExpressionInfo e:
                    return CompileOp(cc, e);

                case IntrinsicCastExpressionInfo e:
                    return CompileCast(cc, e);

                case NewExpressionInfo e:
                    return CompileCtor(cc, e);

                default:
                    return NullFn;
            }
        }

        /// <summary>
        /// Wraps a delegate so that a Date result becomes text in the culture of the context's
        /// application object, falling back to the invariant culture when the context or its App is
        /// null; results of other types pass through unchanged.
        /// </summary>
        private static Eval.EvalFn ConvertDateTimeToString(Eval.EvalFn fn)
        {
            return ctx =>
            {
                var val = fn(ctx);
                if (val.Type != VariantType.Date)
                {
                    return val;
                }

                var date = (DateTime)val.ToObject();
                var curCulture = ctx?.App?.Culture ?? CultureInfo.InvariantCulture;

                // The time of day equals the whole tick count only when the date part is
                // DateTime's first day, so such a value counts as a bare time.
                var timepartTK = date.TimeOfDay.Ticks;
                // A date whose ticks are all time of day, or one on 1899-12-30, is treated as a
                // time only and formatted with the "T" pattern. A zero time of day gives the short
                // date. Anything else uses "G" in the context culture.
                if (timepartTK == date.Ticks || (date.Year == 1899 && date.Month == 12 && date.Day == 30))
                {
                    return Variant.FromObject(date.ToString("T", curCulture));
                }

                if (timepartTK == 0)
                {
                    return Variant.FromObject(date.ToString("d", curCulture));
                }

                return Variant.FromObject(date.ToString("G", curCulture));
            };
        }

        /// <summary>
        /// Compiles a name or member access. A bracketed identifier compiles to null. An
        /// unqualified Fields gives an accessor over the current record's fields. Field .Value and
        /// .Name, and Slicers .Value, get dedicated paths; any other member is read at evaluation
        /// time from the evaluated qualifier.
        /// </summary>
        private static Eval.EvalFn CompileId(CompileContext cc, IdentifierExpressionInfo id, bool scalar)
        {
            string name = id.Identifier;

            if (id.Expression.StartsWith("["))
            {
                return NullFn;
            }

            if (id.Qualifier == null)
            {
                if (string.Equals(name, "Fields", StringComparison.OrdinalIgnoreCase))
                {
                    return ctx => Variant.FromObject(new RecordFieldAccessor(ctx.GetFields()));
                }

                // Unqualified names are resolved at each evaluation in a fixed order: registered
                // property, framework value, then the application object's value, else null. A
                // name found earlier shadows the same name further down the list.
                return ctx =>
                {
                    var prop = FunctionLookup.Instance.GetProperty(name);
                    if (prop != null)
                    {
                        return Variant.FromObject(prop);
                    }

                    if (FrameworkInvoke.TryGetValue(name, out var val))
                    {
                        return Variant.FromObject(val);
                    }

                    if (ctx?.App != null)
                    {
                        var value = ctx.App.GetValue(name);
                        if (value != null)
                        {
                            return Variant.FromObject(value);
                        }
                    }

                    return Variant.Null;
                };
            }

            // When the qualifier resolves to a field reference, .Value reads the field's value,
            // and .Name compiles the resolved reference itself instead of reading a value; other
            // member names on a field fall through to general member access.
            var qualifiedFieldRef = id.Qualifier.ResolveFieldReference();
            if (qualifiedFieldRef != null)
            {
                if (string.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
                {
                    return CompileFieldValue(cc, qualifiedFieldRef);
                }

                if (string.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
                {
                    return Eval.CompileInternal(cc, qualifiedFieldRef, scalar);
                }
            }

            // A qualifier that contains a Slicers reference, followed by member Value, reads a
            // slicer value from a hierarchy context.
            var slicerExpr = id.Qualifier.FindReference("Slicers");
            if (slicerExpr != null && string.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
            {
                return CompileSlicerValue(cc, slicerExpr);
            }

            // General member access: a null target propagates null. An IDynamicObject answers by
            // name. A non-string enumerable has the member read on each element, giving the first
            // result when scalar or else the whole array, or null when it is empty. Strings are
            // excluded so that their own members apply to the string itself. Anything else uses
            // dynamic dispatch.
            var targetFn = Eval.CompileInternal(cc, id.Qualifier, scalar);
            return ctx =>
            {
                var target = targetFn(ctx);
                if (target.IsNull)
                {
                    return target;
                }

                var obj = target.ToObject();
                if (obj is IDynamicObject d)
                {
                    return Variant.FromObject(d.GetValue(name));
                }

                if (obj is IEnumerable enumerable && !(obj is string))
                {
                    var values = enumerable.Cast<object>()
                                           .Select(t => DynamicDispatch.Invoke(name, t, null))
                                           .ToArray();
                    if (scalar)
                    {
                        return Variant.FromObject(values.FirstOrDefault());
                    }

                    return Variant.FromObject(values);
                }

                return Variant.FromObject(DynamicDispatch.Invoke(name, obj, null));
            };
        }

        /// <summary>
        /// Compiles a call. A call with no method name on the bare Fields identifier is the indexer
        /// form and compiles to a field lookup of its first argument. Unqualified calls go to
        /// CompileGlobalFunc. Qualified calls compile the target and every argument once, then
        /// invoke the method at evaluation time.
        /// </summary>
        private static Eval.EvalFn CompileFunc(CompileContext cc, FunctionExpressionInfo f, bool scalar)
        {
            string methodName = f.MethodName;

            if (string.IsNullOrEmpty(methodName)
                && f.Qualifier is IdentifierExpressionInfo id
                && string.Equals(id.Identifier, "Fields", StringComparison.OrdinalIgnoreCase))
            {
                return Eval.CompileField(cc, f.Arguments[0]);
            }

            if (f.Qualifier == null)
            {
                return Eval.CompileGlobalFunc(cc, f, scalar);
            }

            var targetFn = Eval.CompileInternal(cc, f.Qualifier, scalar);
            var args = Array.ConvertAll(f.Arguments, a => Eval.CompileInternal(cc, a, scalar));

            // For qualifiers such as Math or System.Strings, the static function tables are tried
            // first. Only the method name and argument count are passed, so the same method name
            // under two of these qualifiers maps to the same table entry; a miss falls back to the
            // dynamic call below.
            if (Eval.IsVbFunctionClass(f.Qualifier))
            {
                var fn = CompileVbFunc(args, methodName);
                if (fn != null)
                {
                    return fn;
                }
            }

            // The target is evaluated first and a null target returns null before any argument is
            // evaluated; the arguments are then turned into plain objects for the call.
            return ctx =>
            {
                var target = targetFn(ctx);
                if (target.IsNull)
                {
                    return target;
                }

                var argsValues = Array.ConvertAll(args, fn => fn(ctx).ToObject());

                var o = target.ToObject();
                if (o is IDynamicObject d)
                {
                    return DynamicInvoke(d, methodName, argsValues);
                }

                return Variant.FromObject(DynamicDispatch.Invoke(methodName, o, argsValues));
            };
        }

        /// <summary>
        /// Resolves an unqualified call in this order: aggregate names, Lookup forms, LookupSet, a
        /// set of built-in names matched case-insensitively, the static VB-style tables, and
        /// finally the function registry or the application object at evaluation time. A name that
        /// parses as an aggregate therefore never reaches the later stages.
        /// </summary>
        private static Eval.EvalFn CompileGlobalFunc(CompileContext cc, FunctionExpressionInfo expr, bool scalar)
        {
            var aggr = AggregateFunctions.Parse(expr.MethodName);
            if (aggr != AggregateFunction.None)
            {
                return Eval.CompileAggregate(cc, aggr, expr);
            }

            string fn = expr.MethodName;

            var lookup = LookupFunctions.AsLookup(expr);
            if (lookup != null)
            {
                return Eval.CompileLookupFn(cc, lookup, scalar);
            }

            if (string.Equals(fn, "LookupSet", StringComparison.OrdinalIgnoreCase))
            {
                return Eval.CompileLookupSetFn(cc, expr, scalar);
            }

            // The remaining forms share these compiled arguments; several of the built-ins below
            // evaluate them once with a null context, so those arguments must not need data.
            var args = Array.ConvertAll(expr.Arguments, a => Eval.CompileInternal(cc, a, scalar));

            if (string.Equals(fn, "Level", StringComparison.OrdinalIgnoreCase))
            {
                // Both settings default to zero when omitted; a context that is not a hierarchy
                // context gives zero rather than null.
                int parent = args.Length != 0 ? (int)args[0](null) : 0;
                int axis = 1 < args.Length ? (int)args[1](null) : 0;

                return ctx =>
                {
                    if (ctx is HierarchyContext context)
                    {
                        return context.GetLevel(parent, axis);
                    }

                    return Variant.Zero;
                };
            }

            if (string.Equals(fn, "IIf", StringComparison.OrdinalIgnoreCase))
            {
                // Only the selected branch is evaluated, so IIf(x = 0, 0, 1 / x) never computes 1
                // / x when x is zero.
                return ctx => (bool)args[0](ctx) ? args[1](ctx) : args[2](ctx);
            }

            if (string.Equals(fn, "GetAggregate", StringComparison.OrdinalIgnoreCase))
            {
                // The index is required; parent and axis default to zero and recursive to false. A
                // context that is not a hierarchy context gives null.
                int index = (int)args[0](null);
                int parent = 1 < args.Length ? (int)args[1](null) : 0;
                int axis = 2 < args.Length ? (int)args[2](null) : 0;
                bool recursive = 3 < args.Length && (bool)args[3](null);

                return ctx => (ctx as HierarchyContext)?.GetAggregate(index, parent, axis, recursive) ?? Variant.Null;
            }

            if (string.Equals(fn, "GetRegionAggregate", StringComparison.OrdinalIgnoreCase))
            {
                int index = (int)args[0](null);
                // Parent and region default to zero; a context that is not a hierarchy context
                // gives null.
                int parent = 1 < args.Length ? (int)args[1](null) : 0;
                int region = 2 < args.Length ? (int)args[2](null) : 0;

                return ctx => (ctx as HierarchyContext)?.GetRegionAggregate(index, parent, region) ?? Variant.Null;
            }

            if (string.Equals(fn, "Previous", StringComparison.OrdinalIgnoreCase))
            {
                // The optional second argument is a semicolon-separated list of paths, read once
                // with a null context.
                string path1 = 1 < args.Length ? (string)args[1](null) : string.Empty;

                // Each entry is trimmed and blank entries are dropped before parsing, so "a; ;b"
                // yields two paths, "a" and "b".
                var captured = path1.Split(';')
                                    .Select(s => new { t = s.Trim(), s })
                                    .Where(by => by.t.Length > 0)
                                    .Select(by => ExpressionPath.Parse(by.t))
                                    .ToArray();

                return ctx =>
                {
                    if (!(ctx is HierarchyContext context))
                    {
                        return Variant.Null;
                    }

                    // The first argument is evaluated in the context FindPrevious returns, not in
                    // the current one; when no previous context exists the result is null.
                    var pre = context.FindPrevious(captured);
                    return pre == null ? Variant.Null : args[0](pre);
                };
            }

            if (string.Equals(fn, "RowNumber", StringComparison.OrdinalIgnoreCase))
            {
                // Only a context that implements IRowNumberContext answers; among the contexts
                // defined here that is the record-set context, so a leaf context gives null.
                return ctx => (ctx as IRowNumberContext)?.GetRowNumber() ?? Variant.Null;
            }

            if (string.Equals(fn, "GetGroupIndex", StringComparison.OrdinalIgnoreCase))
            {
                var indexes = Array.ConvertAll(args, arg => (int)arg(null));
                // The distance defaults to -1 and the axis to zero when their arguments are
                // omitted.
                int distance = indexes.Length > 0 ? indexes[0] : -1;
                int axis = indexes.Length > 1 ? indexes[1] : 0;
                return ctx => (ctx as HierarchyContext)?.GetGroupIndex(distance, axis) ?? Variant.Null;
            }

            if (string.Equals(fn, "GetRunningValue", StringComparison.OrdinalIgnoreCase))
            {
                // Every argument is read once with a null context as an int and passed through
                // unchanged as the index path.
                var indexes = Array.ConvertAll(args, arg => (int)arg(null));

                return ctx =>
                {
                    if (!(ctx is HierarchyContext context))
                    {
                        return Variant.Null;
                    }

                    return context.GetRunningValue(indexes);
                };
            }

            if (string.Equals(fn, "GetCellRunningValue", StringComparison.OrdinalIgnoreCase))
            {
                // As with GetRunningValue, all arguments are read once as ints without a context.
                var data = Array.ConvertAll(args, arg => (int)arg(null));
                return ctx =>
                {
                    if (!(ctx is HierarchyContext context))
                    {
                        return Variant.Null;
                    }

                    return context.GetCellRunningValue(data);
                };
            }

            if (string.Equals(fn, "GetCrossAggregate", StringComparison.OrdinalIgnoreCase))
            {
                return Eval.CompileGetCrossAggregateFn(cc, expr, scalar);
            }

            if (string.Equals(fn, "CumulativeTotal", StringComparison.OrdinalIgnoreCase)
                || string.Equals(fn, "RunningValue", StringComparison.OrdinalIgnoreCase))
            {
                // The application object receives the unevaluated first argument expression, not
                // its value, and an aggregate that defaults to Sum when no second argument is
                // given; the second argument, if present, is evaluated once without a context.
                // Without an application object the result is null.
                var field = expr.Arguments.FirstOrDefault();
                object agg = 1 < args.Length ? args[1](null).ToObject() : AggregateFunction.Sum;

                return ctx => ctx.App != null ? Variant.FromObject(ctx.App.Invoke(fn, new object[] { field, agg })) : Variant.Null;
            }

            if (string.Equals(fn, "GetFields", StringComparison.OrdinalIgnoreCase))
            {
                return ctx =>
                {
                    // The fields come from the current record, or from the first record of a
                    // record-set context.
                    var fields = ctx.GetFields();
                    if (fields == null)
                    {
                        return Variant.Null;
                    }

                    // Each field is handed on as a Field object carrying its name and value, one
                    // per argument of the application object's GetFields call.
                    var args1 = fields.Select(x => new Field(x.Key, x.Value.ToObject())).Cast<object>().ToArray();
                    return Variant.FromObject(ctx.App.Invoke("GetFields", args1));
                };
            }

            // The static tables are tried before the runtime fallback; a null result means none of
            // them holds this name for this argument count.
            var fn1 = CompileVbFunc(args, fn);
            if (fn1 != null)
            {
                return fn1;
            }

            return ctx =>
            {
                var scopedArgs = Array.ConvertAll(args, a => a(ctx).ToObject());
                if (FunctionLookup.Instance.IsFunctionDefined(fn))
                {
                    if (NeedToConvertInvariant(fn))
                    {
                        scopedArgs = new[] { scopedArgs[0], CultureInfo.InvariantCulture };
                    }

                    return Variant.FromObject(FunctionLookup.Instance.Invoke(fn, scopedArgs));
                }

                if (ctx.App == null)
                {
                    return Variant.Null;
                }

                return DynamicInvoke(ctx.App, fn, scopedArgs);
            };
        }

        /// <summary>
        /// Chooses a table by argument count: zero, one and two arguments use the fixed-arity
        /// tables first, and any count, including those three, then tries the table for functions
        /// taking an argument array. Returns null when no table has the name, so callers can fall
        /// back.
        /// </summary>
        private static Eval.EvalFn CompileVbFunc(Eval.EvalFn[] args, string fn)
        {
            if (args.Length == 0)
            {
                var methodInfo = FunctionLookup.FindNoArgumentsFunction(fn);
                if (methodInfo != null)
                {
                    return Eval.Compile(methodInfo);
                }
            }

            if (args.Length == 1)
            {
                var methodInfo = FunctionLookup.FindSingleArgumentFunction(fn);
                if (methodInfo != null)
                {
                    return Eval.Compile(methodInfo, args[0]);
                }
            }

            if (args.Length == 2)
            {
                var methodInfo = FunctionLookup.FindTwoArgumentsFunction(fn);
                if (methodInfo != null)
                {
                    return Eval.Compile(methodInfo, args[0], args[1]);
                }
            }

            var methodInfoParams = FunctionLookup.FindMultipleArgumentsFunction(fn);
            if (methodInfoParams != null)
            {
                return Eval.Compile(methodInfoParams, args);
            }

            return null;
        }

        /// <summary>
        /// True for a bare identifier, or System followed by an identifier, whose name is in the
        /// list below. The name is compared case-insensitively through ToUpperInvariant, but System
        /// is matched exactly, so math.Abs and System.Math.Abs qualify while system.Math.Abs does
        /// not.
        /// </summary>
        private static bool IsVbFunctionClass(ExpressionInfo funcQualifier)
        {
            if (funcQualifier is IdentifierExpressionInfo q
                && (q.Qualifier == null || (q.Qualifier is IdentifierExpressionInfo idq && idq.Qualifier == null && idq.Identifier == "System")))
            {
                switch (q.Identifier.ToUpperInvariant())
                {
                    case "ARRAY":
                    case "BOOLEAN":
                    case "CHAR":
                    case "DATETIME":
                    case "DATEANDTIME":
                    case "DECIMAL":
                    case "DOUBLE":
                    case "INT16":
                    case "SHORT":
                    case "INT32":
                    case "INT64":
                    case "INTEGER":
                    case "LONG":
                    case "SINGLE":
                    case "UINT16":
                    case "UINT32":
                    case "UINT64":
                    case "CONVERSION":
                    case "INFORMATION":
                    case "INTERACTION":
                    case "MATH":
                    case "STRINGS":
                    case "CONVERT":
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The adapters below turn table functions into evaluation delegates; every argument
        /// delegate runs in order, left to right, before the function is called.
        /// </summary>
        private static Eval.EvalFn Compile(Func<Variant> fn)
        {
            return _ => fn();
        }

        private static Eval.EvalFn Compile(Func<Variant, Variant> fn, Eval.EvalFn arg)
        {
            return ctx => fn(arg(ctx));
        }

        private static Eval.EvalFn Compile(Func<Variant, Variant, Variant> fn, Eval.EvalFn arg1, Eval.EvalFn arg2)
        {
            return ctx => fn(arg1(ctx), arg2(ctx));
        }

        private static Eval.EvalFn Compile(Func<Variant[], Variant> fn, Eval.EvalFn[] argsFns)
        {
            return ctx =>
            {
                // A fresh array per evaluation, so concurrent or nested evaluations do not share
                // argument storage.
                var argVals = new Variant[argsFns.Length];
                for (int i = 0; i < argVals.Length; i++)
                {
                    argVals[i] = argsFns[i](ctx);
                }

                return fn(argVals);
            };
        }

        /// <summary>
        /// An exact, case-sensitive comparison on the name.
        /// </summary>
        private static bool NeedToConvertInvariant(string fn)
        {
            return fn == "ToDouble" || fn == "ToSingle";
        }

        /// <summary>
        /// Unwraps an Aggregate object whose function is First into its computed value; every other
        /// value, including other aggregates, is returned unchanged. Lookup keys go through this
        /// wrapper.
        /// </summary>
        private static Eval.EvalFn Convert(Eval.EvalFn e)
        {
            return ctx =>
            {
                var val = e(ctx);

                if (val.Type == VariantType.Object)
                {
                    var val1 = val.ToObject();
                    if (val1 is Aggregate && ((Aggregate)val1).Function == AggregateFunction.First)
                    {
                        return ((Aggregate)val1).GetValue();
                    }
                }

                return val;
            };
        }

        /// <summary>
        /// First tries to invoke the name as a method. A null result, whether from a void method or
        /// a method returning null, falls back to reading the name as a value; a null value gives
        /// null, otherwise that value is called with the same arguments under an empty member name.
        /// </summary>
        private static Variant DynamicInvoke(IDynamicObject obj, string name, object[] vals)
        {
            var o = obj.Invoke(name, vals);
            if (o != null)
            {
                return Variant.FromObject(o);
            }

            var val = obj.GetValue(name);
            if (val == null)
            {
                return Variant.Null;
            }

            var d = val as IDynamicObject;
            var result = d != null ? d.Invoke(String.Empty, vals) : DynamicDispatch.Invoke(String.Empty, val, vals);
            return Variant.FromObject(result);
        }

        /// <summary>
        /// Compiles the arguments once but resolves the type by name at each evaluation; an unknown
        /// type name gives null, otherwise the constructor is invoked through dynamic dispatch with
        /// the evaluated arguments.
        /// </summary>
        private static Eval.EvalFn CompileCtor(CompileContext cc, NewExpressionInfo expr)
        {
            var args = Array.ConvertAll(expr.Arguments, a => Eval.CompileInternal(cc, a, true));
            return ctx =>
            {
                var t = FrameworkInvoke.ResolveType(expr.QualifierName);
                if (t == null)
                {
                    return Variant.Null;
                }

                var scopedArgs = Array.ConvertAll(args, a => a(ctx).ToObject());

                return Variant.FromObject(DynamicDispatch.InvokeStatic(".ctor", t, scopedArgs));
            };
        }

        /// <summary>
        /// Compiles an operator node. The right operand is compiled first so unary operators return
        /// before the left operand is touched. For a binary expression whose result is a string,
        /// any DateTime operand is first formatted as text, so a string plus a date joins with the
        /// date's text. Arithmetic and comparison defer to Variant's operators. An operator not
        /// handled here throws while compiling, outside Safe.
        /// </summary>
        private static Eval.EvalFn CompileOp(CompileContext cc, CompoundExpressionInfo expr)
        {
            var right = Eval.CompileInternal(cc, expr.InfoRight, true);
            switch (expr.OperatorType)
            {
                case OperatorType.UnaryPlus:
                    return ctx => +right(ctx);
                case OperatorType.Negate:
                    return ctx => -right(ctx);
                case OperatorType.Not:
                    return ctx => !right(ctx);
            }

            var left = Eval.CompileInternal(cc, expr.InfoLeft, true);
            if (expr.ResultType == ExpressionResultType.String)
            {
                if (expr.InfoRight.ResultType == ExpressionResultType.DateTime)
                {
                    right = Eval.ConvertDateTimeToString(right);
                }

                if (expr.InfoLeft.ResultType == ExpressionResultType.DateTime)
                {
                    left = Eval.ConvertDateTimeToString(left);
                }
            }

            switch (expr.OperatorType)
            {
                case OperatorType.UnaryPlus:
                    return ctx => +right(ctx);
                case OperatorType.Negate:
                    return ctx => -right(ctx);
                case OperatorType.Not:
                    return ctx => !right(ctx);
                case OperatorType.Plus:
                    return ctx => left(ctx) + right(ctx);
                case OperatorType.Minus:
                    return ctx => left(ctx) - right(ctx);
                case OperatorType.Multiply:
                    return ctx => left(ctx) * right(ctx);
                case OperatorType.Divide:
                    return ctx => left(ctx) / right(ctx);
                case OperatorType.IntegralDivide:
                    // Both operands are converted to long and divided with C# integer division,
                    // which truncates toward zero: 7 \ 2 gives 3 and -7 \ 2 gives -3.
                    return ctx => new Variant((long)left(ctx) / (long)right(ctx));
                case OperatorType.Concatenate:
                    return ctx =>
                    {
                        // Each side goes through Variant.DateToString in the context culture,
                        // falling back to invariant, before the two strings are joined.
                        var curCulture = ctx?.App?.Culture ?? CultureInfo.InvariantCulture;
                        return new Variant(
                            Variant.DateToString(left(ctx), curCulture) + Variant.DateToString(right(ctx), curCulture)
                        );
                    };
                case OperatorType.ShiftLeft:
                    // The shift amount is converted to int before applying Variant's shift
                    // operator.
                    return ctx => left(ctx) << (int)right(ctx);
                case OperatorType.ShiftRight:
                    return ctx => left(ctx) >> (int)right(ctx);
                case OperatorType.Power:
                    return ctx => Variant.Pow(left(ctx), right(ctx));
                case OperatorType.Modulus:
                    return ctx => left(ctx) % right(ctx);
                case OperatorType.Or:
                    return ctx => Variant.Or(left(ctx), right(ctx));
                case OperatorType.OrElse:
                    // C# || short-circuits, so the right operand is not evaluated once the left is
                    // true; both operands go through BoolOpArg, so a string operand throws.
                    return ctx => BoolOpArg(left(ctx)) || BoolOpArg(right(ctx)) ? Variant.True : Variant.False;
                case OperatorType.And:
                    return ctx => Variant.And(left(ctx), right(ctx));
                case OperatorType.AndAlso:
                    // C# && short-circuits, so the right operand is skipped once the left is
                    // false; string operands throw through BoolOpArg.
                    return ctx => BoolOpArg(left(ctx)) && BoolOpArg(right(ctx)) ? Variant.True : Variant.False;
                case OperatorType.Xor:
                    return ctx => Variant.Xor(left(ctx), right(ctx));
                case OperatorType.Like:
                    // Both operands are converted to string before the pattern match.
                    return ctx => new Variant(StringType.StrLikeBinary((string)left(ctx), (string)right(ctx)));
                case OperatorType.Is:
                    // Compares the two objects with object ==, which is reference equality, not
                    // value equality; two null results compare equal.
                    return ctx => new Variant(left(ctx).ToObject() == right(ctx).ToObject());
                case OperatorType.Equals:
                    return ctx => new Variant(left(ctx) == right(ctx));
                case OperatorType.NotEquals:
                    return ctx => new Variant(left(ctx) != right(ctx));
                case OperatorType.LessThan:
                    return ctx => new Variant(left(ctx) < right(ctx));
                case OperatorType.LessThanEquals:
                    return ctx => new Variant(left(ctx) <= right(ctx));
                case OperatorType.GreaterThan:
                    return ctx => new Variant(left(ctx) > right(ctx));
                case OperatorType.GreaterThanEquals:
                    return ctx => new Variant(left(ctx) >= right(ctx));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rejects string operands of the short-circuit operators with InvalidOperationException,
        /// which Safe turns into a null result for the whole expression; any other value uses
        /// Variant's conversion to bool.
        /// </summary>
        private static bool BoolOpArg(Variant v)
        {
            if (v.Type == VariantType.String)
            {
                throw new InvalidOperationException();
            }

            return (bool)v;
        }

        /// <summary>
        /// Compiles an explicit cast. Byte and Short widen to int and Single widens to double, so
        /// the Variant never holds those narrower types. Object returns the operand delegate
        /// unchanged, and an unknown target type throws while compiling.
        /// </summary>
        private static Eval.EvalFn CompileCast(CompileContext cc, IntrinsicCastExpressionInfo expr)
        {
            var val = Eval.CompileInternal(cc, expr.Value, true);

            switch (expr.IntrinsicType)
            {
                case IntrinsicType.Boolean:
                    return ctx => new Variant((bool)val(ctx));
                case IntrinsicType.Byte:
                case IntrinsicType.Short:
                case IntrinsicType.Integer:
                    return ctx => new Variant((int)val(ctx));
                case IntrinsicType.Long:
                    return ctx => new Variant((long)val(ctx));
                case IntrinsicType.Decimal:
                    return ctx => new Variant((decimal)val(ctx));
                case IntrinsicType.Single:
                case IntrinsicType.Double:
                    return ctx => new Variant((double)val(ctx));
                case IntrinsicType.Date:
                    return ctx => new Variant((DateTime)val(ctx));
                case IntrinsicType.Char:
                    // A string yields its first character as a one-character string, or null when
                    // it is empty; any other value goes through System.Convert.ToChar, so an
                    // integer 65 becomes the char 'A'.
                    return ctx =>
                    {
                        var value = val(ctx);
                        if (value.Type == VariantType.String)
                        {
                            var s = value.ToString();
                            return s.Length <= 0 ? Variant.Null : new Variant(s.Substring(0, 1));
                        }

                        return new Variant(System.Convert.ToChar(value.ToObject()));
                    };
                case IntrinsicType.String:
                    return ctx => new Variant((string)val(ctx));
                case IntrinsicType.Object:
                    return val;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a Field object that pairs the name with the value, not the bare value; a name
        /// not present in the current record gives null. The context must be non-null because
        /// GetFields reads it.
        /// </summary>
        private static Eval.EvalFn CompileField(CompileContext cc, ExpressionInfo nameExpr)
        {
            var nameFn = Eval.CompileInternal(cc, nameExpr, true);
            if (nameExpr.IsConstant)
            {
                // A constant name is evaluated once with a null context and captured; a computed
                // name is evaluated at each call instead.
                string name = (string)nameFn(null);
                return ctx =>
                {
                    if (ctx.GetFields().TryGetValue(name, out var value))
                    {
                        return Variant.FromObject(new Field(name, value.ToObject()));
                    }

                    return Variant.Null;
                };
            }

            return ctx =>
            {
                string name = (string)nameFn(ctx);
                if (!ctx.GetFields().TryGetValue(name, out var value))
                {
                    return Variant.Null;
                }

                return Variant.FromObject(new Field(name, value.ToObject()));
            };
        }

        /// <summary>
        /// Only a constant slicer name is supported; a computed name always gives null, and only a
        /// hierarchy context answers.
        /// </summary>
        private static Eval.EvalFn CompileSlicerValue(CompileContext cc, ExpressionInfo nameExpr)
        {
            var nameFn = Eval.CompileInternal(cc, nameExpr, true);
            if (nameExpr != null && nameExpr.IsConstant)
            {
                string name = (string)nameFn(null);
                return ctx => ctx is HierarchyContext context ? context.GetSlicer(name) : Variant.Null;
            }

            return _ => Variant.Null;
        }

        /// <summary>
        /// Reads a field's bare value. For a constant name with a field index in the compile
        /// context, the index is looked up once so evaluation can read by position; otherwise, or
        /// out of range, the lookup is by name. With an index {"Amount": 2}, the value is
        /// fields[2]. This relies on the records at evaluation time having the same field order as
        /// the index.
        /// </summary>
        private static Eval.EvalFn CompileFieldValue(CompileContext cc, ExpressionInfo nameExpr)
        {
            var nameFn = Eval.CompileInternal(cc, nameExpr, true);
            if (nameExpr.IsConstant)
            {
                string name = (string)nameFn(null);
                int index = -1;
                if (cc != null && cc.FieldNameIndex != null && !cc.FieldNameIndex.TryGetValue(name, out index))
                {
                    // TryGetValue sets index to zero when the name is missing, which would read
                    // field 0, so it is reset to the no-index marker.
                    index = -1;
                }

                return ctx =>
                {
                    var fields = ctx.GetFields();
                    // The position is checked against the current record's field count before use;
                    // a shorter record falls back to the name lookup.
                    if (index >= 0 && index < fields.Count)
                    {
                        return fields[index];
                    }

                    if (!fields.TryGetValue(name, out var value))
                    {
                        return Variant.Null;
                    }

                    return value;
                };
            }

            return ctx =>
            {
                string name = (string)nameFn(ctx);
                if (!ctx.GetFields().TryGetValue(name, out var value))
                {
                    return Variant.Null;
                }

                return value;
            };
        }

        /// <summary>
        /// A leaf context reads its own record; any other context reads the first record of its
        /// Data, so a group context exposes its first row's fields. With no record at all it falls
        /// back to Record.Empty.
        /// </summary>
        private static Record GetFields(this IContext ctx)
        {
            var leafContext = ctx as ILeafContext;
            var fieldsSource = leafContext != null ? leafContext.Record : ctx.Data.FirstOrDefault();
            return fieldsSource ?? Record.Empty;
        }

        /// <summary>
        /// Settings used while compiling: the field-name index enables positional field reads, and
        /// aggregate queries are forwarded to the wrapped provider. The public constructor leaves
        /// both null, which disables positional reads and makes every field report NoAggregate.
        /// </summary>
        public sealed class CompileContext : IAggregateDataProvider
        {
            private readonly IAggregateDataProvider _aggregateDataProvider;

            public IDictionary<string, int> FieldNameIndex { get; set; }

            public CompileContext()
            {

            }

            internal CompileContext(IDictionary<string, int> fieldNameIndex, IAggregateDataProvider aggregateDataProvider)
            {
                _aggregateDataProvider = aggregateDataProvider;
                FieldNameIndex = fieldNameIndex;
            }

            public AggregateFunction GetAggregateFunction(string fieldName)
            {
                if (_aggregateDataProvider == null)
                {
                    return AggregateDataProviderExtension.NoAggregate;
                }

                return _aggregateDataProvider.GetAggregateFunction(fieldName);
            }
        }

        /// <summary>
        /// Context for evaluation without data; its Data is always the empty record set.
        /// </summary>
        private sealed class NoDataContext : IContext
        {
            public NoDataContext(IExpressionContext app)
            {
                App = app;
            }

            public RecordSet Data => RecordSet.Empty;

            public IExpressionContext App { get; }
        }

        /// <summary>
        /// Passed to every compiled delegate. Delegates evaluated at compile time, such as constant
        /// arguments, receive null instead, so only paths that never touch data may run then.
        /// </summary>
        public interface IContext
        {
            RecordSet Data { get; }

            IExpressionContext App { get; }
        }

        internal interface ILeafContext
        {
            Record Record { get; }
        }

        internal interface IRowNumberContext
        {
            Variant GetRowNumber();
        }

        /// <summary>
        /// Context for one record. The parent is kept only when it implements IContextWithCache,
        /// otherwise it is null and MakeAggregate skips the shared cache. Through IMutableContext,
        /// SetData swaps the record so one instance can be reused across rows; Data is rebuilt from
        /// the current record on every access.
        /// </summary>
        private sealed class LeafContext : IMutableContext, ILeafContext, ILookupContext, IContextWithParent
        {
            private readonly IContextWithCache _parent;
            private readonly ILookupStore<ExpressionInfo> _lookupStore;

            internal LeafContext(Record record, IContext parentContext, IExpressionContext app = null, ILookupStore<ExpressionInfo> lookupStore = null)
            {
                _parent = parentContext as IContextWithCache;
                _lookupStore = lookupStore;
                App = app;
                Record = record;
            }

            public RecordSet Data => RecordSet.SingleRowOrEmpty(Record);

            public IExpressionContext App { get; }

            ILookupStore<ExpressionInfo> ILookupContext.LookupStore => _lookupStore;

            IContextWithCache IContextWithParent.ParentContext => _parent;

            public void SetData(Record record)
            {
                Record = record;
            }

            public Record Record { get; private set; }
        }

        /// <summary>
        /// Context over a record set that also reports a fixed row number and carries the lookup
        /// store and the aggregate cache.
        /// </summary>
        private sealed class Context : IContextWithCache, ILookupContext, IRowNumberContext
        {
            private readonly int _rowNumber;
            private readonly ILookupStore<ExpressionInfo> _lookupStore;

            internal Context(RecordSet records, IExpressionContext app = null, ILookupStore<ExpressionInfo> lookupStore = null, int rowNumber = 0)
            {
                _rowNumber = rowNumber;
                _lookupStore = lookupStore;
                Data = records;
                App = app;
            }

            public RecordSet Data { get; }

            public IExpressionContext App { get; }

            public Variant GetRowNumber()
            {
                return new Variant(_rowNumber);
            }

            ILookupStore<ExpressionInfo> ILookupContext.LookupStore => _lookupStore;

            /// <summary>
            /// Starts null and is created by MakeAggregate the first time a leaf under this context
            /// needs a cached aggregate.
            /// </summary>
            Dictionary<EvalFn, Variant> IContextWithCache.Cache { get; set; }
        }

        internal interface IContextWithParent
        {
            IContextWithCache ParentContext { get; }
        }

        internal interface IContextWithCache : IContext
        {
            Dictionary<EvalFn, Variant> Cache { get; set; }
        }

        internal interface IMutableContext : IContext
        {
            void SetData(Record record);
        }

        internal interface ILookupContext
        {
            ILookupStore<ExpressionInfo> LookupStore { get; }
        }

        /// <summary>
        /// LookupRecord returns one record of the named data set whose key, computed per record by
        /// keyFn, matches the given key, using indexId to identify the key; LookupRecords returns
        /// every matching record.
        /// </summary>
        internal interface ILookupStore<TIndexKey>
        {
            Record LookupRecord(string dataSetName, TIndexKey indexId, Func<Record, Variant> keyFn, Variant key);

            IEnumerable<Record> LookupRecords(string dataSetName, Func<Record, Variant> keyFn, Variant key);
        }

        /// <summary>
        /// Compiles Lookup; an incomplete argument list throws while compiling. The source key is
        /// compiled against the current compile context and unwrapped through Convert. The
        /// destination key and result expressions read the looked-up data set, so they are compiled
        /// lazily with that data's field index and aggregate provider. Evaluation needs a context
        /// with a lookup store, and a miss or a missing store gives null.
        /// </summary>
        private static Eval.EvalFn CompileLookupFn(CompileContext cc, LookupFunctions.Lookup lookup, bool scalar)
        {
            if (!lookup.AllArgumentsSpecified)
            {
                throw new ArgumentOutOfRangeException("lookup", "Invalid arguments list for Lookup function");
            }

            var dataSetName = lookup.DataSetName;
            var sourceKeyFn = Convert(Eval.CompileInternal(cc, lookup.SourceKeyExpression, scalar));
            // Holds the lazily compiled destination key delegate in the first slot and the result
            // delegate in the second. Each is compiled once, from the first destination record
            // seen, and reused afterwards, so all destination records must share the field layout
            // of that first record.
            var funcs = new Eval.EvalFn[2];
            // The context passed here is a one-row context built from the matched record, so the
            // first record of its Data is that match.
            Func<IContext, Variant> valueFn = c => (funcs[1] ?? (funcs[1] = Eval.CompileInternal(new Eval.CompileContext(c.Data.Records.First().FieldNameIndex, c.Data.AggregateDataProvider), lookup.ResultExpression, scalar)))(c);

            return ctx =>
            {
                if (ctx is ILookupContext context && context.LookupStore != null)
                {
                    var sourceKey = sourceKeyFn(ctx);

                    // Each candidate record is wrapped in a one-row context that carries the same
                    // lookup store, so the key expression can itself contain a lookup.
                    Func<Record, Variant> keyFn = r => (funcs[0] ?? (funcs[0] = Convert(Eval.CompileInternal(new Eval.CompileContext(r.FieldNameIndex, ctx.Data.AggregateDataProvider),
                                                                                                             lookup.DestKeyExpression,
                                                                                                             scalar))))(Eval.CreateContext(r, ctx.App, context.LookupStore));
                    // The destination key expression is passed as the index identifier together
                    // with the per-record key function.
                    var rs = context.LookupStore.LookupRecord(dataSetName, lookup.DestKeyExpression, keyFn, sourceKey);
                    if (rs != null)
                    {
                        return valueFn(Eval.CreateContext(rs, ctx.App, context.LookupStore));
                    }
                }

                return Variant.Null;
            };
        }

        /// <summary>
        /// Compiles LookupSet, which takes exactly four arguments: source key, destination key,
        /// result and data set name. The name must be a constant node, read once while compiling.
        /// Unlike Lookup, the keys are not unwrapped through Convert. Every matching record
        /// contributes its result value to an array, so no match gives an empty array, while a
        /// context without a lookup store gives null.
        /// </summary>
        private static Eval.EvalFn CompileLookupSetFn(CompileContext cc, FunctionExpressionInfo expr, bool scalar)
        {
            if (expr.Arguments.Length != 4)
            {
                throw new ArgumentOutOfRangeException("args", "Invalid arguments list for LookupSet function");
            }

            var dataSetName = ((ConstantExpressionInfo)expr.Arguments[3]).Value.ToString();
            var sourceKeyFn = Eval.CompileInternal(cc, expr.Arguments[0], scalar);
            // As in Lookup, the first slot holds the destination key delegate and the second the
            // result delegate, each compiled once on first use from the records then seen.
            var funcs = new Eval.EvalFn[2];
            Func<IContext, Variant> valueFn = c => (funcs[1] ?? (funcs[1] = Eval.CompileInternal(new Eval.CompileContext(c.Data.Records.First().FieldNameIndex, c.Data.AggregateDataProvider), expr.Arguments[2], scalar)))(c);

            return ctx =>
            {
                var context = ctx as ILookupContext;
                if (context == null || context.LookupStore == null)
                {
                    return Variant.Null;
                }

                var sourceKey = sourceKeyFn(ctx);
                Func<Record, Variant> keyFn = r => (funcs[0] ?? (funcs[0] = Eval.CompileInternal(new Eval.CompileContext(r.FieldNameIndex, ctx.Data.AggregateDataProvider), expr.Arguments[1],
                                                                                                 scalar)))(Eval.CreateContext(r, ctx.App, context.LookupStore));
                return Variant.Array(
                    context.LookupStore.LookupRecords(dataSetName, keyFn, sourceKey)
                           .Select(r => valueFn(Eval.CreateContext(r, ctx.App, context.LookupStore)).ToObject()).ToArray()
                );
            };
        }
    }
}
