/*
 * Key-value view of a connection string: SetConnectionString loads one from an expression, the key
 * methods read, update, remove or test single entries, GetValues returns them all,
 * BuildConnectionString produces the text again, and GetKeyComparer supplies the
 * AlternativeKeysComparer for keys. Here UpdateKey returns nothing, unlike the bool-returning
 * UpdateKey of IConnectionBuilderWithKeys.
 */
using System.Collections;

using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal interface ICustomConnectionStringBuilder
    {
        internal IDictionary GetValues();
        internal string BuildConnectionString();

        internal void SetConnectionString(ExpressionInfo connectionString);

        internal string GetValueByKey(string key);

        internal bool RemoveKey(string key);

        internal void UpdateKey(string key, string value);

        internal bool ContainsKey(string key);

        internal AlternativeKeysComparer GetKeyComparer();
    }
}
