using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace CalroRenamics.JaldaFen.DDExpression
{
	/// <summary>
	/// The stack machine behind <see cref="Expression"/>. The parser pushes a postfix program
	/// (operands first, then what uses them); <see cref="Execute"/> runs it against the "this"
	/// object and the named items and returns the value left on the stack. A failure is returned
	/// as the Exception object rather than thrown; Expression.Execute rethrows it.
	/// </summary>
	internal sealed class Evaluator
	{
		/// <summary>Looks up a named value that is not among the named items given to Execute.</summary>
		internal delegate void NamedValueHandler(string name, out object result);

		private enum Kind
		{
			Value,
			Op,
			TypeName,
			NamedItem,
			GetMember,
			Invoke,
			ArrayAccess,
			Cast,
			TypeOf,
			CreateObject
		}

		private struct Instruction
		{
			public Kind Kind;
			public Opcodes Op;
			public object Operand;
			public int Count;
		}

		/// <summary>
		/// A class named in the expression, as the target of a static member or call, or as the
		/// right side of "is" and "as"; typeof(...) gives a plain Type value instead.
		/// </summary>
		private sealed class TypeReference
		{
			public readonly Type Type;

			public TypeReference(Type type)
			{
				Type = type;
			}
		}

		private readonly ArrayList program = new ArrayList();
		private readonly ArrayList parameters = new ArrayList();

		/// <summary>
		/// Raised during Execute for a named item that is not among the names given to it.
		/// </summary>
		internal event NamedValueHandler GetNamedValue;

		/// <summary>
		/// The names of the named items the expression reads, in the order they were pushed (a
		/// name read twice is listed twice).
		/// </summary>
		internal ArrayList Params
		{
			get { return parameters; }
		}

		#region Building the program

		internal void PushValue(object value)
		{
			Add(Kind.Value, value, 0);
		}

		internal void PushOp(Opcodes op)
		{
			program.Add(new Instruction { Kind = Kind.Op, Op = op });
		}

		/// <summary>A built-in type keyword (int, string, ...) used as the target of a static member.</summary>
		internal void PushTypeName(Type type)
		{
			Add(Kind.TypeName, type, 0);
		}

		/// <summary>A class found by name, used as the target of a static member or by "is" and "as".</summary>
		internal void PushClassName(Type type)
		{
			Add(Kind.TypeName, type, 0);
		}

		internal void PushNamedItem(string name)
		{
			parameters.Add(name);
			Add(Kind.NamedItem, name, 0);
		}

		/// <summary>Reads a property or field of the value on top of the stack.</summary>
		internal void PushGetMember(string name)
		{
			Add(Kind.GetMember, name, 0);
		}

		/// <summary>
		/// Calls <paramref name="methodName"/> with the <paramref name="argCount"/> values on top of
		/// the stack; the value below them is the target. With nothing below them the method is
		/// called on the "this" object.
		/// </summary>
		internal void PushInvoke(string methodName, int argCount)
		{
			Add(Kind.Invoke, methodName, argCount);
		}

		/// <summary>
		/// Indexes the value below the <paramref name="indexCount"/> values on top of the stack with
		/// them: the parser resolves the indexed name before it pushes the indexes.
		/// </summary>
		internal void PushArrayAccess(int indexCount)
		{
			Add(Kind.ArrayAccess, null, indexCount);
		}

		internal void PushCast(Type targetType)
		{
			Add(Kind.Cast, targetType, 0);
		}

		internal void PushTypeOf(Type type)
		{
			Add(Kind.TypeOf, type, 0);
		}

		/// <summary>
		/// Creates an object of the Type on top of the stack from the <paramref name="argCount"/>
		/// values below it.
		/// </summary>
		internal void PushCreateObject(int argCount)
		{
			Add(Kind.CreateObject, null, argCount);
		}

		private void Add(Kind kind, object operand, int count)
		{
			program.Add(new Instruction { Kind = kind, Operand = operand, Count = count });
		}

		#endregion

		/// <summary>
		/// Runs the program. <paramref name="namedItems"/> and <paramref name="namedValues"/> are
		/// parallel lists (either may be null); a name missing from them is asked of
		/// <see cref="GetNamedValue"/>. Returns the value on top of the stack at the end, or the
		/// exception that stopped the run.
		/// </summary>
		internal object Execute(object thisObject, ArrayList namedItems, ArrayList namedValues)
		{
			var stack = new Stack();
			try
			{
				foreach (Instruction instruction in program)
				{
					Step(instruction, stack, thisObject, namedItems, namedValues);
				}
				if (stack.Count == 0)
				{
					return null;
				}
				object result = stack.Pop();
				var type = result as TypeReference;
				return type != null ? type.Type : result;
			}
			catch (TargetInvocationException ex)
			{
				return ex.InnerException ?? ex;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		private void Step(Instruction instruction, Stack stack, object thisObject, ArrayList namedItems, ArrayList namedValues)
		{
			switch (instruction.Kind)
			{
				case Kind.Value:
				case Kind.TypeOf:
					stack.Push(instruction.Operand);
					break;

				case Kind.TypeName:
					stack.Push(new TypeReference((Type)instruction.Operand));
					break;

				case Kind.NamedItem:
					stack.Push(GetNamedItem((string)instruction.Operand, namedItems, namedValues));
					break;

				case Kind.GetMember:
					stack.Push(GetMember(stack.Pop(), (string)instruction.Operand));
					break;

				case Kind.Invoke:
				{
					object[] args = PopArgs(stack, instruction.Count);
					object target = stack.Count > 0 ? stack.Pop() : thisObject;
					stack.Push(Invoke(target, (string)instruction.Operand, args));
					break;
				}

				case Kind.ArrayAccess:
				{
					object[] indexes = PopArgs(stack, instruction.Count);
					stack.Push(GetElement(Value(stack.Pop()), indexes));
					break;
				}

				case Kind.Cast:
					stack.Push(Cast(Value(stack.Pop()), (Type)instruction.Operand));
					break;

				case Kind.CreateObject:
				{
					Type type = AsType(stack.Pop());
					object[] args = PopArgs(stack, instruction.Count);
					stack.Push(Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.CreateInstance, Type.DefaultBinder, args, CultureInfo.InvariantCulture));
					break;
				}

				case Kind.Op:
					ExecuteOp(instruction.Op, stack, thisObject);
					break;
			}
		}

		private void ExecuteOp(Opcodes op, Stack stack, object thisObject)
		{
			switch (op)
			{
				case Opcodes.This:
					stack.Push(thisObject);
					return;

				case Opcodes.IfTrue:
				{
					object whenFalse = Value(stack.Pop());
					object whenTrue = Value(stack.Pop());
					stack.Push(Convert.ToBoolean(Value(stack.Pop()), CultureInfo.InvariantCulture) ? whenTrue : whenFalse);
					return;
				}

				case Opcodes.ReverseSign:
					stack.Push(Negate(Value(stack.Pop())));
					return;

				case Opcodes.BitwiseComplement:
					stack.Push(Complement(Value(stack.Pop())));
					return;

				case Opcodes.Cond_Not:
					stack.Push(!Convert.ToBoolean(Value(stack.Pop()), CultureInfo.InvariantCulture));
					return;

				case Opcodes.Dereference:
					throw new NotSupportedException("Pointer dereference is not supported in expressions.");

				case Opcodes.Is:
				case Opcodes.As:
				{
					Type type = AsType(stack.Pop());
					object value = Value(stack.Pop());
					bool isInstance = value != null && type.IsInstanceOfType(value);
					stack.Push(op == Opcodes.Is ? (object)isInstance : (isInstance ? value : null));
					return;
				}
			}

			object right = Value(stack.Pop());
			object left = Value(stack.Pop());
			stack.Push(Binary(op, left, right));
		}

		#region Names and members

		private object GetNamedItem(string name, ArrayList namedItems, ArrayList namedValues)
		{
			int index = namedItems != null ? namedItems.IndexOf(name) : -1;
			if (index >= 0 && namedValues != null && index < namedValues.Count)
			{
				return namedValues[index];
			}
			NamedValueHandler handler = GetNamedValue;
			if (handler == null)
			{
				throw new MissingMemberException(string.Format(CultureInfo.InvariantCulture, "Unknown name '{0}'.", name));
			}
			handler(name, out object result);
			return result;
		}

		private static object GetMember(object target, string name)
		{
			var typeReference = target as TypeReference;
			if (typeReference == null && target == null)
			{
				throw new NullReferenceException(string.Format(CultureInfo.InvariantCulture, "Cannot read '{0}' of null.", name));
			}
			Type type = typeReference != null ? typeReference.Type : target.GetType();
			BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (typeReference != null ? BindingFlags.Static : BindingFlags.Instance);
			object instance = typeReference != null ? null : target;

			PropertyInfo property = type.GetProperty(name, flags, null, null, Type.EmptyTypes, null);
			if (property != null)
			{
				return property.GetValue(instance, null);
			}
			FieldInfo field = type.GetField(name, flags);
			if (field != null)
			{
				return field.GetValue(instance);
			}
			if (typeReference != null)
			{
				Type nested = type.GetNestedType(name, BindingFlags.Public);
				if (nested != null)
				{
					return new TypeReference(nested);
				}
			}
			throw new MissingMemberException(type.FullName, name);
		}

		private static object Invoke(object target, string methodName, object[] args)
		{
			var typeReference = target as TypeReference;
			if (typeReference != null)
			{
				return typeReference.Type.InvokeMember(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod, Type.DefaultBinder, null, args, CultureInfo.InvariantCulture);
			}
			if (target == null)
			{
				throw new NullReferenceException(string.Format(CultureInfo.InvariantCulture, "Cannot call '{0}' on null.", methodName));
			}
			return target.GetType().InvokeMember(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, Type.DefaultBinder, target, args, CultureInfo.InvariantCulture);
		}

		private static object GetElement(object target, object[] indexes)
		{
			if (target == null)
			{
				throw new NullReferenceException("Cannot index null.");
			}
			var array = target as Array;
			if (array != null)
			{
				var positions = new long[indexes.Length];
				for (int i = 0; i < indexes.Length; i++)
				{
					positions[i] = Convert.ToInt64(indexes[i], CultureInfo.InvariantCulture);
				}
				return array.GetValue(positions);
			}
			Type type = target.GetType();
			var defaultMember = (DefaultMemberAttribute)Attribute.GetCustomAttribute(type, typeof(DefaultMemberAttribute));
			string indexerName = defaultMember != null ? defaultMember.MemberName : "Item";
			return type.InvokeMember(indexerName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, Type.DefaultBinder, target, indexes, CultureInfo.InvariantCulture);
		}

		private static object[] PopArgs(Stack stack, int count)
		{
			var args = new object[count];
			for (int i = count - 1; i >= 0; i--)
			{
				args[i] = Value(stack.Pop());
			}
			return args;
		}

		/// <summary>A class name left as an operand stands for its Type.</summary>
		private static object Value(object item)
		{
			var typeReference = item as TypeReference;
			return typeReference != null ? typeReference.Type : item;
		}

		private static Type AsType(object item)
		{
			Type type = Value(item) as Type;
			if (type == null)
			{
				throw new InvalidOperationException("A type is expected.");
			}
			return type;
		}

		private static object Cast(object value, Type type)
		{
			if (value == null)
			{
				if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
				{
					throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast null to {0}.", type.FullName));
				}
				return null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum)
			{
				return Enum.ToObject(target, value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
			{
				// As in C#, a fractional number cast to an integer type drops its fraction.
				TypeCode from = Type.GetTypeCode(value.GetType());
				TypeCode to = Type.GetTypeCode(target);
				if ((from == TypeCode.Single || from == TypeCode.Double || from == TypeCode.Decimal) && to >= TypeCode.Char && to <= TypeCode.UInt64)
				{
					value = Math.Truncate(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
				}
				return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast {0} to {1}.", value.GetType().FullName, type.FullName));
		}

		#endregion

		#region Operators

		private static object Binary(Opcodes op, object left, object right)
		{
			switch (op)
			{
				case Opcodes.Cond_Or:
					return Convert.ToBoolean(left, CultureInfo.InvariantCulture) | Convert.ToBoolean(right, CultureInfo.InvariantCulture);
				case Opcodes.Equal:
					return AreEqual(left, right);
				case Opcodes.NotEqual:
					return !AreEqual(left, right);
				case Opcodes.Less:
					return Compare(op, left, right) < 0;
				case Opcodes.Greater:
					return Compare(op, left, right) > 0;
				case Opcodes.LessEqual:
					return Compare(op, left, right) <= 0;
				case Opcodes.GreaterEqual:
					return Compare(op, left, right) >= 0;
				case Opcodes.Add:
					if (left is string || right is string)
					{
						return string.Concat(left, right);
					}
					break;
				case Opcodes.And:
				case Opcodes.Or:
				case Opcodes.Xor:
					if (left is bool && right is bool)
					{
						bool l = (bool)left, r = (bool)right;
						return op == Opcodes.And ? l & r : op == Opcodes.Or ? l | r : l ^ r;
					}
					if (left is Enum && right != null && left.GetType() == right.GetType())
					{
						object bits = Bitwise(op, Convert.ToUInt64(left, CultureInfo.InvariantCulture), Convert.ToUInt64(right, CultureInfo.InvariantCulture));
						return Enum.ToObject(left.GetType(), bits);
					}
					break;
			}

			object userDefined;
			if (TryUserOperator(op, left, right, out userDefined))
			{
				return userDefined;
			}

			TypeCode code = NumericType(left, right);
			if (code == TypeCode.Empty)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to {1} and {2}.", op, TypeName(left), TypeName(right)));
			}
			return Arithmetic(op, code, left, right);
		}

		private static object Arithmetic(Opcodes op, TypeCode code, object left, object right)
		{
			if (op == Opcodes.ShiftLeft || op == Opcodes.ShiftRight)
			{
				int count = Convert.ToInt32(right, CultureInfo.InvariantCulture);
				switch (NumericType(left, left))
				{
					case TypeCode.Int32:
						int i = Convert.ToInt32(left, CultureInfo.InvariantCulture);
						return op == Opcodes.ShiftLeft ? i << count : i >> count;
					case TypeCode.UInt32:
						uint u = Convert.ToUInt32(left, CultureInfo.InvariantCulture);
						return op == Opcodes.ShiftLeft ? u << count : u >> count;
					case TypeCode.Int64:
						long l = Convert.ToInt64(left, CultureInfo.InvariantCulture);
						return op == Opcodes.ShiftLeft ? l << count : l >> count;
					case TypeCode.UInt64:
						ulong ul = Convert.ToUInt64(left, CultureInfo.InvariantCulture);
						return op == Opcodes.ShiftLeft ? ul << count : ul >> count;
				}
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to {1}.", op, TypeName(left)));
			}

			switch (code)
			{
				case TypeCode.Int32:
				{
					int l = Convert.ToInt32(left, CultureInfo.InvariantCulture), r = Convert.ToInt32(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return unchecked(l + r);
						case Opcodes.Sub: return unchecked(l - r);
						case Opcodes.Multiply: return unchecked(l * r);
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					return Bitwise(op, l, r);
				}
				case TypeCode.UInt32:
				{
					uint l = Convert.ToUInt32(left, CultureInfo.InvariantCulture), r = Convert.ToUInt32(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return unchecked(l + r);
						case Opcodes.Sub: return unchecked(l - r);
						case Opcodes.Multiply: return unchecked(l * r);
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
						case Opcodes.And: return l & r;
						case Opcodes.Or: return l | r;
						case Opcodes.Xor: return l ^ r;
					}
					break;
				}
				case TypeCode.Int64:
				{
					long l = Convert.ToInt64(left, CultureInfo.InvariantCulture), r = Convert.ToInt64(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return unchecked(l + r);
						case Opcodes.Sub: return unchecked(l - r);
						case Opcodes.Multiply: return unchecked(l * r);
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					return Bitwise(op, l, r);
				}
				case TypeCode.UInt64:
				{
					ulong l = Convert.ToUInt64(left, CultureInfo.InvariantCulture), r = Convert.ToUInt64(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return unchecked(l + r);
						case Opcodes.Sub: return unchecked(l - r);
						case Opcodes.Multiply: return unchecked(l * r);
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					return Bitwise(op, l, r);
				}
				case TypeCode.Single:
				{
					float l = Convert.ToSingle(left, CultureInfo.InvariantCulture), r = Convert.ToSingle(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return l + r;
						case Opcodes.Sub: return l - r;
						case Opcodes.Multiply: return l * r;
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					break;
				}
				case TypeCode.Double:
				{
					double l = Convert.ToDouble(left, CultureInfo.InvariantCulture), r = Convert.ToDouble(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return l + r;
						case Opcodes.Sub: return l - r;
						case Opcodes.Multiply: return l * r;
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					break;
				}
				case TypeCode.Decimal:
				{
					decimal l = Convert.ToDecimal(left, CultureInfo.InvariantCulture), r = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
					switch (op)
					{
						case Opcodes.Add: return l + r;
						case Opcodes.Sub: return l - r;
						case Opcodes.Multiply: return l * r;
						case Opcodes.Divide: return l / r;
						case Opcodes.Mod: return l % r;
					}
					break;
				}
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to {1} and {2}.", op, TypeName(left), TypeName(right)));
		}

		private static object Bitwise(Opcodes op, long l, long r)
		{
			switch (op)
			{
				case Opcodes.And: return l & r;
				case Opcodes.Or: return l | r;
				case Opcodes.Xor: return l ^ r;
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to integers.", op));
		}

		private static object Bitwise(Opcodes op, int l, int r)
		{
			return (int)(long)Bitwise(op, (long)l, (long)r);
		}

		private static object Bitwise(Opcodes op, ulong l, ulong r)
		{
			switch (op)
			{
				case Opcodes.And: return l & r;
				case Opcodes.Or: return l | r;
				case Opcodes.Xor: return l ^ r;
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to integers.", op));
		}

		private static bool AreEqual(object left, object right)
		{
			if (left == null || right == null)
			{
				return left == null && right == null;
			}
			TypeCode code = NumericType(left, right);
			if (code != TypeCode.Empty && !(left is Enum) && !(right is Enum))
			{
				return Compare(Opcodes.Equal, left, right) == 0;
			}
			return left.Equals(right);
		}

		/// <summary>
		/// Numbers compare by value after the usual widening; other values compare through their
		/// own comparison operators or IComparable.
		/// </summary>
		private static int Compare(Opcodes op, object left, object right)
		{
			if (left != null && right != null && !(left is Enum) && !(right is Enum))
			{
				switch (NumericType(left, right))
				{
					case TypeCode.Int32:
					case TypeCode.Int64:
						return Convert.ToInt64(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(right, CultureInfo.InvariantCulture));
					case TypeCode.UInt32:
					case TypeCode.UInt64:
						return Convert.ToUInt64(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToUInt64(right, CultureInfo.InvariantCulture));
					case TypeCode.Single:
					case TypeCode.Double:
						return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
					case TypeCode.Decimal:
						return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
				}
			}
			object userDefined;
			if (op != Opcodes.Equal && TryUserOperator(op, left, right, out userDefined))
			{
				bool holds = Convert.ToBoolean(userDefined, CultureInfo.InvariantCulture);
				return op == Opcodes.Less || op == Opcodes.LessEqual ? (holds ? -1 : 1) : (holds ? 1 : -1);
			}
			var comparable = left as IComparable;
			if (comparable != null && right != null && left.GetType() == right.GetType())
			{
				return comparable.CompareTo(right);
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "{0} and {1} cannot be compared.", TypeName(left), TypeName(right)));
		}

		private static object Negate(object value)
		{
			switch (NumericType(value, value))
			{
				case TypeCode.Int32: return unchecked(-Convert.ToInt32(value, CultureInfo.InvariantCulture));
				case TypeCode.UInt32:
				case TypeCode.Int64: return unchecked(-Convert.ToInt64(value, CultureInfo.InvariantCulture));
				case TypeCode.Single: return -Convert.ToSingle(value, CultureInfo.InvariantCulture);
				case TypeCode.Double: return -Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case TypeCode.Decimal: return -Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			}
			object userDefined;
			if (value != null && TryUnaryOperator("op_UnaryNegation", value, out userDefined))
			{
				return userDefined;
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unary minus cannot be applied to {0}.", TypeName(value)));
		}

		private static object Complement(object value)
		{
			if (value is Enum)
			{
				return Enum.ToObject(value.GetType(), ~Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			switch (NumericType(value, value))
			{
				case TypeCode.Int32: return ~Convert.ToInt32(value, CultureInfo.InvariantCulture);
				case TypeCode.UInt32: return ~Convert.ToUInt32(value, CultureInfo.InvariantCulture);
				case TypeCode.Int64: return ~Convert.ToInt64(value, CultureInfo.InvariantCulture);
				case TypeCode.UInt64: return ~Convert.ToUInt64(value, CultureInfo.InvariantCulture);
			}
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Operator ~ cannot be applied to {0}.", TypeName(value)));
		}

		/// <summary>
		/// The type two numbers are widened to before an operation, as in C#: char, byte and short
		/// go to int; a float or double makes it double (float when neither is double); decimal
		/// wins over the rest. Empty when either value is not a number.
		/// </summary>
		private static TypeCode NumericType(object left, object right)
		{
			int l = NumericRank(left), r = NumericRank(right);
			if (l == 0 || r == 0)
			{
				return TypeCode.Empty;
			}
			TypeCode a = Type.GetTypeCode(left.GetType()), b = Type.GetTypeCode(right.GetType());
			if (a == TypeCode.Decimal || b == TypeCode.Decimal)
			{
				return TypeCode.Decimal;
			}
			if (a == TypeCode.Double || b == TypeCode.Double)
			{
				return TypeCode.Double;
			}
			if (a == TypeCode.Single || b == TypeCode.Single)
			{
				return TypeCode.Single;
			}
			if (a == TypeCode.UInt64 || b == TypeCode.UInt64)
			{
				return TypeCode.UInt64;
			}
			if (a == TypeCode.Int64 || b == TypeCode.Int64)
			{
				return TypeCode.Int64;
			}
			if (a == TypeCode.UInt32 || b == TypeCode.UInt32)
			{
				// A uint with a signed operand widens to long.
				return IsSigned(a) || IsSigned(b) ? TypeCode.Int64 : TypeCode.UInt32;
			}
			return TypeCode.Int32;
		}

		private static int NumericRank(object value)
		{
			if (value == null)
			{
				return 0;
			}
			switch (Type.GetTypeCode(value.GetType()))
			{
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
					return 1;
			}
			return 0;
		}

		private static bool IsSigned(TypeCode code)
		{
			return code == TypeCode.SByte || code == TypeCode.Int16 || code == TypeCode.Int32 || code == TypeCode.Int64;
		}

		private static bool TryUserOperator(Opcodes op, object left, object right, out object result)
		{
			result = null;
			string name = OperatorMethodName(op);
			if (name == null || left == null || right == null)
			{
				return false;
			}
			var args = new[] { left, right };
			var argTypes = new[] { left.GetType(), right.GetType() };
			foreach (Type type in argTypes)
			{
				MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, argTypes, null);
				if (method != null)
				{
					result = method.Invoke(null, args);
					return true;
				}
			}
			return false;
		}

		private static bool TryUnaryOperator(string name, object value, out object result)
		{
			result = null;
			MethodInfo method = value.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, new[] { value.GetType() }, null);
			if (method == null)
			{
				return false;
			}
			result = method.Invoke(null, new[] { value });
			return true;
		}

		private static string OperatorMethodName(Opcodes op)
		{
			switch (op)
			{
				case Opcodes.Add: return "op_Addition";
				case Opcodes.Sub: return "op_Subtraction";
				case Opcodes.Multiply: return "op_Multiply";
				case Opcodes.Divide: return "op_Division";
				case Opcodes.Mod: return "op_Modulus";
				case Opcodes.Less: return "op_LessThan";
				case Opcodes.Greater: return "op_GreaterThan";
				case Opcodes.LessEqual: return "op_LessThanOrEqual";
				case Opcodes.GreaterEqual: return "op_GreaterThanOrEqual";
			}
			return null;
		}

		private static string TypeName(object value)
		{
			return value == null ? "null" : value.GetType().FullName;
		}

		#endregion
	}
}
