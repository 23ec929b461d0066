/*
 * Builds case-insensitive, name-keyed tables that an expression evaluator uses to resolve
 * constants, static properties and static functions. The constructor fills the constants table
 * once, from public static fields of Constants and Math plus the aggregate functions. It then
 * registers the methods and properties of several helper types in a fixed order. If a name is
 * already registered, it is skipped, so the earliest registration wins. GetProperty and Invoke
 * only read these tables. FindNoArgumentsFunction is static and separate from the tables: it maps
 * a few fixed names straight to delegates that return a Variant.
 */
namespace GrapeCity.Data.DataEngine.Functions2
{
    using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;
    using GrapeCity.Enterprise.Data.VisualBasicReplacement;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    internal partial class FunctionLookup
    {
        /// <summary>
        /// Built once in the constructor with an ordinal, case-insensitive comparer. ToDictionary
        /// throws if two source pairs share a name, ignoring case.
        /// </summary>
        private readonly IDictionary<string, object> constants;
        /// <summary>
        /// Holds only static properties, each stored together with a function entry of the same
        /// name.
        /// </summary>
        private readonly IDictionary<string, Func<object>> propertyGetters = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// One delegate per method or property name. All overloads of a method share the single
        /// entry made for their name.
        /// </summary>
        private readonly IDictionary<string, Func<object[], object>> functions = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

        private FunctionLookup()
        {
            // Concatenates the field pairs of both types and the aggregate pairs into one
            // sequence, then keys it by name and value through the cached selectors.
            this.constants = ConcatSequences<KeyValuePair<string, object>>(new IEnumerable<KeyValuePair<string, object>>[] {
                GetPublicStaticFields(typeof(Constants)),
                GetPublicStaticFields(typeof(Math)),
                AggregateFunctions.All.Select(AggregateSelectors.ToNamedAggregate ?? (AggregateSelectors.ToNamedAggregate = AggregateSelectors.Instance11.CreateAggregatePair))
            }).ToDictionary<KeyValuePair<string, object>, string, object>(AggregateSelectors.PairKeySelector ?? (AggregateSelectors.PairKeySelector = AggregateSelectors.Instance11.GetPairKey), AggregateSelectors.PairValueSelector ?? (AggregateSelectors.PairValueSelector = AggregateSelectors.Instance11.GetPairValue), StringComparer.OrdinalIgnoreCase);
            // An empty names array means no filtering, so every public static method of the type
            // is registered. Types listed earlier win any name clash.
            RegisterType(typeof(Strings), new string[0]);
            RegisterType(typeof(Conversion), new string[0]);
            RegisterType(typeof(DateAndTime), new string[0]);
            RegisterType(typeof(Information), new string[0]);
            RegisterType(typeof(Interaction), new string[0]);
            RegisterType(typeof(Math), new string[0]);
            RegisterType(typeof(Convert), new string[0]);
        }

        /// <summary>
        /// Takes the public static fields that pass LiteralFieldFilter and turns each one into a
        /// pair with FieldPairSelector.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> GetPublicStaticFields(Type type) => 
            type.GetTypeInfo().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(AggregateSelectors.LiteralFieldFilter ?? (AggregateSelectors.LiteralFieldFilter = AggregateSelectors.Instance11.IsLiteralField))
                .Select(AggregateSelectors.FieldPairSelector ?? (AggregateSelectors.FieldPairSelector = AggregateSelectors.Instance11.CreateFieldPair));

        /// <summary>
        /// Constants take precedence over property getters. An unknown name returns null, the same
        /// result as a property whose value is null.
        /// </summary>
        public object GetProperty(string name)
        {
            object value;
            if (!this.constants.TryGetValue(name, out value))
            {
                Func<object> func;
                return (!this.propertyGetters.TryGetValue(name, out func) ? null : func());
            }
            return value;
        }

        /// <summary>
        /// Checks only the functions table, which also contains every registered property name.
        /// </summary>
        public bool IsFunctionDefined(string name) => 
            this.functions.ContainsKey(name);

        /// <summary>
        /// Passes args unchanged to the delegate registered for the name. An unknown name returns
        /// null instead of throwing.
        /// </summary>
        public object Invoke(string name, object[] args)
        {
            Func<object[], object> function;
            return (!this.functions.TryGetValue(name, out function) ? null : function(args));
        }

        private void RegisterType(Type type, params string[] names)
        {
            var filter = new MethodNameFilter
            { 
                names = names,
                type = type
            };
            IEnumerable<MethodInfo> methods = filter.type.GetTypeInfo().GetMethods(BindingFlags.Public | BindingFlags.Static).AsEnumerable<MethodInfo>();
            // A null or empty names array skips the MatchesMethodName filter.
            if (filter.names != null && filter.names.Length > 0)
            {
                methods = (from p in methods
                    where filter.MatchesMethodName(p)
                    select p);
            }
            // Grouping by method name means a type's overloads produce one invoker, which keeps
            // the filter and the name.
            foreach (IGrouping<string, MethodInfo> group in methods.GroupBy(AggregateSelectors.MethodNameSelector ?? (AggregateSelectors.MethodNameSelector = AggregateSelectors.Instance11.GetMethodName)))
            {
                var invoker = new StaticInvoker
                { 
                    Filter2 = filter,
                    name = group.Key
                };
                // A name already taken by an earlier type, or by an earlier group, is left as it
                // is.
                if (!this.functions.ContainsKey(invoker.name))
                {
                    this.functions.Add(invoker.name, new Func<object[], object>(invoker.InvokeTarget));
                }
            }
            // Properties are checked against the same functions table. A property whose name
            // matches a method is therefore added to neither table.
            foreach (PropertyInfo property in filter.type.GetTypeInfo().GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var wrapper = new NullaryFunctionWrapper();
                string propertyName = property.Name;
                if (!this.functions.ContainsKey(propertyName))
                {
                    // The getter is compiled only when the name is actually added, so skipped
                    // properties cost nothing.
                    wrapper.Callback = CompilePropertyGetter(filter.type, property);
                    this.functions.Add(propertyName, new Func<object[], object>(wrapper.InvokeWithArguments));
                    this.propertyGetters.Add(propertyName, new Func<object>(wrapper.InvokeWithoutArguments));
                }
            }
        }

        /// <summary>
        /// Compiles the expression (object target) =&gt; (object)property. For a static getter the
        /// instance expression is null and target is ignored. Otherwise target is cast to type
        /// first. The Convert to object boxes value-type results.
        /// </summary>
        private static Func<object, object> CompilePropertyGetter(Type type, PropertyInfo property)
        {
            ParameterExpression target = Expression.Parameter(typeof(object), "target");
            return Expression.Lambda<Func<object, object>>(Expression.Convert(Expression.Property(property.GetGetMethod().IsStatic ? null : Expression.Convert(target, type), property), typeof(object)), new ParameterExpression[] { target }).Compile();
        }

        /// <summary>
        /// Flattens the sequences in order, skipping null ones. SelectMany with an identity
        /// collection selector and a result selector that returns the element yields every item
        /// unchanged.
        /// </summary>
        private static IEnumerable<T0> ConcatSequences<T0>(params IEnumerable<T0>[] sequences) => 
            (from p in sequences
                where p != null
                select p).SelectMany<IEnumerable<T0>, T0, T0>(EnumerableSelectors<T0>.IdentitySequence ?? (EnumerableSelectors<T0>.IdentitySequence = ((Func<IEnumerable<T0>, IEnumerable<T0>>)(p => p))), EnumerableSelectors<T0>.SecondArgumentSelector ?? (EnumerableSelectors<T0>.SecondArgumentSelector = delegate (IEnumerable<T0> a, T0 b) {
                return b;
            }));

        /// <summary>
        /// Compares names after ToUpperInvariant, so fn must not be null. For example,
        /// "dateandtime.now" becomes "DATEANDTIME.NOW" and returns DateFunctions.Now. Each function
        /// accepts either the qualified name or the bare one. Any other name returns null.
        /// </summary>
        public static Func<Variant> FindNoArgumentsFunction(string fn)
        {
            string upper;
            if (((upper = fn.ToUpperInvariant()) != null) && (string.Equals(upper, "VBMATH.RND") || string.Equals(upper, "RND")))
            {
                return new Func<Variant>(MathFunctions2.Rnd);
            }
            if ((upper != null) && (string.Equals(upper, "DATEANDTIME.NOW") || string.Equals(upper, "NOW")))
            {
                return new Func<Variant>(DateFunctions.Now);
            }
            if ((upper != null) && (string.Equals(upper, "DATEANDTIME.DATESTRING") || string.Equals(upper, "DATESTRING")))
            {
                return new Func<Variant>(DateFunctions.DateString);
            }
            if ((upper != null) && (string.Equals(upper, "DATEANDTIME.TIMEOFDAY") || string.Equals(upper, "TIMEOFDAY")))
            {
                return new Func<Variant>(DateFunctions.TimeOfDay);
            }
            if ((upper != null) && (string.Equals(upper, "DATEANDTIME.TIMER") || string.Equals(upper, "TIMER")))
            {
                return new Func<Variant>(DateFunctions.Timer);
            }
            if ((upper != null) && (string.Equals(upper, "DATEANDTIME.TIMESTRING") || string.Equals(upper, "TIMESTRING")))
            {
                return new Func<Variant>(DateFunctions.TimeString);
            }
            return null;
        }
    }
}
