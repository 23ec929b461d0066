/*
 * Looks up a public method, constructor, property getter, indexer or field on an object or type by
 * a case-insensitive name and calls it with loosely typed arguments. Invoke and InvokeStatic both
 * lead to InvokeImpl. InvokeImpl gets a TypeDef member table for the type, picks an overload by
 * summing per-argument type-match weights, and fills in optional defaults and packs a params
 * array. It then runs a delegate that ExpressionCompiler builds from an expression tree. The
 * static constructor creates the two delegate producers used by every call, both through
 * MemoizeExtensions.Memoize. Results that are Type become TypeProxy, and Assembly results become
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.Data.ExpressionInfo.Compilation;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
	public static class DynamicDispatch
	{
		static DynamicDispatch()
		{
			// Constructors compile to a delegate that ignores its target argument; every other
			// MethodBase is cast to MethodInfo, so an unexpected MethodBase subtype would fail
			// that cast.
			CompileMethod = MemoizeExtensions.Memoize<MethodBase, Func<object, object[], object>>(method =>
			{
				var ctor = method as ConstructorInfo;

				return ctor != null
					? ExpressionCompiler.CompileConstructor(method.DeclaringType, ctor)
					: ExpressionCompiler.CompileMethod(method.DeclaringType, (MethodInfo)method);
			}, true);

			GetTypeDef = MemoizeExtensions.Memoize<Type, TypeDef>(type => new TypeDef(type), true);
		}

		/// <summary>
		/// A null name becomes the empty string, which TypeDef maps to the type's indexer getters,
		/// so Invoke(null, list, new object[] { 0 }) reads list[0].
		/// </summary>
		public static object Invoke(string methodName, object target, object[] args)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			return InvokeImpl(target.GetType(), methodName ?? string.Empty, target, args ?? EmptyArgs);
		}

		/// <summary>
		/// The target passed on is null, so ResolveMethod accepts only static methods and
		/// constructors; the name ".ctor" creates a new instance.
		/// </summary>
		public static object InvokeStatic(string methodName, Type type, object[] args)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			return InvokeImpl(type, methodName, null, args ?? EmptyArgs);
		}

		private static object InvokeImpl(Type type, string methodName, object target, object[] args)
		{
			// Calls whose target type is System.Type or derives from it (a Type instance's runtime
			// class) always return null, so reflection members are not reachable through dispatch.
			if (typeof(Type).IsAssignableFrom(type))
			{
				return null;
			}

			var typeDef = GetTypeDef(type);
			var methodBases = typeDef.GetMethods(methodName);

			// With no method, property or constructor under the name, a public field is tried, but
			// only for a call without arguments.
			if (methodBases == null || methodBases.Count == 0)
			{
				if (args.Length == 0)
				{
					var fld = typeDef.GetField(methodName);
					if (fld != null)
						return fld(target);
				}

				return null;
			}

			// A null target makes this a static call, which filters out instance methods.
			var method = ResolveMethod(methodBases, args, target == null);

			if (method == null)
			{
				// The arguments fit no overload, but the name is a single non-indexed property.
				// That property is read, and the arguments are then retried against the value's
				// indexer under the empty name. For example, Items(2) becomes Items[2].
				if (methodBases.Count == 1 && IsPropertyGetter(methodBases[0]))
				{
					var prop = InvokeMethod(methodBases[0], target, EmptyArgs);

					if (prop == null)
					{
						return null;
					}

					return InvokeImpl(prop.GetType(), string.Empty, prop, args);
				}

				return null;
			}

			return InvokeMethod(method, target, args);
		}

		private static bool IsPropertyGetter(MethodBase method)
		{
			// Operator methods are also special-named but always have parameters, so this catches
			// property getters in practice.
			return method.IsSpecialName && method.GetParameters().Length == 0;
		}

		private static object InvokeMethod(MethodBase method, object target, object[] args)
		{
			var eval = CompileMethod(method);

			var paramx = method.GetParameters();
			var len = paramx.Length;
			bool hasParams = len > 0 && HasParams(paramx[len - 1]);

			// Missing trailing arguments are filled from consecutive optional parameters, stopping
			// at the first required one or at the params slot. For M(int a, int b = 2, int c = 3)
			// called with [1], defs is 2, and [1, 2, 3] is passed.
			if (args.Length < len)
			{
				int defs = len - args.Length;

				var def = new object[defs];

				int n = 0;
				int pos = args.Length;
				int max = hasParams ? len - 1 : len; // avoid last ParamArray
				while (pos < max)
				{
					var p = paramx[pos];
					if (!p.IsOptional)
						break;

					def[n++] = p.DefaultValue;
					pos++;
				}

				// Trims the unused slots when the fill loop stopped early.
				Array.Resize(ref def, n);
				args = args.Concat(def).ToArray();
			}

			// Every argument from index len - 1 onward is converted to the element type and packed
			// into one typed array. For M(string s, params int[] xs) called with ["a", 1L, 2L],
			// the call receives ["a", int[] { 1, 2 }]. With no trailing arguments, an empty array
			// is passed.
			if (hasParams)
			{
				// convert params to array
				var param = paramx[len - 1];
				var elemType = param.ParameterType.GetElementType();

				var arr = args.Skip(len - 1).Select(v => TypeConversion.ToType(v, elemType)).ToArray();
				var objArr = Array.CreateInstance(elemType, arr.Length);
				Array.Copy(arr, objArr, arr.Length);

				args = args.Take(len - 1).Concat(new Array[] { objArr }).ToArray();
			}

			// The compiled delegate reads exactly one args entry per parameter, so the
			// default-filling and packing above must come first.
			var result = eval(target, args);

			// for result
			var type = result as Type;
			// A returned Type is exposed only through TypeProxy's names. A TypeProxy type itself
			// is reported as System.Type.
			if (type != null)
			{
				if (type == typeof(TypeProxy))
					return new TypeProxy(typeof(Type));
				else
					return new TypeProxy(type);
			}

			if (result is Assembly)
				return null;

			return result;
		}

		private static MethodBase ResolveMethod(IEnumerable<MethodBase> methods, object[] args, bool isStatic)
		{
			// Starting at zero (NoMatch) means a method is chosen only if at least one candidate
			// matches.
			MethodBase best = null;
			int bestWeight = 0;
			// The weight reached when every argument matches its parameter type exactly; with no
			// arguments it is 0, so no early return happens.
			var exactWeight = Arg * args.Length;

			foreach (var method in methods)
			{
				// Static calls accept only static methods and constructors, and instance calls
				// accept only instance methods.
				if (isStatic != (method.IsStatic || method is ConstructorInfo))
					continue;

				var weight = GetWeight(method, args);
				if (weight == NoMatch)
					continue;

				if (weight == exactWeight)
				{
					// An exact non-params overload wins at once. An exact params overload is only
					// remembered, so a later exact non-params overload can still replace it.
					if (!HasParams(method))
						return method;

					best = method;
					bestWeight = weight;
				}
				else if (weight > bestWeight)
				{
					best = method;
					bestWeight = weight;
				}
			}

			return best;
		}

		private static int GetWeight(MethodBase method, object[] args)
		{
			var paramx = method.GetParameters();
			var len = paramx.Length;
			bool hasOptionalParams = len > 0 && HasOptionalParams(paramx);
			// Too few arguments can match only if some parameter is optional.
			if (args.Length < len && !hasOptionalParams)
				return NoMatch;

			if (len == 0)
			{
				// A parameterless method matches only an empty argument list and then scores Arg.
				return args.Length == 0 ? Arg : NoMatch;
			}

			// note we also considers functions with optioanl **and** ParamArray parameters
			bool hasParams = len > 0 && HasParams(paramx[len - 1]);
			// Surplus arguments are allowed only when the last parameter is a params array.
			if (args.Length > len && !hasParams)
				return NoMatch;

			// For params methods this is the array's element type; otherwise it is the last
			// parameter's own type, and it is only used at that last position.
			var elemType = hasParams ? paramx[len - 1].ParameterType.GetElementType() : paramx[len - 1].ParameterType;
			var sumWeight = 0;

			int argIdx;
			for (argIdx = 0; argIdx < args.Length; argIdx++)
			{
				// Arguments at or past the last parameter are scored against elemType, one by one.
				var paramType = argIdx >= len - 1 ? elemType : paramx[argIdx].ParameterType;
				var arg = args[argIdx];
				var argType = arg != null ? arg.GetType() : null;

				// A single unmatched argument rejects the whole method.
				var weight = MatchTypes(paramType, argType);
				if (weight == NoMatch)
					return NoMatch;

				sumWeight += weight;
			}

			if (hasOptionalParams && argIdx < len)
			{
				// all **extra** parameters ** after all the args ** should either be optional or ParamArray
				for (; argIdx < len; argIdx++)
				{
					// Each parameter left without an argument must be optional or the params slot,
					// and it scores a full Arg. For M(int a, string b = "x") with [1], the weight
					// is 5 + 5 = 10.
					if (paramx[argIdx].IsOptional || (hasParams && argIdx == len - 1))
					{
						sumWeight += Arg;
					}
					else
						return NoMatch;
				}
			}

			return sumWeight;
		}

		private static int MatchTypes(Type paramType, Type argType)
		{
			// A ref or out parameter is matched by its underlying type.
			if (paramType.IsByRef)
				paramType = paramType.GetElementType();

			if (paramType == argType)
				return Arg;

			// A null argument can bind to any reference or nullable type but never to another value type.
			if (argType == null)
				return paramType.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(paramType) == null ? NoMatch : AssignableMatch;

			// A subclass or interface implementation scores 4, one less than an exact match.
			if (paramType.GetTypeInfo().IsAssignableFrom(argType))
				return AssignableMatch;

			// Other pairs are scored on convertibility. An int argument for a long parameter
			// scores 3, a double for an int scores 2, and an int for a string scores 1.
			return MatchConvertibleTypes(argType, paramType);
		}

		public static bool IsPrimitive(Type type)
		{
			// Counts DateTime and String as primitive but not Object, DBNull or Empty; this
			// decides string convertibility in MatchConvertibleTypes.
			var code = Type.GetTypeCode(type);
			switch (code)
			{
				case TypeCode.Boolean:
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.String:
					return true;
			}

			return false;
		}

		private static bool IsNumeric(Type type)
		{
			// Char and Boolean are left out, so they never count as explicit numeric conversions.
			var code = Type.GetTypeCode(type);
			switch (code)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
			}

			return false;
		}

		private static int MatchConvertibleTypes(Type from, Type to)
		{
			HashSet<Type> froms;
			// The C# implicit numeric conversions are checked first, as they score highest among
			// conversions.
			if (ImplicitConvertions.TryGetValue(to, out froms))
			{
				if (froms.Contains(from))
					return ImplicitConvertableMatch;
			}

			if (IsNumeric(from))
			{
				if (IsNumeric(to))
					return ExplicitConvertableMatch;
			}

			// Enums, char arrays and primitives can become strings, as can any type with a cast
			// operator to string.
			if (to == typeof(string))
			{
				if (from.GetTypeInfo().IsEnum)
					return ConvertibleMatch;

				if (from == typeof(char[]))
					return ConvertibleMatch;

				if (IsPrimitive(from))
					return ConvertibleMatch;

				if (HasCastOp(from, to))
					return ConvertibleMatch;

				return NoMatch;
			}

			if (from == typeof(string))
			{
				if (to == typeof(char[]))
					return ConvertibleMatch;

				// A nullable target is judged by its underlying type, so "5" can bind to an int?
				// parameter.
				var toType = Nullable.GetUnderlyingType(to) ?? to;
				if (IsPrimitive(toType) || toType.GetTypeInfo().IsEnum)
					return ConvertibleMatch;

				if (HasCastOp(from, to))
					return ConvertibleMatch;

				return NoMatch;
			}

			if (HasCastOp(from, to))
				return ConvertibleMatch;

			return NoMatch;
		}

		private static bool HasCastOp(Type from, Type to)
		{
			// Only operators declared on the source type are seen, and the return type must equal
			// the target exactly.
			return from.GetTypeInfo().GetMethods(BindingFlags.Static | BindingFlags.Public)
				.Any(m =>
					m.ReturnType == to
					&& (m.Name == "op_Implicit" || m.Name == "op_Explicit"));
		}

		private static bool HasParams(MethodBase m)
		{
			var ps = m.GetParameters();
			return ps.Length > 0 && HasParams(ps[ps.Length - 1]);
		}

		private static bool HasParams(ParameterInfo p)
		{
			// The inherit flag also finds the attribute on overrides.
			return p.IsDefined(typeof(ParamArrayAttribute), true);
		}

		private static bool HasOptionalParams(ParameterInfo[] parameters)
		{
			// Returns true if any parameter is optional, not only the last one.
			for (var i = parameters.Length - 1; i >= 0; i--)
			{
				if (parameters[i].IsOptional)
					return true;
			}

			return false;
		}

		private readonly static object[] EmptyArgs = new object[0];

		private static readonly Func<MethodBase, Func<object, object[], object>> CompileMethod;
		private static readonly Func<Type, TypeDef> GetTypeDef;

		/// <summary>
		/// Higher weights mean better matches, and a method's weight is the sum over its arguments.
		/// Arg is the highest per-argument score, which is why an exact call sums to Arg times the
		/// argument count.
		/// </summary>
		private const int NoMatch = 0;
		private const int ConvertibleMatch = 1;
		private const int ExplicitConvertableMatch = 2;
		private const int ImplicitConvertableMatch = 3;
		private const int AssignableMatch = 4;
		private const int Arg = 5;

		#region conversion operators

		/// <summary>
		/// Pairs a target type with the source types that convert to it implicitly.
		/// </summary>
		private static KeyValuePair<Type, HashSet<Type>> C(Type to, params Type[] from)
		{
			return new KeyValuePair<Type, HashSet<Type>>(to, new HashSet<Type>(from));
		}

		/// <summary>
		/// Keyed by target type; each set holds the source types with a C# implicit numeric
		/// conversion to that target.
		/// </summary>
		private static readonly Dictionary<Type, HashSet<Type>> ImplicitConvertions =
			new KeyValuePair<Type, HashSet<Type>>[]
			{
			    C(typeof(Int16), typeof(SByte), typeof(Byte)),
			    C(typeof(UInt16), typeof(Byte), typeof(char)),
			    C(typeof(Int32), typeof(SByte), typeof(Byte), typeof(Int16), typeof(UInt16), typeof(char)),
			    C(typeof(UInt32), typeof(Byte), typeof(UInt16), typeof(char)),
			    C(typeof(Int64), typeof(SByte), typeof(Byte), typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(char)),
			    C(typeof(UInt64), typeof(Byte), typeof(UInt16), typeof(UInt32), typeof(char)),
			    C(typeof(float), typeof(SByte), typeof(Byte), typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(Int64), typeof(UInt64), typeof(char)),
			    C(typeof(double), typeof(SByte), typeof(Byte), typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(Int64), typeof(UInt64), typeof(char), typeof(float)),
			    C(typeof(decimal), typeof(SByte), typeof(Byte), typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(Int64), typeof(UInt64), typeof(char))
			}.ToDictionary(t => t.Key, t => t.Value);

		#endregion

		private class Lazy
		{
			/// <summary>
			/// Lets the element type be inferred from the initializer; passing true creates a
			/// System.Lazy in ExecutionAndPublication mode.
			/// </summary>
			public static System.Lazy<T> New<T>(Func<T> initializer, bool threadSafe = false)
			{
				return new System.Lazy<T>(initializer, threadSafe);
			}
		}

		/// <summary>
		/// Gives the caller only the name, full name and namespace of a type. Equality and hashing
		/// follow the wrapped Type, so two proxies for one type compare equal.
		/// </summary>
		private sealed class TypeProxy
		{
			private readonly Type _type;

			public TypeProxy(Type type)
			{
				_type = type;
			}

			public string Name { get { return _type.Name; } }
			public string Fullname { get { return _type.FullName; } }
			public string Namespace { get { return _type.Namespace; } }

			public override bool Equals(object obj)
			{
				var that = obj as TypeProxy;
				return that != null && _type == that._type;
			}

			public override string ToString()
			{
				return _type.ToString();
			}

			public override int GetHashCode()
			{
				return _type.GetHashCode();
			}
		}

		/// <summary>
		/// Builds a type's method and field tables on first use; both use case-insensitive names.
		/// </summary>
		private class TypeDef
		{
			public Type Type { get; private set; }

			public TypeDef(Type type)
			{
				Type = type;
				_methods = Lazy.New(GetAllMethods, true);
				_fields = Lazy.New(GetAllFields, true);
			}

			private IDictionary<string, IList<MethodBase>> GetAllMethods()
			{
				var methods = new Dictionary<string, IList<MethodBase>>(StringComparer.OrdinalIgnoreCase);

				IList<MethodBase> bases;
				// Public instance and static methods are grouped under their names, so overloads
				// share one list, and property getters appear here as get_ names too.
				foreach (var meth in Type.GetMethods())
				{
					if (!methods.TryGetValue(meth.Name, out bases))
					{
						bases = new List<MethodBase>();
						methods.Add(meth.Name, bases);
					}

					bases.Add(meth);
				}

				var gets = new List<MethodBase>();
				foreach (var prop in Type.GetProperties().Where(p => p.CanRead))
				{
					var getMethod = prop.GetGetMethod();
					// Indexed getters are collected separately and are not added under their own
					// names.
					if (prop.GetIndexParameters().Length != 0)
					{
						gets.Add(getMethod);
						continue;
					}

					// A property whose name duplicates an existing method name or another
					// property name is skipped.
					if (!methods.ContainsKey(prop.Name))
						methods.Add(prop.Name, new[] { getMethod });
				}

				// add special indexer and Properties
				if (gets.Count > 0)
				{
					// Indexer getters are reachable under the empty name and also under "Item" and
					// "Properties" when those names are free.
					methods.Add(string.Empty, gets);

					if (!methods.ContainsKey("Item"))
						methods.Add("Item", gets);

					if (!methods.ContainsKey("Properties"))
						methods.Add("Properties", gets);
				}

				if (Type != typeof(void))
				{
					// Public constructors are stored under ".ctor" for InvokeStatic.
					var methodBases = Type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Cast<MethodBase>().ToArray();
					if (methodBases.Length > 0)
					{
						var ctor = ".ctor";
						methods.Add(ctor, methodBases);
					}
				}

				return methods;
			}

			private IDictionary<string, Func<object, object>> GetAllFields()
			{
				var fields = new Dictionary<string, Func<object, object>>(StringComparer.OrdinalIgnoreCase);
				foreach (var fld in Type.GetFields())
				{
					// Each public field gets a compiled getter; static fields ignore the target
					// passed to it.
					fields.Add(fld.Name, ExpressionCompiler.CompileGetter(Type, fld));
				}

				return fields;
			}

			static readonly MethodInfo[] EmptyMethods = new MethodInfo[0];

			private readonly Lazy<IDictionary<string, IList<MethodBase>>> _methods;
			private readonly Lazy<IDictionary<string, Func<object, object>>> _fields;

			public IList<MethodBase> GetMethods(string name)
			{
				IList<MethodBase> list;
				var methods = _methods.Value;
				if (!methods.TryGetValue(name, out list))
				{
					// An unknown name is retried with the "get_" prefix. The empty list returned
					// when that fails is treated by InvokeImpl as no such member.
					if (!methods.TryGetValue("get_" + name, out list))
					{
						return EmptyMethods;
					}

					return list;
				}

				return list;
			}

			public Func<object, object> GetField(string name)
			{
				Func<object, object> getter;
				// Returns null when the name has no field.
				_fields.Value.TryGetValue(name, out getter);
				return getter;
			}
		}
	}
}


namespace GrapeCity.Data.ExpressionInfo.Compilation
{
	internal static class ExpressionCompiler
	{
		public static Func<object, object> CompileGetter(Type type, PropertyInfo property)
		{
			// For a static getter the target is ignored, and for an instance getter it is cast to
			// type.
			var target = Expression.Parameter(typeof(object), "target");
			// target is null for static property or field
			return Expression.Lambda<Func<object, object>>(
				Expression.Convert(
					Expression.Property(
						property.GetGetMethod().IsStatic ? null : Expression.Convert(target, type),
						property),
					typeof(object)), target)
				.Compile();
		}

		public static Func<object, object> CompileGetter(Type type, FieldInfo field)
		{
			var target = Expression.Parameter(typeof(object), "target");
			return Expression.Lambda<Func<object, object>>(
				Expression.Convert(
					Expression.Field(
						// target is null for static property or field
						field.IsStatic ? null : Expression.Convert(target, type),
						field),
					typeof(object)), target)
				.Compile();
		}

		/// <summary>
		/// The delegate casts target to the declaring type, reads args[i] for each parameter and
		/// converts it with TypeConversion.MakeExpression, so args must hold at least one entry per
		/// parameter.
		/// </summary>
		public static Func<object, object[], object> CompileMethod(Type type, MethodInfo method)
		{
			var target = Expression.Parameter(typeof(object), "target");
			var args = Expression.Parameter(typeof(object[]), "args");
			// target is null for static methods

			var self = method.IsStatic ? null : Expression.Convert(target, type);
			var pars = method.GetParameters().Select((p, i) => TypeConversion.MakeExpression(Expression.ArrayIndex(args, Expression.Constant(i)), p.ParameterType));
			var call = Expression.Call(self, method, pars);

			// A void method is wrapped so the delegate still returns an object, always null.
			if (method.ReturnType == typeof(void))
			{
				var eval = Expression.Lambda<Action<object, object[]>>(call, target, args).Compile();
				return (o, v) => { eval(o, v); return null; };
			}

			return Expression.Lambda<Func<object, object[], object>>(Expression.Convert(call, typeof(object)), target, args)
				.Compile();
		}

		/// <summary>
		/// The target parameter only keeps the delegate shape that CompileMethod uses and is never
		/// read.
		/// </summary>
		public static Func<object, object[], object> CompileConstructor(Type type, ConstructorInfo method)
		{
			ParameterExpression target = Expression.Parameter(typeof(object), "target");
			ParameterExpression args = Expression.Parameter(typeof(object[]), "args");
			var pars = method.GetParameters().Select((p, i) => TypeConversion.MakeExpression(Expression.ArrayIndex(args, Expression.Constant(i)), p.ParameterType));
			return Expression.Lambda<Func<object, object[], object>>(
				Expression.Convert(
					Expression.New(method, pars),
					typeof(object)),
				target, args)
				.Compile();
		}
	}
}
