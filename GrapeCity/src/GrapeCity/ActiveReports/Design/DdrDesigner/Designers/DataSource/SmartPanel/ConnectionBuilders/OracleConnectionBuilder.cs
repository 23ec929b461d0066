/*
 * Sets up the credential base builder with the two username and two password spellings Oracle
 * accepts, and passes null as the concrete connection string builder. GetUsernameKey and
 * GetPasswordKey report the spelling the current connection string already uses, so edits target
 * the existing key.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class OracleConnectionBuilder : BaseCredentialConnectionBuilder
  {
    private static readonly string[] _usernameKeys = { "User ID", "UID" };
    private static readonly string[] _passwordKeys = { "Password", "PWD" };

    public OracleConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
      : base(connectionString, eval,
        _usernameKeys,
        _passwordKeys,
        null)
    {
    }

    public override string GetPasswordKey()
    {
      return GetCurrentKeyByKeyType(_passwordKeys, KeyType.Password);
    }

    public override string GetUsernameKey()
    {
      return GetCurrentKeyByKeyType(_usernameKeys, KeyType.Username);
    }

    /// <summary>
    /// Checks the aliases in order and returns the first one that is classified as the requested
    /// type and present in the string; with no builder or no match it returns the first alias. For
    /// example, "UID=a;PWD=b" gives "UID" and "PWD" when the comparer types them that way, while an
    /// empty string gives "User ID" and "Password".
    /// </summary>
    private string GetCurrentKeyByKeyType(string[] keys, KeyType type)
    {
      if (ConnectionStringBuilder == null)
      {
        return keys[0];
      }

      for (var i = 0; i < keys.Length; i++)
      {
        if (ConnectionStringBuilder.GetKeyComparer().GetKeyType(keys[i]) == type
            && ConnectionStringBuilder.ContainsKey(keys[i]))
        {
          return keys[i];
        }
      }

      return keys[0];
    }
  }
}
