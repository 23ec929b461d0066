/*
 * Describes one aggregate call through five values: function, value arguments, scope name,
 * Nothing-scope flag and recursion flag. Its properties are set only in the constructor. Equality
 * compares all five, so ==, Equals and GetHashCode treat separately built descriptions of the same
 * call as equal.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Data.DataEngine.Functions2;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    public sealed class AggregateInfo
    {
        internal static AggregateInfo First(ExpressionInfo expr)
        {
            return new AggregateInfo(AggregateFunction.First, new[] { expr });
        }

        internal static AggregateInfo Last(ExpressionInfo expr)
        {
            return new AggregateInfo(AggregateFunction.Last, new[] { expr });
        }

        /// <summary>
        /// ToArray copies the arguments into a new array, and a null scope name becomes empty, so
        /// ScopeName is never null.
        /// </summary>
        internal AggregateInfo(
            AggregateFunction func,
            System.Collections.Generic.IEnumerable<ExpressionInfo> args,
            string scopeName = null,
            bool isNothingScope = false,
            bool isRecursive = false)
        {
            Func = func;
            Arguments = System.Linq.Enumerable.ToArray(args);
            IsNothingScope = isNothingScope;
            ScopeName = scopeName ?? string.Empty;
            IsRecursive = isRecursive;
        }

        public AggregateFunction Func { get; private set; }
        public ExpressionInfo[] Arguments { get; private set; }
        public string ScopeName { get; private set; }
        public bool IsNothingScope { get; private set; }
        public bool IsRecursive { get; private set; }

        /// <summary>
        /// True for an explicit Nothing scope or a named scope, and false when neither was given.
        /// </summary>
        public bool IsScopeSpecified => IsNothingScope || !string.IsNullOrEmpty(ScopeName);

        /// <summary>
        /// Example: Sum over one argument whose Expression is A, with scope G and recursion, gives
        /// =Sum(A,G,Recursive), while a Nothing scope prints ,Nothing instead of a name.
        /// </summary>
        public override string ToString()
        {
            var argString = System.Linq.Enumerable.Select(Arguments, (t) => t.Expression);
            var combinedArgString = string.Join(",", argString);
            var scopeStr = IsScopeSpecified ? IsNothingScope ? ",Nothing" : "," + ScopeName : string.Empty;
            var recStr = IsRecursive ? ",Recursive" : string.Empty;
            return $"={Func.Name()}({combinedArgString}{scopeStr}{recStr})";
        }

        /// <summary>
        /// The casts to object avoid calling the overloaded == recursively. Scope names compare
        /// ordinally and case-sensitively, and the arguments compare through ArrayComparer.ArrEq.
        /// </summary>
        private static bool AreEqual(AggregateInfo a, AggregateInfo b)
        {
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;
            if (a.Func != b.Func)
                return false;
            if (a.IsRecursive != b.IsRecursive)
                return false;
            if (a.IsNothingScope != b.IsNothingScope)
                return false;
            if (!string.Equals(a.ScopeName, b.ScopeName))
                return false;
            return ArrayComparer.ArrEq(a.Arguments, b.Arguments);
        }

        public static bool operator ==(AggregateInfo a, AggregateInfo b) => AreEqual(a, b);

        public static bool operator !=(AggregateInfo a, AggregateInfo b) => !AreEqual(a, b);

        public bool Equals(AggregateInfo peer) => AreEqual(this, peer);

        public override bool Equals(object obj) => obj is AggregateInfo && Equals((AggregateInfo)obj);

        /// <summary>
        /// Combines Func, IsRecursive, the argument count and each argument's hash with XOR,
        /// counting a null argument as 0; the scope fields are left out of the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Func.GetHashCode() ^ (IsRecursive ? 1 : 0) ^ Arguments.Length;
            return Arguments.Aggregate(hash, (a, c) => a ^ (c?.GetHashCode() ?? 0));
        }
    }
}
