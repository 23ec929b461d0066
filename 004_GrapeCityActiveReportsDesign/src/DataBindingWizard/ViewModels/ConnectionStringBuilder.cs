/*
 * Keeps a provider's connection string in two forms. The wrapped builder receives each value with
 * report parameters replaced by test values, so ConnectionString holds evaluated values.
 * _parameterValues keeps each keyword's original text. ConnectionExpression rebuilds the string
 * from the builder, puts the original texts back in, and parses the result as an expression; this
 * happens lazily, only after SetValue, Remove or Reset marks it stale. Keywords are matched
 * ignoring spaces and case, and names first pass through the alias function supplied by the owner.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ConnectionStringBuilder
	{
		private const string ParametersSeparator = ";";

		private const string ParameterConcatenationSymbol = "=";

		/// <summary>
		/// Scratch builder of the same provider type, used only to see how the provider writes a
		/// single value into a connection string.
		/// </summary>
		private readonly DbConnectionStringBuilder _testValueBuilder;

		private readonly DbConnectionStringBuilder _builder;

		private readonly Type _builderType;

		private IEnumerable<ParameterViewModel> _parameters;

		private Dictionary<string, object> _parameterValues;

		private ExpressionInfo _connectionExpression;

		private Func<string, string> _replaceAlias;

		private bool _needBuild;

		public string ConnectionString => _builder.ConnectionString;

		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild)
				{
					_connectionExpression = BuildExpression();
				}
				return _connectionExpression;
			}
		}

		/// <summary>
		/// Reads return the builder's test-substituted value, not the original text; writes go
		/// through SetValue.
		/// </summary>
		public object this[string name]
		{
			get
			{
				return _builder[name];
			}
			set
			{
				SetValue(name, value);
			}
		}

		public ConnectionStringBuilder(DbConnectionStringBuilder builder, IEnumerable<ParameterViewModel> parameters, Func<string, string> getAlias)
		{
			_replaceAlias = getAlias;
			_builder = builder;
			_builderType = _builder.GetType();
			_parameters = parameters;
			_parameterValues = new Dictionary<string, object>();
			_testValueBuilder = CreateTestBuilder(_builderType);
		}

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
			string[] parts = GrapeCity.ActiveReports.Design.Win.Internal.ConnectionStringBuilderWrapper.SplitConnectionString(ConnectionString);
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (!string.IsNullOrWhiteSpace(part))
				{
					// The key is the text before the first '='. If a stored original value has an
					// equal keyword, it replaces the whole part, spelled with the stored keyword.
					// If the builder holds Data Source=x and the original text for Data Source is
					// R, the part becomes Data Source=R.
					string key = part.Substring(0, part.IndexOf('='));
					string storedKey = _parameterValues.Keys.FirstOrDefault((string k) => KeywordsAreEqual(k, key));
					if (!string.IsNullOrEmpty(storedKey))
					{
						parts[i] = string.Format("{0}{1}{2}", storedKey, "=", _parameterValues[storedKey]);
					}
				}
			}
			string connectionString = string.Join(";", parts);
			_needBuild = false;
			return ExpressionInfo.FromString(connectionString);
		}

		private void SetValue(string name, object value)
		{
			// Text that parses as a null or empty expression is stored as an empty string.
			if (value != null && ExpressionInfo.FromString(value.ToString()).IsNullOrEmpty())
			{
				value = string.Empty;
			}
			string key;
			// An existing builder key that matches after aliasing, ignoring spaces and case, is
			// reused as the keyword for both the builder and _parameterValues.
			string keyword = (TryFindKey(name, out key) ? key : name);
			object value2 = ApplyTestValues(value);
			SetValue(keyword, value2, _builder);
			object preparedValue = GetPreparedValue(keyword, value);
			// The original text is kept only while the builder holds the keyword and a prepared
			// value exists. Otherwise any earlier entry is dropped, so BuildExpression leaves the
			// builder's own value in place.
			if (_builder.Keys.Cast<string>().Any((string k) => KeywordsAreEqual(k, keyword)) && preparedValue != null)
			{
				_parameterValues[keyword] = preparedValue;
			}
			else if (_parameterValues.ContainsKey(keyword))
			{
				_parameterValues.Remove(keyword);
			}
			_needBuild = true;
		}

		private static bool KeywordsAreEqual(string keyword1, string keyword2)
		{
			return keyword1.Replace(" ", string.Empty).Equals(keyword2.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase);
		}

		private void SetValue(string propertyName, object value, DbConnectionStringBuilder builder)
		{
			// Builder properties are looked up by exact name, so a keyword containing spaces finds
			// none and is written through the string indexer. When a property exists, a null or
			// unconvertible value throws ArgumentException.
			PropertyInfo property = _builderType.GetProperty(propertyName);
			if (property != null)
			{
				if (TryConvertValueToType(value, property.PropertyType, out var convertedValue))
				{
					property.SetValue(builder, convertedValue);
					return;
				}
				throw new ArgumentException(string.Format("Invalid value '{0}' for property '{1}'.", value, propertyName));
			}
			builder[propertyName] = value;
		}

		private bool TryConvertValueToType(object value, Type convertToType, out object convertedValue)
		{
			convertedValue = null;
			if (value == null)
			{
				return false;
			}
			try
			{
				// Enum values are parsed by name. Only cast and format failures count as
				// unconvertible; other exceptions, such as Enum.Parse's for an unknown name, reach
				// the caller.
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
			catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
			{
				return false;
			}
		}

		private object GetPreparedValue(string keyword, object value)
		{
			// Non-string values are kept as they are. A string is written to the cleared scratch
			// builder and read back from its connection string, so the stored text carries the
			// provider's own quoting. If that throws or the keyword isn't found, the raw text is
			// used.
			if (!(value is string text))
			{
				return value;
			}
			_testValueBuilder.Clear();
			try
			{
				SetValue(keyword, value, _testValueBuilder);
				return ParseConnectionStringValue(keyword, _testValueBuilder.ConnectionString) ?? text;
			}
			catch
			{
				return text;
			}
		}

		private object ApplyTestValues(object target)
		{
			if (!(target is string text) || ExpressionInfo.FromString(text).IsNullOrEmpty())
			{
				return target;
			}
			return ParameterSubstitutionService.SubstituteParameters((ExpressionInfo)text, _parameters, true).EvalConst(false);
		}

		private bool TryFindKey(string propertyName, out string key)
		{
			key = null;
			// The name, and then its alias, have spaces removed before being compared
			// case-insensitively with each builder key.
			string compactName = _replaceAlias(propertyName.Replace(" ", "")).Replace(" ", "");
			foreach (string builderKey in _builder.Keys)
			{
				if (builderKey.Replace(" ", "").Equals(compactName, StringComparison.InvariantCultureIgnoreCase))
				{
					key = builderKey;
					return true;
				}
			}
			return false;
		}

		private static DbConnectionStringBuilder CreateTestBuilder(Type sourceType)
		{
			return Activator.CreateInstance(sourceType) as DbConnectionStringBuilder;
		}

		/// <summary>
		/// Walks the string matching the keyword character by character, skipping whitespace,
		/// ignoring case, and starting over on a mismatch. Once every character matches, it reads
		/// the value after the next '='. For Data Source=x, the compact keyword datasource
		/// completes at the final e, and the value starts after the following '='.
		/// </summary>
		private static string ParseConnectionStringValue(string keyword, string connectionString)
		{
			string compactKeyword = keyword.Replace(" ", "").ToLowerInvariant();
			int matched = 0;
			for (int i = 0; i < connectionString.Length; i++)
			{
				char c = connectionString[i];
				if (char.IsWhiteSpace(c))
				{
					continue;
				}
				if (char.ToLowerInvariant(c) != compactKeyword[matched++])
				{
					matched = 0;
					continue;
				}
				if (matched < compactKeyword.Length)
				{
					continue;
				}
				int equalsIndex = connectionString.IndexOf("=", i);
				if (equalsIndex < 0)
				{
					break;
				}
				return ParseValueFromConnectionString(connectionString, equalsIndex + 1);
			}
			return null;
		}

		/// <summary>
		/// Copies characters up to the first semicolon outside quotes and keeps the quotes. From
		/// "a;b";x it returns "a;b", because the first semicolon lies inside an open quote.
		/// </summary>
		private static string ParseValueFromConnectionString(string connectionString, int startValueIndex)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// lastQuoteIndex is the last counted quote and openQuotes the open-quote parity; a quote directly after
			// a counted one is an escaped pair and is not counted.
			int lastQuoteIndex = -1;
			int openQuotes = 0;
			for (int i = startValueIndex; i < connectionString.Length; i++)
			{
				char c = connectionString[i];
				if (c == '"')
				{
					if (lastQuoteIndex < 0 || i - lastQuoteIndex >= 2)
					{
						if (openQuotes % 2 == 0)
						{
							openQuotes++;
						}
						else
						{
							openQuotes--;
						}
						lastQuoteIndex = i;
					}
				}
				else if (openQuotes == 0 && c.ToString() == ";")
				{
					break;
				}
				stringBuilder.Append(c);
			}
			return stringBuilder.ToString();
		}
	}
}
