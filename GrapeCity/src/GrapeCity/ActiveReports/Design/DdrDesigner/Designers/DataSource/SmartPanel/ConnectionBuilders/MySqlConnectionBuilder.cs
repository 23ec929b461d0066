/*
 * Sets up the credential base builder with the many username and password spellings MySQL accepts,
 * and passes null as the concrete connection string builder. GetUsernameKey and GetPasswordKey
 * report which spelling the current connection string actually uses, so credential edits target
 * the key that is already present.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class MySqlConnectionBuilder : BaseCredentialConnectionBuilder
  {
    private static readonly string[] _usernameKeys = { "UserID", "User Id", "Username", "Uid", "User name", "User" };
    private static readonly string[] _passwordKeys = { "Password", "Password1", "pwd", "pwd1" };

    public MySqlConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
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
    /// Scans the aliases in array order and returns the first one that the key comparer classifies
    /// as the requested type and that the connection string contains. With no builder or no match
    /// it falls back to the first alias. For example, "Uid=a;pwd=b" gives "Uid" for the username
    /// when the comparer types Uid as Username, while an empty string gives "UserID".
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
