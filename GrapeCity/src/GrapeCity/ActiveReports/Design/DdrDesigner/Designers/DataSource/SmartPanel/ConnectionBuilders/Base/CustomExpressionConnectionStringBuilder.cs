/*
 * Connection builder that keeps the whole connection string as a single expression, with no
 * key/value editing. Key lookups report nothing, updates are ignored, and the values and key
 * comparer come back empty each time. The last expression set is returned as it is, or the
 * empty-string expression when none is set or it is empty.
 */
#nullable disable
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
  internal class CustomExpressionConnectionStringBuilder : ICustomConnectionStringBuilder
  {
    private ExpressionInfo _expressionConnectionString;

    string ICustomConnectionStringBuilder.BuildConnectionString()
    {
      if (_expressionConnectionString == null || _expressionConnectionString.IsEmptyString)
        return ExpressionInfo.EmptyString;
      return _expressionConnectionString;
    }

    bool ICustomConnectionStringBuilder.ContainsKey(string key)
    {
      return false;
    }

    AlternativeKeysComparer ICustomConnectionStringBuilder.GetKeyComparer()
    {
      // A fresh comparer with empty lists, so every key is classed as Default.
      return new AlternativeKeysComparer(new string[0], new string[0]);
    }

    string ICustomConnectionStringBuilder.GetValueByKey(string key)
    {
      return string.Empty;
    }

    IDictionary ICustomConnectionStringBuilder.GetValues()
    {
      return new Dictionary<string, string>();
    }

    bool ICustomConnectionStringBuilder.RemoveKey(string key)
    {
      return false;
    }

    void ICustomConnectionStringBuilder.SetConnectionString(ExpressionInfo connectionString)
    {
      // Stored without checks, so null, non-constant and empty expressions are all accepted.
      _expressionConnectionString = connectionString;
    }

    void ICustomConnectionStringBuilder.UpdateKey(string key, string value)
    {
    }
  }
}
