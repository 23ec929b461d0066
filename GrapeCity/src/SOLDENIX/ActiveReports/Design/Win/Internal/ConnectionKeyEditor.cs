/*
 * Lets a user edit a database connection string as keyword/value pairs whose values may be report
 * expressions that refer to parameters. ConnectionModelBase owns a ConnectionStringWrapper around
 * a provider DbConnectionStringBuilder and a ConnectionKeyEditor for extra options. Subclasses
 * supply option keys, aliases and a Build step, and any change sets a dirty flag so
 * ConnectionString and ConnectionExpression are rebuilt lazily by Reset then Build. Each
 * ConnectionKeyItem validates itself by evaluating its value against the parameters and asking the
 * model to try it on the builder. The wrapper puts evaluated values into the builder but keeps
 * each keyword's original expression text, then puts that text back into the provider-formatted
 * string to produce the expression form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Keeps AvailableKeys equal to AllAvailableKeys minus the names already used by rows, so a key
	/// picker offers only unused keys.
	/// </summary>
	internal class ConnectionKeyEditor : DisposableViewModel
	{
		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
		private readonly Func<string, string, bool> _validateFn;
		private IEnumerable<ParameterViewModel2> _parameters;

		public readonly string[] AllAvailableKeys;

		public ObservableCollection<ConnectionKeyItem> Keys { get; }

		public ObservableCollection<string> AvailableKeys { get; }

		public IDelegateCommand SelectParameterCommand { get; }

		public ConnectionKeyEditor(
			string[] allAvailableKeys,
			Action<Action<ParameterInfo2>, string> selectParameterFn,
			Func<string, string, bool> validateFn,
			IEnumerable<ParameterViewModel2> availableParameters)
		{
			AllAvailableKeys = allAvailableKeys;
			_selectParameterFn = selectParameterFn;
			_validateFn = validateFn;
			_parameters = availableParameters;
			Keys = new ObservableCollection<ConnectionKeyItem>();
			// Starts with every key offered; the list observer below trims it as soon as rows
			// exist.
			AvailableKeys = new ObservableCollection<string>(new List<string>(allAvailableKeys));

			// prevents the duplication of keys in grid
			Disposables.Add(Keys.ObserveList(
				(cc, cd) =>
				{
					// Recomputes on list notifications and on each row's Name change, so renaming
					// a row releases its old key back to the picker.
					UpdateAvailableKeys();
					return cc.Listen(x => x.Name, by => UpdateAvailableKeys());
				},
				ce => UpdateAvailableKeys()));

			SelectParameterCommand = new DelegateCommand<string>(
				key =>
				{
					// The callback writes the chosen parameter's DisplayValue into the row whose
					// Name equals the command argument.
					selectParameterFn(
						cb => Keys.FirstOrDefault(by => by.Name == key).Value = cb.DisplayValue,
						"Key");
				});
		}

		// cloned constructor
		public ConnectionKeyEditor(ConnectionKeyEditor other)
			: this(other.AllAvailableKeys, other._selectParameterFn, other._validateFn, other._parameters)
		{
			// Copies go through AddNewKey so each gets subscriptions tied to this editor; Name is
			// set before Value so the last validation sees both.
			foreach (var item in other.Keys)
			{
				var added = AddNewKey();
				added.Name = item.Name;
				added.Value = item.Value;
			}
		}

		public ConnectionKeyItem AddNewKey()
		{
			// The row gets this editor as Parent and the same parameter list, used later to
			// evaluate its value.
			var key = new ConnectionKeyItem(this, _parameters);
			Keys.Add(key);

			return key;
		}

		public void Clear()
		{
			// Rows are disposed before removal, releasing the subscriptions each row holds on
			// Keys.
			foreach (var key in Keys)
			{
				key.Dispose();
			}

			Keys.Clear();
		}

		private void UpdateAvailableKeys()
		{
			// Example: AllAvailableKeys {A, B, C} and one row named B gives {A, C}; this
			// comparison is case-sensitive, unlike the row's duplicate check.
			var keys = AllAvailableKeys.Where(a => Keys.All(by => by.Name != a)).ToArray();
			// Rebuilds only when the set differs, so unchanged keys raise no collection
			// notifications.
			if (keys.Length != AvailableKeys.Count || keys.Any(a => !AvailableKeys.Contains(a)))
			{
				AvailableKeys.Clear();
				AvailableKeys.AddRange(keys);
			}
		}

		public bool Validate(string name, string value) => _validateFn(name, value);
	}

	internal class ConnectionKeyItem : DisposableViewModel
	{
		private string _name;

		public readonly ConnectionKeyEditor Parent;

		private string _value;

		private bool _isValidName = true;

		private bool _isValidValue;

		private IEnumerable<ParameterViewModel2> _parameters;

		public ConnectionKeyItem(
			ConnectionKeyEditor parent,
			IEnumerable<ParameterViewModel2> parameters)
		{
			Parent = parent;
			_parameters = parameters;

			// Every row watches the whole list because adding, removing or renaming another row
			// can create or remove a duplicate name.
			Disposables.Add(Parent.Keys.ObserveList(
				(cb, cc) =>
				{
					Validate();
					return cb.Listen(x => x.Name, by => Validate());
				},
				cd => Validate()));
		}

		public string Name
		{
			get => _name;
			set
			{
				SetProperty(() => Name, ref _name, value);
				Validate();
			}
		}

		public void Validate()
		{
			// Case is ignored, so rows "Timeout" and "timeout" are both marked invalid; two rows
			// with null names also match each other.
			IsValidName = Parent.Keys.All(a => a == this || !StringComparer.OrdinalIgnoreCase.Equals(a.Name, Name));
			// The value is evaluated as an expression against the parameters, so a parameter
			// reference is checked by its evaluated string, not its text.
			var val = (string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)Value, _parameters, true);
			IsValidValue = Parent.Validate(Name, val);
		}

		[Browsable(false)]
		public bool IsValidName
		{
			get => _isValidName;
			set { SetProperty(() => IsValidName, ref _isValidName, value); }
		}

		public string Value
		{
			get => _value;
			set
			{
				SetProperty(() => Value, ref _value, value);
				Validate();
			}
		}

		[Browsable(false)]
		public bool IsValidValue
		{
			get => _isValidValue;
			set { SetProperty(() => IsValidValue, ref _isValidValue, value); }
		}

		[Browsable(false)]
		public bool IsValid => _isValidName && _isValidValue;
	}

	internal class ConnectionModelBase : ActiveModel, DataSourceModelBase, INotifyPropertyChanged
	{
		private bool _needBuild;

		protected System.Action<System.Action<ParameterInfo2>, string> SelectParameterFn { get; }
		
		protected ConnectionStringWrapper Builder { get; }

		public string[] AvailableOptions => GetAvailableOptions();

		public virtual bool CanGoNext { get; }

		public string ConnectionString
		{
			get
			{
				// Rebuilds only when something changed since the last build; otherwise the
				// builder's current string is returned.
				if (_needBuild)
				{
					BuildInternal();
				}

				return Builder.ConnectionString;
			}
		}

		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild)
				{
					BuildInternal();
				}

				return Builder.ConnectionExpression;
			}
		}

		public ConnectionKeyEditor AdvancedOptions { get; }

		public IDelegateCommand AdvancedOptionsCommand { get; }
		
		public ConnectionModelBase(
			DbConnectionStringBuilder builder,
			Action<Action<ParameterInfo2>, string> selectParameterFn, 
			Action<ConnectionKeyEditor, string> advancedOptions,
			IEnumerable<ParameterViewModel2> parameters)
		{
			Builder = new ConnectionStringWrapper(builder, parameters, ReplaceAlias);
			SelectParameterFn = selectParameterFn;
			// Passing Validate as the editor's check means each advanced row is tried against this
			// model's own builder.
			AdvancedOptions = new ConnectionKeyEditor(AvailableOptions, SelectParameterFn, Validate, parameters);
			AdvancedOptionsCommand = new DelegateCommand<ConnectionKeyEditor>(
				_ =>
				{
					// Marks the model dirty after the dialog returns, so the next read rebuilds
					// with the edited options.
					advancedOptions(AdvancedOptions, AdvancedOptionsTitle);
					_needBuild = true;
				});
		}

		protected virtual string AdvancedOptionsTitle { get; }

		/// <summary>
		/// Tries the assignment on a freshly reset builder, so only this key is present; an empty
		/// name or any exception from the setter returns false. The finally block marks a rebuild
		/// because the reset discarded the built contents.
		/// </summary>
		public virtual bool Validate(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			Builder.Reset();
			try
			{
				Builder[name] = value;
			}
			catch
			{
				return false;
			}
			finally
			{
				_needBuild = true;
			}

			return true;
		}

		/// <summary>
		/// Subclass property setters use this so any change to a connection field invalidates the
		/// cached string and expression.
		/// </summary>
		protected void SetBuildProperty<T>(System.Linq.Expressions.Expression<Func<T>> expression, ref T field, T value)
		{
			SetProperty(expression, ref field, value);
			_needBuild = true;
		}

		protected virtual string[] GetAvailableOptions() => new string[0];

		protected virtual string ReplaceAlias(string value) => value;

		protected virtual void Build()
		{

		}

		/// <summary>
		/// Reset first so Build starts from an empty builder with no stale expression texts; the
		/// default Build adds nothing, giving an empty string.
		/// </summary>
		private void BuildInternal()
		{
			Builder.Reset();
			Build();
			_needBuild = false;
		}
	}

	internal class ConnectionStringWrapper
	{
		private const string ParametersSeparator = ";";
		private const string ParameterConcatenationSymbol = "=";

		/// <summary>
		/// A second instance of the same builder type, used only to see how the provider formats a
		/// single value.
		/// </summary>
		private readonly DbConnectionStringBuilder _testValueBuilder;
		private readonly DbConnectionStringBuilder _builder;
		private readonly Type _builderType;

		private IEnumerable<ParameterViewModel2> _parameters;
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
		/// Reads return what the builder holds (evaluated values); writes also record the original
		/// expression text.
		/// </summary>
		public object this[string name]
		{
			get => _builder[name];
			set => SetValue(name, value);
		}
		
		public ConnectionStringWrapper(
			DbConnectionStringBuilder builder,
			IEnumerable<ParameterViewModel2> parameters,
			Func<string, string> aliasReplacer)
		{
			_replaceAlias = aliasReplacer;
			_builder = builder;
			_builderType = _builder.GetType();
			_parameters = parameters;
			_parameterValues = new Dictionary<string, object>();
			_testValueBuilder = CreateTestBuilder(_builderType);
		}

		public void Reset()
		{
			// Clears both the builder and the recorded texts, keeping them in step.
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
			}
		}

		/// <summary>
		/// Example: builder string "Data Source=srv;Initial Catalog=db" with recorded text X for
		/// "Initial Catalog" gives "Data Source=srv;Initial Catalog=X", which is then parsed as an
		/// expression.
		/// </summary>
		private ExpressionInfo BuildExpression()
		{
			// Splits on ';' outside quotes, so a quoted value containing ';' stays in one segment.
			var parameters = ConnectionStringBuilderWrapper.SplitConnectionString(ConnectionString);
			for (var i = 0; i < parameters.Length; i++)
			{
				var parameter = parameters[i];
				if (!string.IsNullOrWhiteSpace(parameter))
				{
					var keyword = parameter.Substring(0, parameter.IndexOf(ParameterConcatenationSymbol[0]));
					// Spaces and case are ignored, so a recorded "InitialCatalog" matches the
					// builder's "Initial Catalog".
					var key = _parameterValues.Keys.FirstOrDefault(a => KeywordsAreEqual(a, keyword));
					if (!string.IsNullOrEmpty(key))
					{
						parameters[i] = $"{key}{ParameterConcatenationSymbol}{_parameterValues[key]}";
					}
				}
			}

			var connectionString = string.Join(ParametersSeparator, parameters);
			_needBuild = false;
			return ExpressionInfo.Parse(connectionString);
		}

		private void SetValue(string name, object val)
		{
			// Text that parses to an empty expression is stored as an empty string.
			if (val != null && ExpressionInfo.FromString(val.ToString()).IsNullOrEmpty())
			{
				val = string.Empty;
			}

			// Maps the name through ReplaceAlias to the builder's own keyword spelling, falling
			// back to the name as given.
			var keyword = TryFindKey(name, out var foundKey) ? foundKey : name;
			
			// The builder gets the evaluated value, so provider type checks see a concrete value
			// rather than expression text.
			var testValue = ApplyTestValues(val);
			SetValue(keyword, testValue, _builder);

			var preparedValue = GetPreparedValue(keyword, val);

			// The original text is kept only while the builder holds the keyword; otherwise a
			// stale entry is dropped and BuildExpression leaves that segment as the builder wrote
			// it.
			if (_builder.Keys.Cast<string>().Any(key => KeywordsAreEqual(key, keyword)) && preparedValue != null)
			{
				_parameterValues[keyword] = preparedValue;
			}
			else if (_parameterValues.ContainsKey(keyword))
			{
				_parameterValues.Remove(keyword);
			}

			_needBuild = true;
		}

		private static bool KeywordsAreEqual(string a, string b) =>
			a.Replace(" ", string.Empty).Equals(b.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase);

		private void SetValue(string name, object val, DbConnectionStringBuilder builder)
		{
			// Some providers support this type of setter for certain parameters:
			// e.g. for SQL connection if it is set to true the Authentication parameter is then set to Active Directory integrated.
			// Accessing the getter of the property all not found the corresponding keys does not allow to understand what keyword
			// to use to match a key with the value. We process properties explicitly and preserve keywords matching for other parameters.
			var info = _builderType.GetProperty(name);
			// A typed builder property with the same name is set directly when the value converts
			// to its type; otherwise the keyword indexer is used.
			if (info != null && TryConvertValueToType(val, info.PropertyType, out var varType))
			{
				info.SetValue(builder, varType);
			}
			else
			{
				builder[name] = val;
			}
		}

		private bool TryConvertValueToType(object value, Type type, out object result)
		{
			result = null;

			if (value == null)
			{
				return false;
			}

			try
			{
				// Example: "true" to bool succeeds; "abc" to int throws FormatException and
				// returns false. Other exception types propagate.
				result = Convert.ChangeType(value, type);
				return true;
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
			{
				return false;
			}
		}

		// Adds connection string test value to get a valid and unquoted value when setting double-quoted and connection string segments.
		private object GetPreparedValue(string name, object val)
		{
			// Non-string values need no formatting and are kept as given.
			if (!(val is string value))
			{
				return val;
			}

			// Cleared on each call so its connection string holds only this keyword.
			_testValueBuilder.Clear();
			try
			{
				SetValue(name, val, _testValueBuilder);
				// Reads the value back in the form the provider writes it, for example quoted when
				// it contains ';'; if the keyword is not found or the setter throws, the raw text
				// is used.
				return ParseConnectionStringValue(name, _testValueBuilder.ConnectionString) ?? value;
			}
			catch
			{
				return value;
			}
		}

		// Adds parameter test value for selected parameters to have an ability to pass value further to the connection string builder
		private object ApplyTestValues(object val) => 
			val != null && val is string value && !ExpressionInfo.FromString(value).IsNullOrEmpty() ? 
				ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)value, _parameters, true).EvalConst(false) : val;

		private bool TryFindKey(string keyword, out string result)
		{
			result = null;
			var prepared = _replaceAlias(keyword.Replace(" ", "")).Replace(" ", "");
			foreach (string option in _builder.Keys)
			{
				if (option.Replace(" ", "").Equals(prepared, StringComparison.InvariantCultureIgnoreCase))
				{
					result = option;
					return true;
				}
			}

			return false;
		}

		private static DbConnectionStringBuilder CreateTestBuilder(Type type) =>
			Activator.CreateInstance(type) as DbConnectionStringBuilder;

		/// <summary>
		/// Matches the space-free, lower-cased keyword against the string, skipping whitespace, and
		/// reads the value after the next '='. Example: "Initial Catalog" against "Initial
		/// Catalog=db" matches "initialcatalog", finds '=', returns "db".
		/// </summary>
		private static string ParseConnectionStringValue(string keyword, string connectionString)
		{
			var val = keyword.Replace(" ", "").ToLowerInvariant();
			var i = 0;

			for (var j = 0; j < connectionString.Length; j++)
			{
				var ch = connectionString[j];
				if (char.IsWhiteSpace(ch))
				{
					continue;
				}

				if (char.ToLowerInvariant(ch) != val[i++])
				{
					i = 0;
					continue;
				}

				if (i >= val.Length)
				{
					var index = connectionString.IndexOf(ParameterConcatenationSymbol, j);
					if (index < 0)
					{
						return null;
					};

					return ParseValueFromConnectionString(connectionString, index + 1);
				}
			}

			return null;
		}

		/// <summary>
		/// Copies characters from index up to the first ';' outside quotes, keeping the quotes.
		/// Example: "\"a;b\";x" yields "\"a;b\"".
		/// </summary>
		private static string ParseValueFromConnectionString(string connectionString, int index)
		{
			var result = new System.Text.StringBuilder();

			// Two adjacent quotes indicate a literal quote character.
			var doubleQuoteStartIndex = -1;

			// Switch between opened and closed state. Use '% 2' as indicator of closed state.
			int doubleQuoteState = 0;
			for (var i = index; i < connectionString.Length; i++)
			{
				var c = connectionString[i];
				if (c == '\"')
				{
					// A quote directly after the previous toggling quote does not change state, so
					// a doubled quote is copied as a literal without ending the quoted part.
					if (doubleQuoteStartIndex < 0 || doubleQuoteStartIndex >= 0 && i - doubleQuoteStartIndex >= 2)
					{
						if (doubleQuoteState % 2 == 0)
						{
							doubleQuoteState++;
						}
						else
						{
							doubleQuoteState--;
						}

						doubleQuoteStartIndex = i;
					}
				}
				else if (doubleQuoteState == 0 && c.ToString() == ParametersSeparator)
				{
					break;
				}

				result.Append(c);
			}
			
			return result.ToString();
		}
	}

}
