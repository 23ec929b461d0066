using System;
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// The selectors with which FunctionLookup builds its tables of constants and functions, each
	/// cached in a field on first use. Written from its callers, under the names they use.
	/// </summary>
	internal sealed class AggregateSelectors
	{
		public static readonly AggregateSelectors Instance11 = new AggregateSelectors();

		public static Func<AggregateFunction, KeyValuePair<string, object>> ToNamedAggregate;

		public static Func<KeyValuePair<string, object>, string> PairKeySelector;

		public static Func<KeyValuePair<string, object>, object> PairValueSelector;

		public static Func<FieldInfo, bool> LiteralFieldFilter;

		public static Func<FieldInfo, KeyValuePair<string, object>> FieldPairSelector;

		public static Func<MethodInfo, string> MethodNameSelector;

		/// <summary>
		/// An aggregate function is a constant under its name, e.g. "Sum" gives AggregateFunction.Sum.
		/// </summary>
		public KeyValuePair<string, object> CreateAggregatePair(AggregateFunction function) => new KeyValuePair<string, object>(function.Name(), function);

		public string GetPairKey(KeyValuePair<string, object> pair) => pair.Key;

		public object GetPairValue(KeyValuePair<string, object> pair) => pair.Value;

		public bool IsLiteralField(FieldInfo field) => field.IsLiteral;

		public KeyValuePair<string, object> CreateFieldPair(FieldInfo field) => new KeyValuePair<string, object>(field.Name, field.GetValue(null));

		public string GetMethodName(MethodInfo method) => method.Name;
	}
}
