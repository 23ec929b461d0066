/*
 * Acts as a connection-string builder that keeps the whole connection string as one expression,
 * without parsing keys. SetConnectionString stores the expression and BuildConnectionString hands
 * it back. Every key-based member reports no keys, returns empty results or does nothing.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal class CustomExpressionConnectionStringBuilder : ICustomConnectionStringBuilder
    {
        private ExpressionInfo _expressionConnectionString;


        string ICustomConnectionStringBuilder.BuildConnectionString()
        {
            // A null or empty stored expression yields ExpressionInfo.EmptyString, so callers get
            // that value even before SetConnectionString has been called.
            if (_expressionConnectionString == null || _expressionConnectionString.IsEmptyString)
                return ExpressionInfo.EmptyString;
            // Returned through an implicit conversion from ExpressionInfo to string.
            return _expressionConnectionString;
        }

        bool ICustomConnectionStringBuilder.ContainsKey(string key)
        {
            return false;
        }

        AlternativeKeysComparer ICustomConnectionStringBuilder.GetKeyComparer()
        {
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
            _expressionConnectionString = connectionString;
        }

        void ICustomConnectionStringBuilder.UpdateKey(string key, string value)
        {
        }
    }
}
