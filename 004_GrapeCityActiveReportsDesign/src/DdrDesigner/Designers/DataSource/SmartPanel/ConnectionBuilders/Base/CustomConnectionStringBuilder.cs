/*
 * Wraps a DbConnectionStringBuilder for constant connection strings. It evaluates the expression,
 * loads the result, and keeps only one key when a username or password appears under several alias
 * keys. Text that cannot be parsed is kept verbatim and returned by BuildConnectionString until a
 * later load parses. AlternativeKeysComparer classifies each key as username, password or neither.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	internal class CustomConnectionStringBuilder : ICustomConnectionStringBuilder
	{
		internal CustomConnectionStringBuilder(IExpressionEvaluatorService evaluatorService, string[] usernameKeys, string[] passwordKeys, DbConnectionStringBuilder reportConnectionString = null)
		{
			_evaluatorService = evaluatorService ?? throw new ArgumentNullException(nameof(evaluatorService));
			// A builder passed in is used directly, so edits land in the caller's object.
			_connectionStringBuilder = reportConnectionString ?? new DbConnectionStringBuilder();
			_keysComparer = new AlternativeKeysComparer(passwordKeys, usernameKeys);
		}

		AlternativeKeysComparer ICustomConnectionStringBuilder.GetKeyComparer()
		{
			return _keysComparer;
		}

		IDictionary ICustomConnectionStringBuilder.GetValues()
		{
			if (_connectionStringBuilder == null)
			{
				var newConnectionBuilder = new DbConnectionStringBuilder();
				return newConnectionBuilder;
			}

			return _connectionStringBuilder;
		}

		string ICustomConnectionStringBuilder.BuildConnectionString()
		{
			// The cache is set only after a failed parse; while it is set, it hides any later
			// edits to the builder.
			if (_connectionStringCache != null)
			{
				return _connectionStringCache;
			}

			if (_connectionStringBuilder == null)
			{
				return string.Empty;
			}

			return _connectionStringBuilder.ToString();
		}

		void ICustomConnectionStringBuilder.SetConnectionString(ExpressionInfo connectionString)
		{
			// Null, non-constant, invalid or empty input is ignored and the previous contents
			// stay.
			if (connectionString == null || !connectionString.IsConstant || !connectionString.IsValid() ||
			    connectionString.IsEmptyString)
			{
				return;
			}

			string evaluatedConnectionString = GetEvaluatedConnectionString(connectionString);
			if (string.IsNullOrWhiteSpace(evaluatedConnectionString))
			{
				return;
			}
			
			_connectionStringBuilder.Clear();
			// The raw text is cached before parsing and cleared only if parsing succeeds, so on
			// failure BuildConnectionString still returns what was given.
			_connectionStringCache = evaluatedConnectionString;
			try
			{
				_connectionStringBuilder.ConnectionString = evaluatedConnectionString;
				_connectionStringCache = null;
			}
			catch
			{
				//ignore
			}
			
			ActualizeConnectionKeys();
		}

		string ICustomConnectionStringBuilder.GetValueByKey(string key)
		{
			if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null || !_connectionStringBuilder.ContainsKey(key))
			{
				return string.Empty;
			}

			var value = _connectionStringBuilder[key];
			if (value != null)
			{
				return value.ToString();
			}

			return string.Empty;
		}

		bool ICustomConnectionStringBuilder.RemoveKey(string key)
		{
			if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null || !_connectionStringBuilder.ContainsKey(key))
			{
				return false;
			}

			return _connectionStringBuilder.Remove(key);
		}

		bool ICustomConnectionStringBuilder.ContainsKey(string key)
		{
			if (!string.IsNullOrWhiteSpace(key) && _connectionStringBuilder != null)
			{
				return _connectionStringBuilder.ContainsKey(key);
			}

			return false;
		}

		void ICustomConnectionStringBuilder.UpdateKey(string key, string value)
		{
			if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null)
			{
				return;
			}

			if (_connectionStringBuilder.ContainsKey(key))
			{
				_connectionStringBuilder[key] = value;
			}
			else
			{
				_connectionStringBuilder.Add(key, value);
			}

			// Only username and password keys trigger alias cleanup; other keys are just added or
			// replaced.
			if (_keysComparer.GetKeyType(key) == KeyType.None)
			{
				return;
			}

			ActualizeConnectionKeys();
		}

		private void ActualizeConnectionKeys()
		{
			// Takes a snapshot of the keys because aliases are removed while looping; the
			// ContainsKey check skips keys already removed in this pass.
			var keys = _connectionStringBuilder.Keys.Cast<string>().ToList();
			for (int i = 0; i < keys?.Count; i++)
			{
				string key = keys[i];
				if (string.IsNullOrWhiteSpace(key) || !_connectionStringBuilder.ContainsKey(key))
				{
					continue;
				}

				object value = _connectionStringBuilder[key];
				KeyType keyType = _keysComparer.GetKeyType(key);
				if (keyType == KeyType.None || value == null)
				{
					continue;
				}

				string sValue = value as string;
				// A blank alias does not count, so it cannot cause the others to be removed.
				if (sValue != null && string.IsNullOrWhiteSpace(sValue))
				{
					continue;
				}
				
				// The first non-blank alias met in key order is kept and its other aliases are
				// dropped, so which one survives depends on the builder's key order.
				switch (keyType)
				{
					case KeyType.Username:
						RemoveDuplicates(key, _keysComparer.UsernameKeys);
						break;
					case KeyType.Password:
						RemoveDuplicates(key, _keysComparer.PasswordKeys);
						break;
					default:
						break;
				}
			}
			
			keys.Clear();
		}

		/// <summary>
		/// Removes every listed alias that the comparer does not treat as equal to the key being
		/// kept.
		/// </summary>
		private void RemoveDuplicates(string key, string[] duplicates)
		{
			if (duplicates == null || duplicates.Length == 0)
			{
				return;
			}

			for (int i = 0; i < duplicates.Length; i++)
			{
				string item = duplicates[i];
				if (!_keysComparer.Equals(item, key))
				{
					_connectionStringBuilder.Remove(item);
				}
			}
		}

		private string GetEvaluatedConnectionString(ExpressionInfo connectionString)
		{
			var evaluatedConnectionString = _evaluatorService.Evaluate(connectionString).ToString();
			return evaluatedConnectionString;
		}

		private string _connectionStringCache;
		private IExpressionEvaluatorService _evaluatorService;
		private readonly DbConnectionStringBuilder _connectionStringBuilder;
		private readonly AlternativeKeysComparer _keysComparer;
	}
}
