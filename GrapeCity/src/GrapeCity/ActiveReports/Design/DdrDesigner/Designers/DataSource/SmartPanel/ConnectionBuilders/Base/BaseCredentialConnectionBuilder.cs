/*
 * Keeps a data source connection string and a set of editable advanced properties in step, and
 * holds the password apart from the string so it can be left out or put back.
 * ParseConnectionString picks a builder for the string, resets the properties and, for constant
 * strings, copies each key's value into the matching property. Reads and edits go through the
 * indexer, Remove and the property-change override. BuildConnectionString writes property values
 * and the held password back before producing the string. Synonym keys are matched to property
 * names through the map a subclass returns.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using System.ComponentModel;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	/// <summary>
	/// Subclasses supply the username and password key aliases, and may supply a synonym map,
	/// advanced properties and a save-password check.
	/// </summary>
	internal class BaseCredentialConnectionBuilder : BaseCustomTypeDescriptor, IAdvancedConnectionBuilder, IConnectionBuilder, IDisposable
	{
		/// <summary>
		/// Expression strings stay with an expression builder; only Constant strings are parsed
		/// into properties, by ParseConnectionString and Update.
		/// </summary>
		private enum ConnectionStringType
		{
			Expression,
			Constant
		}

		private IExpressionEvaluatorService _expressionEvaluatorService;
		private ExpressionInfo _connectionString;
		private string[] _usernameKeys;
		private string[] _passwordKeys;
		/// <summary>
		/// The password is held outside the builder and is kept by RemovePassword, so turning
		/// SavePassword back on can restore it; each parse clears it first.
		/// </summary>
		private string _tempPassword;
		/// <summary>
		/// Starts true; when false, BuildConnectionString strips every password key.
		/// </summary>
		private bool _savePassword;
		public event EventHandler ConnectionStringChanged;
		public event EventHandler ConnectionPropertyChanged;

		/// <summary>
		/// Replaced on each parse and set to null by Dispose; members that find it null return
		/// empty or do nothing.
		/// </summary>
		protected ICustomConnectionStringBuilder ConnectionStringBuilder;
		/// <summary>
		/// Optional provider builder, passed only to the constant-string builder.
		/// </summary>
		private readonly DbConnectionStringBuilder _internalConnectionStringBuilder;
		private ConnectionStringType _connectionStringType;

		public BaseCredentialConnectionBuilder(
			ExpressionInfo expressionInfo,
			IExpressionEvaluatorService eval,
			string[] usernameKeys,
			string[] passwordKeys,
			DbConnectionStringBuilder connectionBuilder = null)
		{
			_connectionString = expressionInfo;
			_internalConnectionStringBuilder = connectionBuilder;

			// Both key arrays are required but may be empty, as SqliteConnectionBuilder passes
			// them.
			_usernameKeys = usernameKeys ?? throw new ArgumentNullException(nameof(usernameKeys));
			_passwordKeys = passwordKeys ?? throw new ArgumentNullException(nameof(passwordKeys));
			_savePassword = true;

			_expressionEvaluatorService = eval ?? throw new ArgumentNullException(nameof(eval));
			// Parsing here means the virtual DetectSavePassword runs before any subclass
			// constructor body.
			ParseConnectionString(_connectionString);
		}

		public string this[string key]
		{
			get
			{
				// A null key yields an empty string and never reaches the builder.
				return key == null ? string.Empty : GetConnectionStringParameter(key);
			}
			set
			{
				SetConnectionStringParameter(key, value, OnConnectionPropertyChanged);
			}
		}

		/// <summary>
		/// Returns the builder's value when it is not blank, otherwise the value of the advanced
		/// property with exactly that name, or empty if there is none.
		/// </summary>
		private string GetConnectionStringParameter(string key)
		{
			if (ConnectionStringBuilder == null)
				return string.Empty;

			string result = ConnectionStringBuilder.GetValueByKey(key);
			return !string.IsNullOrWhiteSpace(result) ? result : GetDescriptorValue(key);
		}

		private string GetDescriptorValue(string key)
		{
			PropertyDescriptor pd = GetProperties()[key];
			if (pd == null)
				return string.Empty;

			var obj = pd.GetValue(this);
			return obj != null ? Convert.ToString(obj) : string.Empty;
		}

		/// <summary>
		/// An existing entry is removed first, raising the callback, so the key is written afresh.
		/// The value then goes to the advanced property named by the key or its synonym: an empty
		/// value resets that property, and a key with no property is written straight to the
		/// builder. The callback can therefore run twice for one set.
		/// </summary>
		private void SetConnectionStringParameter(string key, string value, Action onConnectionPropertyChanged)
		{
			if (ConnectionStringBuilder == null)
				return;

			if (ConnectionStringBuilder.ContainsKey(key))
			{
				ConnectionStringBuilder.RemoveKey(key);
				SafeExecuteAction(onConnectionPropertyChanged);
			}

			// Password-type keys are also held in _tempPassword so BuildConnectionString can
			// restore them.
			StorePassword(key, value);

			var (isMappedPropertyExist, mappedPropertyName) = MapAdvancedProperty(GetAdvancedPropertiesMap(), key);
			var propertyName = key;
			if (isMappedPropertyExist)
				propertyName = mappedPropertyName;

			// ignoreCase is true, so "packet size" finds "Packet Size".
			var pd = GetProperties().Find(propertyName, true);
			SetPropertyDescriptorValue(pd, value, () => ConnectionStringBuilder.UpdateKey(key, value));

			SafeExecuteAction(onConnectionPropertyChanged);
		}

		private void StorePassword(string key, string value)
		{
			if (ConnectionStringBuilder.GetKeyComparer().GetKeyType(key) == KeyType.Password)
				StorePassword(value);
		}

		/// <summary>
		/// A null descriptor runs the fallback action, which may itself be null; otherwise value
		/// must be non-null, as its Length is read.
		/// </summary>
		private void SetPropertyDescriptorValue(PropertyDescriptor propertyDescriptor, string value, Action fillKeyValueAction)
		{
			if (propertyDescriptor == null)
			{
				SafeExecuteAction(fillKeyValueAction);
			}
			else if (value.Length > 0)
			{
				propertyDescriptor.SetValue(this, value);
			}
			else
			{
				propertyDescriptor.ResetValue(this);
			}
		}

		private void SafeExecuteAction(Action action)
		{
			action?.Invoke();
		}

		/// <summary>
		/// Removes the key from the builder; the change event is raised only when the key maps to
		/// an advanced property that can be reset.
		/// </summary>
		public void Remove(string key)
		{
			if (ConnectionStringBuilder == null)
				return;

			ConnectionStringBuilder.RemoveKey(key);

			var (isMappedPropertyExist, mappedPropertyName) = MapAdvancedProperty(GetAdvancedPropertiesMap(), key);
			if (!isMappedPropertyExist)
				return;

			var pd = GetProperties().Find(mappedPropertyName, true);
			if (pd == null || !pd.CanResetValue(this))
				return;

			pd.ResetValue(this);
			OnConnectionPropertyChanged();
		}

		public bool SavePassword
		{
			get => _savePassword;
			// Acts only on a real toggle; switching on writes the held password back at once,
			// while switching off leaves it until the next build strips it.
			set
			{
				if (value == _savePassword)
					return;

				_savePassword = value;
				if (_savePassword)
					SetPassword();

				OnConnectionPropertyChanged();
			}
		}

		/// <summary>
		/// Reading runs BuildConnectionString with all its side effects; writing reparses.
		/// </summary>
		public ExpressionInfo ConnectionString
		{
			get => BuildConnectionString();
			set => SetConnectionString(value);
		}

		private void OnConnectionPropertyChanged()
		{
			ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnConnectionStringChanged()
		{
			ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns resettable properties to their defaults so values from an earlier string do not
		/// survive a new parse.
		/// </summary>
		private void ResetAdvancedProperties()
		{
			foreach (PropertyDescriptor property in GetProperties())
				if (property.CanResetValue(this))
					property.ResetValue(this);
		}

		/// <summary>
		/// Order matters: the held password and properties are cleared, a builder is chosen and
		/// loaded, DetectSavePassword then sees the new builder, and only constant strings are
		/// copied into properties, which refills _tempPassword from any password key.
		/// ConnectionStringChanged fires last.
		/// </summary>
		public void ParseConnectionString(ExpressionInfo expressionInfo)
		{
			_tempPassword = string.Empty;
			ResetAdvancedProperties();

			// An expression that is the empty string counts as a constant.
			if (expressionInfo.IsExpression && !expressionInfo.IsEmptyString)
			{
				_connectionStringType = ConnectionStringType.Expression;
				ConnectionStringBuilder = new CustomExpressionConnectionStringBuilder();
			}
			else
			{
				_connectionStringType = ConnectionStringType.Constant;
				ConnectionStringBuilder = new CustomConnectionStringBuilder(_expressionEvaluatorService, _usernameKeys, _passwordKeys, _internalConnectionStringBuilder);
			}


			ConnectionStringBuilder.SetConnectionString(expressionInfo);
			DetectSavePassword();
			if (_connectionStringType == ConnectionStringType.Constant)
			{
				// The builder's own output is reparsed, not the raw expression, so properties
				// reflect what the builder kept.
				UpdatedValuesByConnectionString(ConnectionStringBuilder.BuildConnectionString());
			}

			SafeExecuteAction(OnConnectionStringChanged);
		}

		/// <summary>
		/// Hook run after the builder is loaded; does nothing here.
		/// </summary>
		protected virtual void DetectSavePassword()
		{
		}

		/// <summary>
		/// A string that DbConnectionStringBuilder rejects leaves every property as it was. No
		/// fallback action is passed, so keys with no matching property are skipped.
		/// </summary>
		private void UpdatedValuesByConnectionString(string connectionString, bool isStorePasswordRequired = true)
		{
			var dbBuilder = new DbConnectionStringBuilder();
			try
			{
				dbBuilder.ConnectionString = connectionString;
			}
			catch
			{
				return;
			}

			foreach (var item in dbBuilder.Keys)
			{
				string key = item.ToString();
				if (string.IsNullOrWhiteSpace(key))
				{
					continue;
				}

				var objectValue = dbBuilder[key];

				var value = objectValue == null ? string.Empty : objectValue.ToString();

				if (isStorePasswordRequired)
					StorePassword(key, value);

				var (isMappedPropertyExist, mappedPropertyName) = MapAdvancedProperty(GetAdvancedPropertiesMap(), key);
				if (isMappedPropertyExist)
					key = mappedPropertyName;

				var property = GetProperties().Find(key, true);
				SetPropertyDescriptorValue(property, value, null);
			}
		}

		/// <summary>
		/// Compares trimmed, lower-cased text, so " ADDR" finds an "Addr" entry and returns its
		/// value; a null or empty map, or no match, gives (false, empty).
		/// </summary>
		private (bool isMapped, string mappedValue) MapAdvancedProperty(IDictionary<string, string> map, string value)
		{
			if ((map == null) || (map.Keys?.Count <= 0))
			{
				return (false, string.Empty);
			}
			else
			{
				foreach (var mapEntry in map)
				{
					if (mapEntry.Key.Trim().ToLower() == value.Trim().ToLower())
					{
						return (true, mapEntry.Value);
					}
				}
				return (false, string.Empty);
			}
		}

		/// <summary>
		/// Inverse lookup on the map's values, returning the key of the first entry met, so when
		/// several synonyms share one value only one of them comes back.
		/// </summary>
		private (bool isMapped, string mappedValue) ReverseMapAdvancedProperty(IDictionary<string, string> map, string value)
		{
			if ((map == null) || (map.Values?.Count <= 0))
			{
				return (false, string.Empty);
			}
			else
			{
				foreach (var mapEntry in map)
				{
					if (mapEntry.Value.Trim().ToLower() == value.Trim().ToLower())
					{
						return (true, mapEntry.Key);
					}
				}
				return (false, string.Empty);
			}
		}

		/// <summary>
		/// Null means no synonyms; both lookups then report no match.
		/// </summary>
		public virtual IDictionary<string, string> GetAdvancedPropertiesMap()
		{
			return null;
		}

		/// <summary>
		/// Changed property values go into the builder, then the password is stripped or restored
		/// by SavePassword, then the string is produced. With no builder the result is an empty
		/// constant.
		/// </summary>
		public virtual ExpressionInfo BuildConnectionString()
		{
			string connectionString = string.Empty;

			if (ConnectionStringBuilder != null)
			{
				SetAdvancedPropertiesToBuilder();
				if (!_savePassword)
					RemovePassword();
				else
					SetPassword();

				connectionString = ConnectionStringBuilder.BuildConnectionString();
			}

			return ExpressionInfo.FromString(connectionString);
		}

		/// <summary>
		/// Property names are turned back into connection keys first. Only keys already in the
		/// builder are updated, so a property never adds a key, and values at their default or
		/// blank are skipped.
		/// </summary>
		private void SetAdvancedPropertiesToBuilder()
		{
			if (ConnectionStringBuilder == null)
				return;

			foreach (PropertyDescriptor property in GetProperties())
			{
				string value = property.GetValue(this)?.ToString();
				var key = property.Name;
				var (isMappedPropertyExist, mappedPropertyName) = ReverseMapAdvancedProperty(GetAdvancedPropertiesMap(), key);
				if (isMappedPropertyExist)
					key = mappedPropertyName;

				if (!property.ShouldSerializeValue(this))
					continue;
				if (string.IsNullOrWhiteSpace(value))
					continue;
				if (string.IsNullOrWhiteSpace(key) || !ConnectionStringBuilder.ContainsKey(key))
					continue;
				ConnectionStringBuilder.UpdateKey(key, value);
			}
		}

		/// <summary>
		/// Removes every password alias, not just the first; the held password stays.
		/// </summary>
		private void RemovePassword()
		{
			if (ConnectionStringBuilder == null)
				return;

			for (int i = 0; i < _passwordKeys.Length; i++)
			{
				ConnectionStringBuilder.RemoveKey(_passwordKeys[i]);
			}
		}

		public void StorePassword(string password)
		{
			_tempPassword = password;
		}

		/// <summary>
		/// Writes under the first password key only; nothing happens with no password keys or a
		/// blank held password.
		/// </summary>
		public void SetPassword()
		{
			if (ConnectionStringBuilder == null || _passwordKeys.Length == 0 || String.IsNullOrWhiteSpace(_tempPassword))
				return;
			ConnectionStringBuilder.UpdateKey(GetPasswordKey(), _tempPassword);
		}

		public string GetPassword()
		{
			return _tempPassword;
		}

		/// <summary>
		/// Also used by the ConnectionString setter; the parse raises ConnectionStringChanged.
		/// </summary>
		public void SetConnectionString(ExpressionInfo expressionInfo)
		{
			_connectionString = expressionInfo;
			ParseConnectionString(_connectionString);
		}

		/// <summary>
		/// Later calls that check for a null builder then do nothing.
		/// </summary>
		public void Dispose()
		{
			_connectionString = default(ExpressionInfo);
			ConnectionStringBuilder = default(ICustomConnectionStringBuilder);
		}

		/// <summary>
		/// The edited value is compared with the value listed for that property in
		/// GetAdvancedProperties: equal removes the key, so a property set back to it leaves the
		/// string, and anything else is written. ConnectionPropertyChanged fires even with no
		/// builder.
		/// </summary>
		protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
		{
			if (sender is PropertyDescriptor descriptor)
			{
				if (ConnectionStringBuilder != null)
				{
					// The string key is mapped back to its synonym, and the builder is updated
					// under that key.
					string newValue = descriptor.GetValue(this)?.ToString();
					string oldValue = GetAdvancedProperties()
						.FirstOrDefault(by => by.Name == descriptor.DisplayName)
						.Value
						?.ToString();

					var key = descriptor.DisplayName;
					var (isMappedPropertyExist, mappedPropertyName) = ReverseMapAdvancedProperty(GetAdvancedPropertiesMap(), key);
					if (isMappedPropertyExist)
						key = mappedPropertyName;

					if (oldValue == newValue)
					{
						ConnectionStringBuilder.RemoveKey(key);
					}
					else
					{
						ConnectionStringBuilder.UpdateKey(key, newValue);
					}
				}
			}

			OnConnectionPropertyChanged();
		}

		/// <summary>
		/// Re-copies the builder's current keys into properties for constant strings, without
		/// touching the held password, then raises ConnectionPropertyChanged.
		/// </summary>
		public void Update()
		{
			if (_connectionStringType == ConnectionStringType.Constant)
			{
				UpdatedValuesByConnectionString(ConnectionStringBuilder.BuildConnectionString(), false);
			}

			OnConnectionPropertyChanged();
		}

		/// <summary>
		/// First alias, or empty when there are none, as for SqliteConnectionBuilder.
		/// </summary>
		public virtual string GetUsernameKey()
		{
			return _usernameKeys != null && _usernameKeys.Length > 0 ? _usernameKeys.First() : string.Empty;
		}

		public virtual string GetPasswordKey()
		{
			return _passwordKeys != null && _passwordKeys.Length > 0 ? _passwordKeys.First() : string.Empty;
		}
	}
}
