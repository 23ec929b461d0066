/*
 * Keeps a connection string and a set of advanced property descriptors in step, and keeps the
 * password apart from the string. ParseConnectionString picks a builder: one for non-empty
 * expressions and one for constants. It loads the string and, for constants, copies each parsed
 * key into the matching descriptor, either directly or through the optional key-to-property map.
 * Edits made through the indexer, Remove or descriptor change events write back to the builder and
 * raise ConnectionPropertyChanged. BuildConnectionString copies descriptor values into the
 * builder, then adds or strips the password depending on SavePassword. The password lives in
 * _tempPassword, so it outlives its removal from the builder.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	internal class BaseCredentialConnectionBuilder : BaseCustomTypeDescriptor, IAdvancedConnectionBuilder
	{
		#region Fields

		/// <summary>
		/// Records which builder ParseConnectionString chose; Update only re-syncs descriptors for
		/// Constant.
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
		/// Holds the password outside the builder so it can be removed from the built string and
		/// restored later.
		/// </summary>
		private string _tempPassword;
		private bool _savePassword;
		private ConnectionStringType _connectionStringType;

		#endregion

		#region Events

		public event EventHandler ConnectionStringChanged;
		public event EventHandler ConnectionPropertyChanged;

		#endregion

		#region Constructors

		public BaseCredentialConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval, string[] usernameKeys, string[] passwordKeys, DbConnectionStringBuilder reportBuilder = null)
		{
			_connectionString = connectionString;
			// Must be assigned before ParseConnectionString below, because the constant branch
			// passes it on to CustomConnectionStringBuilder.
			_internalConnectionStringBuilder = reportBuilder;
			_usernameKeys = usernameKeys ?? throw new ArgumentNullException(nameof(usernameKeys));
			_passwordKeys = passwordKeys ?? throw new ArgumentNullException(nameof(passwordKeys));
			// Defaults to true; a subclass may change it in DetectSavePassword, which runs during
			// the parse that follows.
			_savePassword = true;
			_expressionEvaluatorService = eval ?? throw new ArgumentNullException(nameof(eval));
			ParseConnectionString(_connectionString);
		}

		#endregion

		#region Properties

		/// <summary>
		/// A null key reads as an empty string; setting a value raises ConnectionPropertyChanged
		/// through SetConnectionStringParameter.
		/// </summary>
		public String this[String key]
		{
			get
			{
				if (key == null)
				{
					return string.Empty;
				}

				return GetConnectionStringParameter(key);
			}

			set => SetConnectionStringParameter(key, value, OnConnectionPropertyChanged);
		}

		/// <summary>
		/// A non-blank value in the builder wins; a blank or missing one falls back to the
		/// descriptor of the same name, so a key such as "Timeout=" with no value reads as the
		/// descriptor's value.
		/// </summary>
		private string GetConnectionStringParameter(string key)
		{
			if (ConnectionStringBuilder == null)
			{
				return string.Empty;
			}

			var builderValue = ConnectionStringBuilder.GetValueByKey(key);
			if (!string.IsNullOrWhiteSpace(builderValue))
			{
				return builderValue;
			}

			return GetDescriptorValue(key);
		}

		private string GetDescriptorValue(string key)
		{
			var descriptor = GetProperties()[key];
			if (descriptor == null)
			{
				return string.Empty;
			}

			var value = descriptor.GetValue(this);
			if (value == null)
			{
				return string.Empty;
			}

			return Convert.ToString(value);
		}

		/// <summary>
		/// An existing key is removed first and the action runs then and again at the end, so the
		/// event fires twice when the key already existed.
		/// </summary>
		private void SetConnectionStringParameter(string key, string value, Action action)
		{
			if (ConnectionStringBuilder == null)
			{
				return;
			}

			if (ConnectionStringBuilder.ContainsKey(key))
			{
				ConnectionStringBuilder.RemoveKey(key);
				SafeExecuteAction(action);
			}

			StorePassword(key, value);
			(bool mapped, string mappedKey) = MapAdvancedProperty(GetAdvancedPropertiesMap(), key);
			var propertyKey = key;
			if (mapped)
			{
				propertyKey = mappedKey;
			}

			var descriptor = GetProperties().Find(propertyKey, true);
			// When a descriptor is found, the value goes only to the descriptor and the builder is
			// not written on this path; without one, the key is written straight to the builder.
			SetPropertyDescriptorValue(descriptor, value, () => ConnectionStringBuilder.UpdateKey(key, value));

			SafeExecuteAction(action);
		}

		/// <summary>
		/// Only keys the comparer classifies as password aliases replace the stored password.
		/// </summary>
		private void StorePassword(string key, string value)
		{
			if (ConnectionStringBuilder.GetKeyComparer().GetKeyType(key) == KeyType.Password)
			{
				StorePassword(value);
			}
		}

		private void SetPropertyDescriptorValue(PropertyDescriptor descriptor, string value, Action alternativeAction)
		{
			if (descriptor == null)
			{
				SafeExecuteAction(alternativeAction);
				return;
			}

			// An empty value resets the descriptor to its default instead of storing "".
			if (value.Length > 0)
			{
				descriptor.SetValue(this, value);
				return;
			}

			descriptor.ResetValue(this);
		}

		private void SafeExecuteAction(Action action)
		{
			action?.Invoke();
		}

		/// <summary>
		/// Always removes the key from the builder, but resets a descriptor and raises the event
		/// only when the key is in the advanced map and the descriptor can be reset.
		/// </summary>
		public void Remove(String key)
		{
			if (ConnectionStringBuilder == null)
			{
				return;
			}

			ConnectionStringBuilder.RemoveKey(key);
			(bool mapped, string mappedKey) = MapAdvancedProperty(GetAdvancedPropertiesMap(), key);
			if (!mapped)
			{
				return;
			}

			var descriptor = GetProperties().Find(mappedKey, true);
			if (descriptor == null || !descriptor.CanResetValue(this)) return;
			descriptor.ResetValue(this);
			OnConnectionPropertyChanged();
		}

		public bool SavePassword
		{
			get => _savePassword;

			set
			{
				if (value == _savePassword)
				{
					return;
				}

				_savePassword = value;
				// Turning the flag on restores the stored password at once; turning it off removes
				// nothing until BuildConnectionString runs.
				if (_savePassword)
				{
					SetPassword();
				}

				OnConnectionPropertyChanged();
			}
		}

		/// <summary>
		/// Rebuilt on every read, and each read writes the password into the builder or strips it
		/// out.
		/// </summary>
		public ExpressionInfo ConnectionString => BuildConnectionString();

		private void OnConnectionPropertyChanged()
		{
			ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnConnectionStringChanged()
		{
			ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clears values left over from a previous connection string before a new one is parsed.
		/// </summary>
		private void ResetAdvancedProperties()
		{
			foreach (PropertyDescriptor pd in GetProperties())
			{
				if (!pd.CanResetValue(this))
				{
					continue;
				}

				pd.ResetValue(this);
			}
		}

		public void ParseConnectionString(ExpressionInfo connectionString)
		{
			// Clears the stored password first, so a string without a password leaves none behind.
			_tempPassword = string.Empty;
			ResetAdvancedProperties();

			// Only a non-empty expression takes this branch; constants and empty expressions use
			// the constant builder.
			if (connectionString.IsExpression && !connectionString.IsEmptyString)
			{
				_connectionStringType = ConnectionStringType.Expression;
				ConnectionStringBuilder = new CustomExpressionConnectionStringBuilder();
			}
			else
			{
				_connectionStringType = ConnectionStringType.Constant;
				ConnectionStringBuilder = new CustomConnectionStringBuilder(_expressionEvaluatorService, _usernameKeys, _passwordKeys, _internalConnectionStringBuilder);
			}

			ConnectionStringBuilder.SetConnectionString(connectionString);
			DetectSavePassword();
			// Only constant strings are split into keys and pushed into the descriptors.
			if (_connectionStringType == ConnectionStringType.Constant)
			{
				UpdatedValuesByConnectionString(ConnectionStringBuilder.BuildConnectionString());
			}
			SafeExecuteAction(OnConnectionStringChanged);
		}

		/// <summary>
		/// Hook that runs after the builder is loaded and before the descriptors are filled.
		/// </summary>
		protected virtual void DetectSavePassword()
		{
		}

		/// <summary>
		/// Parses into a fresh builder; text that fails to parse returns early and leaves the
		/// descriptors untouched. Update passes false so the stored password is kept.
		/// </summary>
		private void UpdatedValuesByConnectionString(string evaluatedConnectionString, bool updateStorage = true)
		{
			DbConnectionStringBuilder stringBuilder = new DbConnectionStringBuilder();
			try
			{
				stringBuilder.ConnectionString = evaluatedConnectionString;
			}
			catch
			{
				return;
			}

			foreach (object key in stringBuilder.Keys)
			{
				var propertyKey = key.ToString();
				if (string.IsNullOrWhiteSpace(propertyKey))
				{
					continue;
				}

				object value = stringBuilder[propertyKey];
				string sValue = value == null ? string.Empty : value.ToString();
				if (updateStorage)
				{
					StorePassword(propertyKey, sValue);
				}

				(bool mapped, string mappedKey) = MapAdvancedProperty(GetAdvancedPropertiesMap(), propertyKey);
				if (mapped)
				{
					propertyKey = mappedKey;
				}

				var descriptor = GetProperties().Find(propertyKey, true);
				SetPropertyDescriptorValue(descriptor, sValue, null);
			}
		}

		/// <summary>
		/// Compares keys trimmed and lower-cased, and the first match wins; a null or empty map
		/// gives (false, ""). For example, {"Data Source" → "Server"} with key " data source" gives
		/// (true, "Server").
		/// </summary>
		private (bool, string) MapAdvancedProperty(IDictionary<string, string> propertiesMap, string key)
		{
			if (propertiesMap == null || propertiesMap.Keys is {Count: <= 0})
			{
				return (false, string.Empty);
			}

			foreach (var item in propertiesMap)
			{
				if (item.Key.Trim().ToLower() != key.Trim().ToLower())
				{
					continue;
				}

				return (true, item.Value);
			}

			return (false, string.Empty);
		}
		
		/// <summary>
		/// Mirror of MapAdvancedProperty: matches on the map's values and returns the connection
		/// key.
		/// </summary>
		private (bool, string) ReverseMapAdvancedProperty(IDictionary<string, string> propertiesMap, string value)
		{
			if (propertiesMap == null || propertiesMap.Values is {Count: <= 0})
			{
				return (false, string.Empty);
			}

			foreach (var item in propertiesMap)
			{
				if (item.Value.Trim().ToLower() != value.Trim().ToLower())
				{
					continue;
				}

				return (true, item.Key);
			}

			return (false, string.Empty);
		}

		/// <summary>
		/// Null means connection keys and descriptor names are the same.
		/// </summary>
		public virtual IDictionary<string, string> GetAdvancedPropertiesMap() => null;
		
		/// <summary>
		/// The order matters: advanced values first, then the password is added or stripped, and
		/// only then is the string built.
		/// </summary>
		public virtual ExpressionInfo BuildConnectionString()
		{
			var connectionString = string.Empty;

			if (ConnectionStringBuilder != null)
			{
				SetAdvancedPropertiesToBuilder();
				if (!_savePassword)
				{
					RemovePassword();
				}
				else
				{
					SetPassword();
				}

				connectionString = ConnectionStringBuilder.BuildConnectionString();
			}

			return ExpressionInfo.FromString(connectionString);
		}

		private void SetAdvancedPropertiesToBuilder()
		{
			if (ConnectionStringBuilder == null)
			{
				return;
			}
			
			foreach (PropertyDescriptor pd in GetProperties())
			{
				var sValue = pd.GetValue(this)?.ToString();
				var propertyKey = pd.Name;
				(bool mapped, string mappedKey) = ReverseMapAdvancedProperty(GetAdvancedPropertiesMap(), propertyKey);
				if (mapped)
				{
					propertyKey = mappedKey;
				}

				// Only updates keys the builder already holds, and skips default (non-serialized)
				// or blank values, so it never adds a new key.
				if (pd.ShouldSerializeValue(this) && !string.IsNullOrWhiteSpace(sValue) && !string.IsNullOrWhiteSpace(propertyKey) && ConnectionStringBuilder.ContainsKey(propertyKey))
				{
					ConnectionStringBuilder.UpdateKey(propertyKey, sValue);
				}
			}
		}

		private void RemovePassword()
		{
			if (ConnectionStringBuilder == null)
			{
				return;
			}

			// Strips every password alias, not just the primary one.
			for (int i = 0; i < _passwordKeys.Length; i++)
			{
				ConnectionStringBuilder.RemoveKey(_passwordKeys[i]);
			}
		}

		public void StorePassword(string password)
		{
			_tempPassword = password;
		}

		public void SetPassword()
		{
			// Writes only under the first password key; a blank stored password leaves the builder
			// as it is.
			if (ConnectionStringBuilder == null || _passwordKeys.Length == 0 || string.IsNullOrWhiteSpace(_tempPassword))
			{
				return;
			}

			ConnectionStringBuilder.UpdateKey(GetPasswordKey(), _tempPassword);
		}

		public string GetPassword()
		{
			return _tempPassword;
		}

		public void SetConnectionString(ExpressionInfo connectionString)
		{
			_connectionString = connectionString;
			ParseConnectionString(_connectionString);
		}

		/// <summary>
		/// Afterwards the null checks turn most builder operations into no-ops.
		/// </summary>
		public void Dispose()
		{
			_connectionString = null;
			ConnectionStringBuilder = null;
		}

		protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
		{
			if(sender is PropertyDescriptor descriptor)
			{
				if (ConnectionStringBuilder != null)
				{
					string editedValue = descriptor.GetValue(this)?.ToString();
					// Looks up the default value by DisplayName; when the edited value equals it,
					// the key is removed from the builder so defaults stay out of the string.
					string defaultValue = GetAdvancedProperties().FirstOrDefault(c => c.Name == descriptor.DisplayName).Value?.ToString();

					var key = descriptor.DisplayName;
					(bool mapped, string mappedKey) = ReverseMapAdvancedProperty(GetAdvancedPropertiesMap(), key);
					if (mapped)
					{
						key = mappedKey;
					}

					if (defaultValue == editedValue)
					{
						ConnectionStringBuilder.RemoveKey(key);
					}
					else
					{
						ConnectionStringBuilder.UpdateKey(key, editedValue);
					}
				}
			}

			// Raised even when the sender is not a descriptor or there is no builder.
			OnConnectionPropertyChanged();
		}

		/// <summary>
		/// Re-syncs the descriptors from the current builder without replacing the stored password.
		/// </summary>
		public void Update()
		{
			if (_connectionStringType == ConnectionStringType.Constant)
			{
				string evaluatedConnectionString = ConnectionStringBuilder.BuildConnectionString();
				UpdatedValuesByConnectionString(evaluatedConnectionString, false);
			}

			OnConnectionPropertyChanged();
		}

		/// <summary>
		/// The first alias is the canonical key; with no aliases the result is empty.
		/// </summary>
		public virtual string GetUsernameKey()
		{
			if (_usernameKeys == null || _usernameKeys.Length == 0)
			{
				return string.Empty;
			}
			
			return _usernameKeys[0];
		}

		public virtual string GetPasswordKey()
		{
			if (_passwordKeys == null || _passwordKeys.Length == 0)
			{
				return string.Empty;
			}

			return _passwordKeys[0];
		}

		private readonly DbConnectionStringBuilder _internalConnectionStringBuilder;

		/// <summary>
		/// Replaced on every parse and set to null by Dispose.
		/// </summary>
		protected ICustomConnectionStringBuilder ConnectionStringBuilder;

		#endregion
	}
}
