/*
 * Wraps a DbConnectionStringBuilder so values containing report parameter references can be
 * stored. Each value set through the indexer goes into the real builder with parameters replaced
 * by test values. The unsubstituted text, formatted as the builder would write it, is kept in
 * _parameterValues. ConnectionString therefore gives a testable string, while ConnectionExpression
 * rebuilds the builder's string with the stored originals put back, recomputing only after a
 * change sets _needBuild. Keys are matched ignoring spaces and case, after an alias mapping
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// This class is created because DbConnectionStringBuilder works strangely if __PARAMETER is used.
	internal class ConnectionStringBuilderWrapper
	{
		private const string ParametersSeparator = ";";
		private const string ParameterConcatenationSymbol = "=";
		/// <summary>
		/// A separate instance of the same builder type, cleared and reused by GetPreparedValue so
		/// that formatting a value never touches _builder.
		/// </summary>
		private readonly DbConnectionStringBuilder _testValueBuilder;
		private readonly DbConnectionStringBuilder _builder;
		private readonly Type _builderType;
		private IEnumerable<ParameterItem> _parameters;
		/// <summary>
		/// Keyed by the builder's own spelling of each key; holds the value as written before
		/// parameter substitution.
		/// </summary>
		private Dictionary<string, object> _parameterValues;

		private ExpressionInfo _connectionExpression;
		private Func<string, string> _replaceAlias;
		private bool _needBuild;

		public string ConnectionString => _builder.ConnectionString;

		/// <summary>
		/// Get ExpressionInfo after calling of the constructor with a builder, containing old parameter values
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

		public object this[string name]
		{
			get => _builder[name];
			set => SetValue(name, value);
		}

		public ConnectionStringBuilderWrapper(DbConnectionStringBuilder builder, IEnumerable<ParameterItem> parameters, Func<string, string> getAlias)
		{
			_replaceAlias = getAlias;
			_builder = builder;
			_builderType = _builder.GetType();
			_parameters = parameters;
			_parameterValues = new Dictionary<string, object>();

			// DbConnectionStringBuilder.TryGetValue works wrong (only in the case of DbConnectionStringBuilder using, not in the derived classes),
			// so we should create new instance of DbConnectionStringBuilder for test values getting
			_testValueBuilder = CreateTestBuilder(_builderType);
		}

		/// <summary>
		/// Empties both the builder and the stored originals; the next ConnectionExpression read
		/// rebuilds from the now-empty builder.
		/// </summary>
		public void Reset()
		{
			_connectionExpression = null;
			_builder.Clear();
			_parameterValues.Clear();
			_needBuild = true;
		}

		public void Remove(string name)
		{
			if (_builder.ContainsKey(name))
			{
				_builder.Remove(name);
				_needBuild = true;
			}
		}

		private ExpressionInfo BuildExpression()
		{
			// Each part of the builder's string whose key matches a stored original, ignoring
			// spaces and case, is replaced by key=original; other parts keep the builder's text,
			// so the test value is swapped back for the parameter reference.
			var connectionStringParts = SplitConnectionString(ConnectionString);
			for (var i = 0; i < connectionStringParts.Length; i++)
			{
				var part = connectionStringParts[i];
				if (string.IsNullOrWhiteSpace(part)) 
					continue;

				var keyName = part.Substring(0, part.IndexOf('='));
				var containedParameterName = _parameterValues.Keys.FirstOrDefault(key => KeywordsAreEqual(key, keyName));
				if (!string.IsNullOrEmpty(containedParameterName))
				{
					connectionStringParts[i] = containedParameterName + ParameterConcatenationSymbol + _parameterValues[containedParameterName];
				}
			}

			var output = string.Join(ParametersSeparator, connectionStringParts);
			_needBuild = false;
			return ExpressionInfo.FromString(output);
		}

		/// <summary>
		/// Splits on ';' except inside a quoted value. A quote opens only as the first non-space
		/// character after '=', and a quote right after a closing one reopens it, so
		/// Password='a;''b';X=1 gives Password='a;''b' and X=1. Empty parts are dropped.
		/// </summary>
		internal static string[] SplitConnectionString(string connectionString)
		{
			// A ';' inside a quoted value does not split it.
			var parts = new List<string>();
			var current = new StringBuilder();
			var quote = '\0';
			var closedQuote = '\0';
			var atValueStart = false;
			foreach (var ch in connectionString)
			{
				// closedQuote lives for one character only, so only a quote immediately after the
				// closing one reopens the value.
				var reopen = closedQuote;
				closedQuote = '\0';
				if (quote != '\0')
				{
					if (ch == quote)
					{
						closedQuote = ch;
						quote = '\0';
					}
				}
				else if (ch == reopen)
				{
					quote = ch;
				}
				else if (ch == ParametersSeparator[0])
				{
					parts.Add(current.ToString());
					current.Clear();
					atValueStart = false;
					continue;
				}
				else if (atValueStart && (ch == '"' || ch == '\''))
				{
					quote = ch;
				}

				// Whitespace leaves atValueStart unchanged, so Key= 'v' still opens a quote.
				if (!char.IsWhiteSpace(ch))
					atValueStart = ch == '=' && quote == '\0';
				current.Append(ch);
			}

			parts.Add(current.ToString());
			return parts.Where(p => p.Length > 0).ToArray();
		}

		/// <summary>
		/// An empty expression is stored as an empty string. The real builder receives the
		/// test-value form. The original is kept only while the builder still contains the key and
		/// the prepared value is non-null; otherwise any old original is dropped so BuildExpression
		/// won't restore it.
		/// </summary>
		private void SetValue(string name, object value)
		{
			if (value != null && ExpressionInfo.FromString(value.ToString()).IsNullOrEmpty())
			{
				value = string.Empty;
			}

			string key;
			// Uses the builder's existing spelling of the key when one matches, so the builder and
			// _parameterValues share one name.
			var keyName = TryFindKey(name, out key) ? key : name;

			var testValue = ApplyTestValues(value);
			SetValue(keyName, testValue, _builder);

			var parameterValue = GetPreparedValue(keyName, value);

			if (_builder.Keys.Cast<string>().Any(k => KeywordsAreEqual(k, keyName)) && parameterValue != null)
			{
				_parameterValues[keyName] = parameterValue;
			}
			else if (_parameterValues.ContainsKey(keyName))
			{
				_parameterValues.Remove(keyName);
			}

			_needBuild = true;
		}

		private static bool KeywordsAreEqual(string keyword1, string keyword2)
		{
			return keyword1.Replace(" ", string.Empty).Equals(keyword2.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// When the builder type has a public property with exactly this name, the value is
		/// converted to that property's type and set through reflection, and ArgumentException is
		/// thrown if conversion fails, including for null; otherwise the keyword indexer is used.
		/// </summary>
		private void SetValue(string propertyName, object value, DbConnectionStringBuilder builder)
		{
			var property = _builderType.GetProperty(propertyName);
			if (property != null)
			{
				if (TryConvertValueToType(value, property.PropertyType, out var convertedValue))
				{
					property.SetValue(builder, convertedValue);
				}
				else
				{
					throw new ArgumentException($"Invalid value '{value}' for property '{propertyName}'.");
				}
			}
			else
			{
				builder[propertyName] = value;
			}
		}

		private bool TryConvertValueToType(object value, Type convertToType, out object convertedValue)
		{
			convertedValue = null;

			if (value == null)
				return false;

			try
			{
				// Enums are parsed from the value's string form; other types go through
				// Convert.ChangeType.
				if (convertToType.IsEnum)
				{
					convertedValue = Enum.Parse(convertToType, value.ToString());
				}
				else
				{
					convertedValue = Convert.ChangeType(value, convertToType);
				}

				return true;
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the form the builder itself would write for a string value, such as added quoting,
		/// by setting it on the cleared test builder and reading it back from that builder's
		/// connection string. Non-string values are returned as they are, and the raw string is
		/// used when reading back finds nothing or setting throws.
		/// </summary>
		private object GetPreparedValue(string keyword, object value)
		{
			if (!(value is string))
			{
				return value;
			}

			_testValueBuilder.Clear();
			try
			{
				SetValue(keyword, value, _testValueBuilder);
				return ParseConnectionStringValue(keyword, _testValueBuilder.ConnectionString) ?? (string) value;
			}
			catch
			{
				return (string) value;
			}
		}

		private object ApplyTestValues(object target)
		{
			// DataProvider is impossible to set directly without a direct type, so just return the same value to successfully set the value
			if (!(target is string stringValue) || ExpressionInfo.FromString(stringValue).IsNullOrEmpty())
				return target;

			// Parameters are replaced by their test values and the expression is evaluated to a
			// constant, so the real builder gets a concrete value.
			var testValue = ParameterSubstitutor.SubstituteParameters((ExpressionInfo)stringValue, _parameters, true).EvalConst(false);
			return testValue;
		}

		private bool TryFindKey(string propertyName, out string key)
		{
			key = null;
			// The name is stripped of spaces, mapped through the alias function, then compared
			// ignoring spaces and case with the builder's current keys; only keys already present
			// can match.
			var modifiedPropertyName = _replaceAlias(propertyName.Replace(" ", "")).Replace(" ","");
			foreach (string _builderKey in _builder.Keys)
			{
				if (_builderKey.Replace(" ", "").Equals(modifiedPropertyName, StringComparison.InvariantCultureIgnoreCase))
				{
					key = _builderKey;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Activator.CreateInstance needs the builder type to have a public parameterless
		/// constructor and throws otherwise.
		/// </summary>
		private static DbConnectionStringBuilder CreateTestBuilder(Type sourceType)
		{
			return Activator.CreateInstance(sourceType) as DbConnectionStringBuilder;
		}

		/// <summary>
		/// Scans for the keyword's characters in order, skipping whitespace and ignoring case; once
		/// the last one matches, it reads the value after the next '='. Returns null when the
		/// keyword or '=' is absent.
		/// </summary>
		private static string ParseConnectionStringValue(string keyword, string connectionString)
		{
			var keyToFind = keyword.Replace(" ", "").ToLowerInvariant();
			var keyIndex = 0;
			for (var i = 0; i < connectionString.Length; i++)
			{
				var ch = connectionString[i];
				if (char.IsWhiteSpace(ch))
					continue;

				if (char.ToLowerInvariant(ch) != keyToFind[keyIndex++])
				{
					keyIndex = 0;
					continue;
				}

				if (keyIndex < keyToFind.Length)
					continue;

				var valueIndex = connectionString.IndexOf(ParameterConcatenationSymbol, i);
				if (valueIndex < 0)
					return null;

				return ParseValueFromConnectionString(connectionString, valueIndex + 1);
			}

			return null;
		}

		/// <summary>
		/// Copies characters up to the first ';' outside double quotes, keeping the quotes, e.g.
		/// "a;b";X=1 gives "a;b". A quote directly after a counted quote does not change the
		/// balance.
		/// </summary>
		private static string ParseValueFromConnectionString(string connectionString, int startValueIndex)
		{
			var stringBuilder = new StringBuilder();
			var lastDoubleQuoteIndex = -1;
			var doubleQuotesBalance = 0;

			for (var i = startValueIndex; i < connectionString.Length; i ++)
			{
				var ch = connectionString[i];

				if (ch == '"')
				{
					if (lastDoubleQuoteIndex < 0 || i - lastDoubleQuoteIndex >= 2)
					{
						if (doubleQuotesBalance % 2 == 0)
							++doubleQuotesBalance;
						else
							--doubleQuotesBalance;
						lastDoubleQuoteIndex = i;
					}
				}
				else
				{
					if (doubleQuotesBalance == 0 && ch == ParametersSeparator[0])
						break;
				}

				stringBuilder.Append(ch);
			}

			return stringBuilder.ToString();
		}
	}
}
