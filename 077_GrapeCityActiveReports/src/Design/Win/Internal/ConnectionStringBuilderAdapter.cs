using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using GrapeCity.Enterprise.Data;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Wraps a connection string builder and keeps the parameterized option values.
	/// </summary>
	internal class ConnectionStringBuilderAdapter
	{
		#region constant field
		private const string ParametersSeparator = ";";
		private const string ParameterConcatenationSymbol = "=";
		#endregion

		#region fields
		private readonly DbConnectionStringBuilder _testValueBuilder;
		private readonly DbConnectionStringBuilder _builder;
		private readonly Type _builderType;
		private IEnumerable<ParameterViewModel2> _parameters;
		/// <summary>
		/// The original parameterized text for each option, keyed by the builder's canonical
		/// keyword. It is written back over the test values when building the expression.
		/// </summary>
		private Dictionary<string, object> _parameterValues;
		private ExpressionInfo _connectionExpression;
		private Func<string, string> _replaceAlias;
		/// <summary>
		/// This flag is separate from the view model's flag. It tracks only the cached expression.
		/// </summary>
		private bool _needBuild;
		#endregion

		#region property
		/// <summary>
		/// Gets the ConnectionString.
		/// </summary>
		public string ConnectionString => _builder.ConnectionString;

		/// <summary>
		/// Gets the ConnectionExpression.
		/// </summary>
		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild)
					_connectionExpression = BuildExpression();
				return _connectionExpression;
			}
		}

		/// <summary>
		/// Gets or set the value of the key.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <returns>Specified key.</returns>
		public object this[string name]
		{
			get { return _builder[name]; }
			set { SetValue(name, value); }
		}
		#endregion

		#region ctor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="builder">Connection builder</param>
		/// <param name="parameters">parameters</param>
		/// <param name="replaceAlias">A function that is used to replace the aliases of connection options.</param>
		public ConnectionStringBuilderAdapter(DbConnectionStringBuilder builder, IEnumerable<ParameterViewModel2> parameters, Func<string, string> replaceAlias)
		{
			_replaceAlias = replaceAlias;
			_builder = builder;
			_builderType = _builder.GetType();
			_parameters = parameters;
			_parameterValues = new Dictionary<string, object>();
			_testValueBuilder = CreateTestBuilder(_builderType);
		}
		#endregion

		#region method
		/// <summary>
		/// Resets the string or expression, without changing the options.
		/// </summary>
		public void Reset()
		{
			_connectionExpression = null;
			_builder.Clear();
			_parameterValues.Clear();
			_needBuild = true;
		}

		/// <summary>
		/// Removes the specified option.
		/// </summary>
		/// <param name="option">The name of the option.</param>
		public void Remove(string option)
		{
			if (_builder.ContainsKey(option))
			{
				_builder.Remove(option);
				_needBuild = true;
			}
		}

		/// <summary>
		/// Builds an expression with parameters from generated connection string. 
		/// </summary>
		/// <returns>An expression with parameters from generated connection string. </returns>
		private ExpressionInfo BuildExpression()
		{
			// This assumes that no value contains ";" or that any such value is quoted away. It
			// also relies on every part having an "=", because Substring throws when IndexOf
			// returns -1.
			var parts = ConnectionString.Split(new[] { ParametersSeparator }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				var part = parts[i];
				if (string.IsNullOrWhiteSpace(part))
					continue;

				var key = part.Substring(0, part.IndexOf('='));
				var existKey = _parameterValues.Keys.FirstOrDefault(a => KeywordsAreEqual(a, key));
				if (!string.IsNullOrEmpty(existKey))
				{
					// The evaluated test value in this part is swapped back for the user's
					// original expression text.
					parts[i] = $"{existKey}{ParameterConcatenationSymbol}{_parameterValues[existKey]}";
				}
			}

			var connectionString = string.Join(ParametersSeparator, parts);
			_needBuild = false;
			return ExpressionInfo.Parse(connectionString);
		}

		/// <summary>
		/// Sets the specified value for the specified key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		private void SetValue(string key, object value)
		{
			// An expression that reduces to nothing is stored as an empty string, so it clears the
			// option instead of storing blank expression text.
			if (value != null && ExpressionInfo.FromString(value.ToString()).IsNullOrEmpty())
			{
				value = string.Empty;
			}

			// Aliases and spacing variants resolve to the builder's own keyword. Unknown keys are
			// kept as typed.
			var keyword = TryFindKey(key, out var foundKeyword)
				? foundKeyword
				: key;

			var testValue = ApplyTestValues(value);
			// The real builder receives the evaluated value, which keeps its connection string
			// usable for testing. The parameterized form is kept apart.
			SetValue(keyword, testValue, _builder);

			var preparedValue = GetPreparedValue(keyword, value);

			// The entry is removed when the builder rejected or dropped the key, or when there is
			// no prepared value, so a stale expression is never reapplied.
			if (_builder.Keys.Cast<string>().Any(a => KeywordsAreEqual(a, keyword)) && preparedValue != null)
			{
				_parameterValues[keyword] = preparedValue;
			}
			else if (_parameterValues.ContainsKey(keyword))
			{
				_parameterValues.Remove(keyword);
			}

			_needBuild = true;
		}

		/// <summary>
		/// Determine whether two strings are equal, ignoring case and spaces.
		/// </summary>
		/// <param name="a">A string to compare to b.</param>
		/// <param name="b">A string to compare to a.</param>
		/// <returns>True if a equals b, false otherwise.</returns>
		private static bool KeywordsAreEqual(string a, string b) =>
			a.Replace(" ", string.Empty).Equals(b.Replace(" ", string.Empty),
				StringComparison.InvariantCultureIgnoreCase);

		/// <summary>
		/// Convert specified value to the property type and sets this value into <see cref="DbConnectionStringBuilder"/>
		/// with specified key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="target">The builder to set the value into.</param>
		private void SetValue(string key, object value, DbConnectionStringBuilder target)
		{
			// Reflection is used so that typed builder properties, such as booleans or enums, get
			// converted values. Other keys go through the string indexer.
			var property = _builderType.GetProperty(key);
			if (property != null)
			{
				if (TryConvertValueToType(value, property.PropertyType, out var converted))
				{
					property.SetValue(target, converted);
				}
				else
				{
					throw new ArgumentException($"Invalid value '{value}' for property '{key}'.");
				}
			}
			else
			{
				target[key] = value;
			}
		}

		/// <summary>
		/// Try to convert specified value to  <paramref name="targetType"/> type.
		/// </summary>
		/// <param name="value">The value that need convert.</param>
		/// <param name="targetType">The target convert type.</param>
		/// <param name="converted">Converted value.</param>
		/// <returns>True if convert is succeed; otherwise, false;</returns>
		private bool TryConvertValueToType(object value, Type targetType, out object converted)
		{
			converted = null;

			if (value == null)
				return false;

			try
			{
				if (targetType.IsEnum)
				{
					// Enum.Parse is case-sensitive here, so "true" or a lower-case enum name only
					// parses if it matches exactly.
					converted = Enum.Parse(targetType, value.ToString());
				}
				else
				{
					converted = Convert.ChangeType(value, targetType);
				}
				return true;
			}
			catch (Exception e) when(e is InvalidCastException || e is FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets updated/prepared value for specified key, which can contain added/removed parameters.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Original value.</param>
		/// <returns>An updated/prepared value.</returns>
		private object GetPreparedValue(string key, object value)
		{
			//ignore builder error: "Format of the initialization string does not conform to specification starting at index 51."

			if (!(value is string str))
				return value;

			// A separate builder of the same type shows how the raw value would be quoted and
			// escaped inside a connection string, without touching the real builder.
			_testValueBuilder.Clear();

			try
			{
				SetValue(key, value, _testValueBuilder);
				// This falls back to the raw text when the builder rejects the value or the key
				// cannot be found in its output.
				return ParseConnectionStringValue(key, _testValueBuilder.ConnectionString) ?? str;
			}
			catch
			{
				return str;
			}
		}

		/// <summary>
		/// Gets the evaluated expression value.
		/// </summary>
		/// <param name="value">Expression value.</param>
		/// <returns>Evaluated value.</returns>
		private object ApplyTestValues(object value)
		{
			// Plain text and non-strings pass through unchanged. Only real expressions are
			// evaluated, with parameters replaced by test values.
			if (value == null ||
			    !(value is string expressionText) ||
			    ExpressionInfo.FromString(expressionText).IsNullOrEmpty())
				return value;

			var expression = ParameterSubstitutor.SubstituteParameters((ExpressionInfo)expressionText, _parameters, true);
			return expression.EvalConst(false);
		}

		/// <summary>
		/// Try to find key, which contains target.
		/// </summary>
		/// <param name="target">Target keyWord</param>
		/// <param name="found">Found keyWord</param>
		/// <returns>True if found; otherwise, false.</returns>
		private bool TryFindKey(string target, out string found)
		{
			found = null;
			// Spaces are removed both before and after alias replacement, because the alias
			// function may return a spaced keyword.
			var pureTarget = _replaceAlias(target.Replace(" ", "")).Replace(" ", "");
			foreach (var key in _builder.Keys)
			{
				if (((string) key).Replace(" ", "").Equals(pureTarget, StringComparison.InvariantCultureIgnoreCase))
				{
					found = (string) key;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates new instance of builder by specified type.
		/// </summary>
		/// <param name="type">Builder type.</param>
		/// <returns>New instance of builder.</returns>
		private static DbConnectionStringBuilder CreateTestBuilder(Type type)
		{
			// This requires the builder type to have a public parameterless constructor. Otherwise
			// CreateInstance throws.
			return Activator.CreateInstance(type) as DbConnectionStringBuilder;
		}

		/// <summary>
		/// Parses string value from connection string.
		/// </summary>
		/// <param name="key">Option name.</param>
		/// <param name="connectionString">Connection string.</param>
		/// <returns>Value or null.</returns>
		private static string ParseConnectionStringValue(string key, string connectionString)
		{
			// Matching ignores whitespace and case on both sides, so "Data Source" matches
			// "datasource".
			var lowerKey = key.Replace(" ", "").ToLowerInvariant();

			int found = 0;
			for (int i = 0; i < connectionString.Length; i++)
			{
				var c = connectionString[i];
				if (char.IsWhiteSpace(c))
					continue; // skip whitespace

				// On a mismatch, the matching restarts without rechecking the current character
				// against the key's first letter.
				if (char.ToLowerInvariant(c) != lowerKey[found++])
				{
					found = 0;
				}
				else if (found >= lowerKey.Length)
				{
					// The value starts after the first "=" that follows the matched keyword.
					var eqIndex = connectionString.IndexOf("=", i);
					if (eqIndex < 0)
						return null;

					return ParseValueFromConnectionString(connectionString, eqIndex + 1);
				}
			}

			return null;
		}

		/// <summary>
		/// Parse value from internal value of string property.
		/// </summary>
		/// <param name="connectionString">Connection string.</param>
		/// <param name="index">Index of parameter value.</param>
		/// <returns>Parameter value.</returns>
		private static string ParseValueFromConnectionString(string connectionString, int index)
		{
			var builder = new StringBuilder();
			int lastQuoteIndex = -1;
			var quoteCount = 0;
			for (int i = index; i < connectionString.Length; i++)
			{
				var c = connectionString[i];
				if (c == '"')
				{
					// duplicate quotes are fine.
					if (lastQuoteIndex < 0 || i - lastQuoteIndex >= 2)
					{
						if (quoteCount % 2 == 0)
							quoteCount++;
						else
							quoteCount--;
						lastQuoteIndex = i;
					}
				} else if (quoteCount == 0 && c.ToString() == ParametersSeparator)
				{
					break;
				}

				builder.Append(c);
			}
			return builder.ToString();
		}
		#endregion
	}
}
