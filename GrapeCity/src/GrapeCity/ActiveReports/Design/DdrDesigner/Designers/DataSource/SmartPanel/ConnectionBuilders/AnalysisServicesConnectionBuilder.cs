/*
 * Holds an Analysis Services connection string as editable key/value pairs. The constructor parses
 * a constant connection expression into a StringDictionary. The indexer reads and writes those
 * pairs or descriptor properties from GetProperties, and the ConnectionString getter joins the
 * pairs back together. Changes through the indexer, SavePassword and Update raise
 * ConnectionPropertyChanged. A password reaches the pairs only when StorePassword is followed by
 * SetPassword, and it is emitted only while SavePassword is true.
 */
using System;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class AnalysisServicesConnectionBuilder : BaseCustomTypeDescriptor, IAdvancedConnectionBuilder, IDisposable
	{
		#region Constructors

		public AnalysisServicesConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
		{
			_connectionString = connectionString;
			_eval = eval;
			_connectionStringValues = new StringDictionary();

			ParseConnectionString(_connectionString);
		}

		#endregion

		#region Properties

		/// <summary>
		/// A parsed pair wins over a descriptor property of the same name; a null property value or
		/// an unknown key gives an empty string. StringDictionary lowercases its keys, so lookups
		/// here ignore case.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if (_connectionStringValues.ContainsKey(key))
				{
					return _connectionStringValues[key];
				}
				var info = GetProperties()[key];
				if (info != null)
				{
					var value = info.GetValue(this);
					if (value != null)
					{
						return Convert.ToString(value);
					}
					return string.Empty;
				}
				return String.Empty;
			}
			set
			{
				// A non-empty value updates an existing pair, otherwise sets a matching descriptor
				// property, otherwise adds a new pair, and then raises ConnectionPropertyChanged.
				if (value != null && value.Length > 0)
				{
					if (!ConnectionString.IsConstant)
					{
						SetConnectionString(ExpressionInfo.FromString(string.Empty));
					}
					if (_connectionStringValues.ContainsKey(key))
					{
						_connectionStringValues[key] = value;
						OnConnectionPropertyChanged();
						return;
					}
					var info = GetProperties()[key];
					if (info != null)
					{
						if (value.Length > 0)
						{
							info.SetValue(this, value);
						}
						else
						{
							info.ResetValue(this);
						}
					}
					else
					{
						_connectionStringValues[key] = value;
					}
					OnConnectionPropertyChanged();
				}
				else
				{
					// An empty value drops an existing pair or resets a matching descriptor
					// property; for an unknown key nothing changes and no event is raised.
					if (_connectionStringValues.ContainsKey(key))
					{
						_connectionStringValues.Remove(key);
						OnConnectionPropertyChanged();
					}
					else
					{
						var info = GetProperties()[key];
						if (info != null)
						{
							if (value.Length > 0)
							{
								info.SetValue(this, value);
							}
							else
							{
								info.ResetValue(this);
							}
							OnConnectionPropertyChanged();
						}
					}
				}
			}
		}

		/// <summary>
		/// Raises no ConnectionPropertyChanged, unlike the indexer; Update can be called afterwards
		/// to notify listeners.
		/// </summary>
		public void Remove(string key)
		{
			_connectionStringValues.Remove(key);
		}

		public bool SavePassword
		{
			get { return _savePassword; }
			set
			{
				if (value != _savePassword)
				{
					_savePassword = value;
					OnConnectionPropertyChanged();
				}
			}
		}

		public ExpressionInfo ConnectionString
		{
			get { return BuildConnectionString(); }
			set { SetConnectionString(value); }
		}

		#endregion

		#region Event handling

		private void OnConnectionPropertyChanged()
		{
			ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnConnectionStringChanged()
		{
			ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clearing first means a non-constant expression leaves no pairs at all. Segments are
		/// split on ';' and any without '=' are skipped; a segment with more than one '=', such as
		/// "A=b=c", gets an empty value. Example: "Data Source=srv;Catalog=db" gives the pairs data
		/// source=srv and catalog=db.
		/// </summary>
		private void ParseConnectionString(ExpressionInfo connString)
		{
			_connectionStringValues.Clear();
			if (!connString.IsConstant)
				return;
			var list = _eval.Evaluate(connString).ToString().Split(new[] { ';' });
			foreach (var keyValue in list)
			{
				if (keyValue.Contains("="))
				{
					var keyAndValue = keyValue.Split('=');
					if (keyAndValue.Length > 0)
					{
						string key = keyAndValue[0];
						string value = keyAndValue.Length == 2 ? keyAndValue[1] : string.Empty;
						SetConnectionProperty(key, value);
					}
				}
			}
		}

		/// <summary>
		/// Descriptor properties are set, or reset when the value is empty. Any other key goes
		/// through the indexer, which stores non-empty values and ignores empty ones for unknown
		/// keys, so "Provider=" leaves no pair. Empty names are skipped.
		/// </summary>
		private void SetConnectionProperty(string propName, string propValue)
		{
			if (string.IsNullOrEmpty(propName))
			{
				return;
			}

			var info = GetProperties()[propName];

			if (info != null)
			{
				if (propValue.Length > 0)
				{
					info.SetValue(this, propValue);
				}
				else
				{
					info.ResetValue(this);
				}
			}
			else
			{
				this[propName] = propValue;
			}
			OnConnectionPropertyChanged();
		}

		/// <summary>
		/// Writes each pair as key=value; with a trailing semicolon, using the dictionary's
		/// lowercase keys and reading values through the indexer. The password key is matched
		/// case-insensitively and left out while SavePassword is false. Example: pairs data
		/// source=srv and password=x with SavePassword false give "data source=srv;".
		/// </summary>
		private ExpressionInfo BuildConnectionString()
		{
			var result = new System.Text.StringBuilder();

			foreach (var key in _connectionStringValues.Keys)
			{
				if (string.Compare((string)key, "Password", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					if (!SavePassword)
						continue;
				}
				var item = String.Format("{0}={1};", key, this[(string)key]);
				result.Append(item);
			}

			return ExpressionInfo.FromString(result.ToString(0, result.Length));
		}

		public override AdvancedPropertyInfo[] GetAdvancedProperties()
		{
			return new AdvancedPropertyInfo[0];
		}

		/// <summary>
		/// Keeps the password outside the pairs; SetPassword must follow for it to appear in the
		/// connection string, and GetPassword returns this pending value rather than the stored
		/// pair.
		/// </summary>
		public void StorePassword(string password)
		{
			_tempPassword = password;
		}

		/// <summary>
		/// Stores whatever StorePassword last held, or null if it was never called, under the key
		/// from GetPasswordKey.
		/// </summary>
		public void SetPassword()
		{
			_connectionStringValues[GetPasswordKey()] = _tempPassword;
		}

		public string GetPassword()
		{
			return _tempPassword;
		}

		public void SetConnectionString(ExpressionInfo value)
		{
			ParseConnectionString(_connectionString);
		}

		public void Dispose()
		{
			_connectionString = null;
		}
		#endregion

		protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
		{
			OnConnectionPropertyChanged();
		}

		public void Update()
		{
			OnConnectionPropertyChanged();
		}

		public string GetPasswordKey()
		{
			return "Password";
		}

		public string GetUsernameKey()
		{
			return "User Id";
		}

		#region Events

		public event EventHandler ConnectionStringChanged;
		public event EventHandler ConnectionPropertyChanged;
		#region Fields

		private IExpressionEvaluatorService _eval;
		private ExpressionInfo _connectionString;
		private string _tempPassword;
		private readonly StringDictionary _connectionStringValues;
		private bool _savePassword;
		#endregion
		#endregion
	}
}
