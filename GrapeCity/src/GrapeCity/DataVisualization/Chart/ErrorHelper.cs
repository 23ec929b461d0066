/*
 * Defines the chart's error types, whose messages come from localized resources looked up by error
 * code, and helpers that act like loosely typed operators on plain objects. BaseError appends the
 * localized message for its code to a prompt, fills placeholders from the given values, and keeps
 * the code as an int. RuntimeError uses the localized RuntimePrompt message as that prompt. The
 * helpers pass type tests and coercion to ObjectUtil: the _to* conversions throw RuntimeError on
 * null or wrong-typed input, while the operator helpers coerce without checking.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BaseError : GrapeCity.DataVisualization.TypeScript.Error
	{
		/// <summary>
		/// The prompt comes first and the code's message follows; the two are joined before
		/// _format, so placeholders in either part are filled from values.
		/// </summary>
		public BaseError(string prompt, ErrorCode errorCode, params object[] values)
			: base(_NativeExtension._format(prompt + ExceptionLocalization._errorMessage(errorCode), values))
		{
			this._errorCode = ((int)(errorCode));
		}
		private int errorCodeValue;
		public int _errorCode
		{
			get
			{
				return this.errorCodeValue;
			}
			private set
			{
				this.errorCodeValue = value;
			}
		}
	}
	public class ExceptionLocalization
	{
		/// <summary>
		/// The resource key is the string that Extensions.toString gives for the enum, looked up in
		/// the culture from ChartMessages.GetCulture; a missing resource returns null and falls
		/// back to the fixed text.
		/// </summary>
		public static string _errorMessage(ErrorCode errorCode)
		{
			string key = GrapeCity.DataVisualization.TypeScript.Extensions.toString(errorCode);
			string message = ChartMessages.GetResourceManager().GetString(key, ChartMessages.GetCulture());
			if (message != null)
			{
				return message;
			}
			return "Unknown Error!";
		}
	}
	public class RuntimeError : BaseError
	{
		/// <summary>
		/// The localized RuntimePrompt message becomes the prefix, so every runtime error reads as
		/// that prompt followed by the message for errorCode.
		/// </summary>
		public RuntimeError(ErrorCode errorCode, params object[] values)
			: base(ExceptionLocalization._errorMessage(ErrorCode.RuntimePrompt), errorCode, values)
		{
		}
	}
	public static class _AnyTypeExtension
	{
		public static bool _isBoolean(object value)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsBoolean(value);
		}
		public static bool _isDate(object value)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsDate(value);
		}
		public static bool _isNumber(object value)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsNumber(value);
		}
		public static bool _isString(object value)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsString(value);
		}
		/// <summary>
		/// The null check runs first, so null reports UnexpectedNullValue rather than
		/// NumberRequired; a wrong-typed value is passed along so the message can show it.
		/// </summary>
		public static double _toNumber(object value)
		{
			if (value == null)
			{
				throw new RuntimeError(ErrorCode.UnexpectedNullValue, new object[] { });
			}
			if (!_isNumber(value))
			{
				throw new RuntimeError(ErrorCode.NumberRequired, new object[] { value });
			}
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(value);
		}
		public static string _toString(object value)
		{
			if (value == null)
			{
				throw new RuntimeError(ErrorCode.UnexpectedNullValue, new object[] { });
			}
			if (!_isString(value))
			{
				throw new RuntimeError(ErrorCode.StringRequired, new object[] { value });
			}
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToString(value);
		}
		public static GrapeCity.DataVisualization.TypeScript.Date _toDate(object value)
		{
			if (value == null)
			{
				throw new RuntimeError(ErrorCode.UnexpectedNullValue, new object[] { });
			}
			if (!_isDate(value))
			{
				throw new RuntimeError(ErrorCode.DateRequired, new object[] { value });
			}
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDate(value);
		}
		/// <summary>
		/// A string must match a member name exactly, since Enum.IsDefined is case-sensitive, and a
		/// number must be a defined value; any other kind, or an unmatched name or number, gives
		/// null. GetInt32 throws for numbers that do not fit an Int32, such as 1.5.
		/// </summary>
		public static int? _toEnumValueOrNull(this System.Text.Json.JsonElement value, System.Type enumType)
		{
			if (value.ValueKind == System.Text.Json.JsonValueKind.String)
			{
				string name = value.GetString();
				if (System.Enum.IsDefined(enumType, name))
				{
					return ((int)(System.Enum.Parse(enumType, name)));
				}
			}
			if (value.ValueKind == System.Text.Json.JsonValueKind.Number)
			{
				int number = value.GetInt32();
				if (System.Enum.IsDefined(enumType, number))
				{
					return number;
				}
			}
			return default(int?);
		}
		public static int? _toEnumValueOrNull(string value, System.Type enumType)
		{
			string name = value;
			if (System.Enum.IsDefined(enumType, name))
			{
				return ((int)(System.Enum.Parse(enumType, name)));
			}
			return default(int?);
		}
		public static int? _toEnumValueOrNull(double value, System.Type enumType)
		{
			// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 checks 2 and
			// 3.5 checks 4; values outside the Int32 range throw OverflowException.
			int number = System.Convert.ToInt32(value);
			if (System.Enum.IsDefined(enumType, number))
			{
				return number;
			}
			return default(int?);
		}
		/// <summary>
		/// Short-circuits: when left coerces to false, right is never coerced.
		/// </summary>
		public static bool _and(object left, object right)
		{
			if (GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(left))
			{
				return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(right);
			}
			return false;
		}
		/// <summary>
		/// Short-circuits: when left coerces to true, right is never coerced.
		/// </summary>
		public static bool _or(object left, object right)
		{
			if (!GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(left))
			{
				return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(right);
			}
			return true;
		}
		/// <summary>
		/// Equality means ObjectUtil.Compare returns zero, not reference equality.
		/// </summary>
		public static bool _equal(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.Compare(left, right) == 0;
		}
		public static bool _notEqual(object left, object right)
		{
			return !_equal(left, right);
		}
		/// <summary>
		/// Both sides are coerced to double before comparing, so strings or dates are compared by
		/// their numeric conversion.
		/// </summary>
		public static bool _greaterThan(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) > GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static bool _greaterThanOrEqual(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) >= GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static bool _lessThan(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) < GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static bool _lessThanOrEqual(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) <= GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		/// <summary>
		/// If either side is a string, both are converted to strings and joined, so _add("a", 1)
		/// concatenates; otherwise the result is the sum of the two doubles, returned boxed.
		/// </summary>
		public static object _add(object left, object right)
		{
			if (GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsString(left) || GrapeCity.DataVisualization.TypeScript.ObjectUtil.IsString(right))
			{
				return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToString(left) + GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToString(right);
			}
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) + GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static double _subtract(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) - GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static double _multiply(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) * GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		/// <summary>
		/// Uses double arithmetic, so a zero divisor gives infinity or NaN instead of throwing;
		/// _modulo by zero likewise gives NaN.
		/// </summary>
		public static double _divide(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) / GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static double _modulo(object left, object right)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(left) % GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(right);
		}
		public static bool _not(object value)
		{
			return !GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(value);
		}
		public static double _negative(object value)
		{
			return -GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(value);
		}
		/// <summary>
		/// Unary plus still coerces, so the result is always a double even for a string input.
		/// </summary>
		public static double _positive(object value)
		{
			return GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(value);
		}
	}
}
