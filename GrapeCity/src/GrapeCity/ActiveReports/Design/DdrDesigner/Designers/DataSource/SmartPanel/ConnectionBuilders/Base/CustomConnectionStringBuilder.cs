/*
 * Holds a connection string as editable key/value pairs in a DbConnectionStringBuilder, filled
 * from a constant expression that the expression service evaluates. When the text fails to parse,
 * the raw string is kept and returned in place of the builder's output until a later string
 * parses. Keys in the username list, like those in the password list, are alternatives for one
 * another. After one of them gets a non-blank value, the other names for it are removed so only
 * one is left.
 */
#nullable disable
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
    /// <summary>
    /// Raw text of the last string that failed to parse; null while the builder reflects the
    /// current string.
    /// </summary>
    private string _connectionStringCache;
    private readonly DbConnectionStringBuilder _connectionStringBuilder;
    private readonly AlternativeKeysComparer _keysComparer;
    private readonly IExpressionEvaluatorService _evaluatorService;

    internal CustomConnectionStringBuilder(IExpressionEvaluatorService evaluatorService, string[] usernameKeys, string[] passwordKeys, DbConnectionStringBuilder builder = null)
    {
      _evaluatorService = evaluatorService ?? throw new ArgumentNullException(nameof(evaluatorService));
      _connectionStringBuilder = builder ?? new DbConnectionStringBuilder();
      _keysComparer = new AlternativeKeysComparer(passwordKeys, usernameKeys);
    }

    AlternativeKeysComparer ICustomConnectionStringBuilder.GetKeyComparer()
    {
      return _keysComparer;
    }

    IDictionary ICustomConnectionStringBuilder.GetValues()
    {
      if (_connectionStringBuilder == null)
        new DbConnectionStringBuilder();
      return _connectionStringBuilder;
    }

    string ICustomConnectionStringBuilder.BuildConnectionString()
    {
      // While a failed string is cached, it is returned in place of the builder, so UpdateKey
      // edits do not show here until a string parses.
      if (_connectionStringCache != null)
        return _connectionStringCache;
      return _connectionStringBuilder != null ? _connectionStringBuilder.ToString() : string.Empty;
    }

    void ICustomConnectionStringBuilder.SetConnectionString(ExpressionInfo value)
    {
      // Only constant, valid and non-empty expressions are applied; anything else leaves the
      // current keys as they are.
      if (value == null || 
        !value.IsConstant || 
        !value.IsValid() ||
        value.IsEmptyString)
        return;

      
      string connectionString = GetEvaluatedConnectionString(value);

      if (string.IsNullOrWhiteSpace(connectionString))
        return;

      // Cleared first so that keys from the previous string do not carry over into the new one.
      _connectionStringBuilder.Clear();
      _connectionStringCache = connectionString; // stored as is, just in case it's temporarily invalid
      try
      {
        _connectionStringBuilder.ConnectionString = connectionString;
        // Reached only after a successful parse, so output comes from the builder again.
        _connectionStringCache = null;
      }
      catch
      {
        // The cache is retained
      }

      // Also runs after a failed parse, when the builder has just been cleared and the sweep finds
      // little or nothing.
      ActualizeConnectionKeys();
    }

    string ICustomConnectionStringBuilder.GetValueByKey(string key)
    {
      // Blank keys, absent keys and null values all give an empty string instead of throwing.
      if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null || !_connectionStringBuilder.ContainsKey(key))
        return string.Empty;
      var result = _connectionStringBuilder[key];
      return result != null ? result.ToString() : string.Empty;
    }

    bool ICustomConnectionStringBuilder.RemoveKey(string key)
    {
      if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null || !_connectionStringBuilder.ContainsKey(key))
        return false;
      return _connectionStringBuilder.Remove(key);
    }

    bool ICustomConnectionStringBuilder.ContainsKey(string key)
    {
      return !string.IsNullOrWhiteSpace(key) && _connectionStringBuilder != null && _connectionStringBuilder.ContainsKey(key);
    }

    void ICustomConnectionStringBuilder.UpdateKey(string key, string value)
    {
      if (string.IsNullOrWhiteSpace(key) || _connectionStringBuilder == null)
        return;
      if (_connectionStringBuilder.ContainsKey(key))
        _connectionStringBuilder[key] = value;
      else
        _connectionStringBuilder.Add(key, value);

      // Only username and password keys have alternatives, so ordinary keys skip the sweep for
      // duplicates.
      if (_keysComparer.GetKeyType(key) == KeyType.Default)
        return;
      ActualizeConnectionKeys();
    }

    /// <summary>
    /// For each username or password key with a non-blank value, removes every other name from the
    /// same list, keeping whichever key comes first in the builder's order. For example, with
    /// username keys {User ID, UID} both set, User ID is kept and UID is removed.
    /// </summary>
    private void ActualizeConnectionKeys()
    {
      // A copied snapshot, because keys are removed from the builder during the loop.
      var currKeys = _connectionStringBuilder.Keys.Cast<string>().ToList();

      for (var i = 0; i < currKeys.Count; i++)
      {
        var passedKey = currKeys[i];
        // Skips keys that an earlier iteration already removed.
        if (string.IsNullOrWhiteSpace(passedKey) || !_connectionStringBuilder.ContainsKey(passedKey))
          continue;
        var currValue = _connectionStringBuilder[passedKey];
        var type = _keysComparer.GetKeyType(passedKey);
        // Blank values do not count, so an empty field never removes a filled alternative.
        if (type == KeyType.Default || currValue == null || currValue is string sValue && string.IsNullOrWhiteSpace(sValue))
          continue;
        switch (type)
        {
          case KeyType.Username:
            RemoveDuplicates(passedKey, _keysComparer.UsernameKeys);
            break;
          case KeyType.Password:
            RemoveDuplicates(passedKey, _keysComparer.PasswordKeys);
            break;
        }
      }

      currKeys.Clear();
    }

    private void RemoveDuplicates(string storeKey, string[] keys)
    {
      if (keys == null || keys.Length == 0) return;
      for (var i = 0; i < keys.Length; i++)
      {
        var key = keys[i];
        // The key being kept matches case-insensitively and is spared; removing an absent key just
        // returns false.
        if (_keysComparer.Equals(key, storeKey)) continue;
        _connectionStringBuilder.Remove(key);
      }
    }

    private string GetEvaluatedConnectionString(ExpressionInfo value)
    {
      return _evaluatorService.Evaluate(value).ToString();
    }

  }
}
