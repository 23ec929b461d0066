/*
 * Describes a report data source and its connection settings, and checks them for missing or
 * conflicting values. DataSource holds a name, a shared-reference name, a transaction flag and
 * connection properties that are created on first read. Its Validate checks its own fields, then
 * puts its name into the context under "DataSource" while ConnectionProperties.Validate runs, and
 * removes it afterwards. ConnectionProperties requires a provider whenever a connect string is
 * set. The reverse is enforced only for a fixed list of provider names, matched
 * case-insensitively. String setters turn null into "", and the connect string setter turns null
 * into ExpressionInfo.EmptyString, so Validate can read Length and IsEmptyString without null
 * checks.
 */
using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public class DataSource : IValidateable
    {
        public DataSource()
        { }
        bool _transaction;
        ConnectionProperties _connectionProperties;
        string _dataSourceReference = "";
        string _name = "";
        public bool Transaction
        {
            get
            {
                return _transaction;
            }
            set
            {
                _transaction = value;
            }
        }

        public ConnectionProperties ConnectionProperties
        {
            get
            {
                // Creates an empty ConnectionProperties on first read, so this getter never
                // returns null. Reading it, as Validate does, therefore also creates the object.
                return _connectionProperties ?? (_connectionProperties = new ConnectionProperties());
            }
            set
            {
                _connectionProperties = value;
            }
        }

        public string DataSourceReference
        {
            get
            {
                return _dataSourceReference;
            }
            set
            {
                // Null becomes "" so the Length test in Validate cannot throw.
                if (value == null)
                    value = "";
                _dataSourceReference = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == null)
                    value = "";
                _name = value;
            }
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first, so one call can return several
        /// errors.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            ArrayList validationEntries = new ArrayList();
            // An empty name, including one set to null and mapped to "", is an error.
            if (Name.Length == 0)
            {
                var e = Rdl.Validation.ValidationReportException.MissingRequiredElement("DataSource", "Name");
                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            // A data source may not both point to a shared data source and carry its own non-empty
            // connect string. The ConnectionProperties null test always passes because the getter
            // creates the object.
            if (DataSourceReference != null && DataSourceReference.Length > 0 && ConnectionProperties != null && !ConnectionProperties.ConnectString.IsEmptyString)
            {
                string es = string.Format(Rdl.AssemblyResources.Resources.DataSource_ConnectionProperties_and_DataSourceReference, Name);

                validationEntries.Add(new ValidationEntry(Severity.Error, es, new InvalidOperationException(es), this));
            }

            // The name is added before the nested call and removed after it, so only the
            // connection-property checks see it.
            context.ContextualInformation.Add("DataSource", Name);
            validationEntries.AddRange(ConnectionProperties.Validate(context));
            context.ContextualInformation.Remove("DataSource");
            // Copies the untyped ArrayList into a typed array; with no problems the array is
            // empty.
            return (ValidationEntry[])validationEntries.ToArray(typeof(ValidationEntry));
        }
    }

    [Serializable]
    public sealed class DataSourceCollection : System.Collections.ObjectModel.Collection<DataSource>
    {
        public DataSourceCollection()
        { }
    }

    [Serializable]
    public class ConnectionProperties : IValidateable
    {
        public ConnectionProperties()
        {
        }
        bool _integratedSecurity;
        string _dataProvider = "";
        /// <summary>
        /// Starts as EmptyString rather than null, so IsEmptyString can be read without a null
        /// check.
        /// </summary>
        ExpressionInfo _connectString = ExpressionInfo.EmptyString;
        string _prompt = "";
        public string DataProvider
        {
            get
            {
                return _dataProvider;
            }
            set
            {
                if (value == null)
                    value = "";
                _dataProvider = value;
            }
        }

        public ExpressionInfo ConnectString
        {
            get
            {
                return _connectString;
            }
            set
            {
                if (value == null)
                    value = ExpressionInfo.EmptyString;
                _connectString = value;
            }
        }

        /// <summary>
        /// An auto-property with no initializer, so it starts at the enum's zero value; Validate
        /// does not read it.
        /// </summary>
        public ConnectStringType ConnectStringType
        {
            get;
            set;
        }

        public bool IntegratedSecurity
        {
            get
            {
                return _integratedSecurity;
            }
            set
            {
                _integratedSecurity = value;
            }
        }

        public string Prompt
        {
            get
            {
                return _prompt;
            }
            set
            {
                if (value == null)
                    value = "";
                _prompt = value;
            }
        }
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            ArrayList validationEntries = new ArrayList();
            // A connect string without a provider is an error; both empty is accepted.
            if (DataProvider.Length == 0)
            {
                if (!ConnectString.IsEmptyString)
                {
                    var e = Rdl.Validation.ValidationReportException.MissingRequiredElement("ConnectionProperties", "DataProvider");

                    validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
                }
            }
            // A provider without a connect string is an error only for the names
            // ConnectStringEmptyError accepts. For example, "sql" matches "SQL" and is an error,
            // while any provider outside that list passes.
            if (ConnectString.IsEmptyString && DataProvider.Length > 0)
                if (ConnectStringEmptyError)
                {
                    var e = Rdl.Validation.ValidationReportException.MissingRequiredElement("ConnectionProperties", "ConnectionString");

                    validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
                }
            // Runs for every call, whether or not the checks above found anything. The element
            // names and the connect string are passed as format arguments for the
            // "InvalidConnectStringExpression" resource.
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportComponentValidation.AddExpressionWarning(ConnectString, validationEntries, context, "InvalidConnectStringExpression", new object[] { "ConnectionProperties", "ConnectionString", ConnectString }, this);
            return (ValidationEntry[])validationEntries.ToArray(typeof(ValidationEntry));
        }
        /// <summary>
        /// True when DataProvider equals, ignoring case, one of eight fixed names, such as "ODBC"
        /// or "SQLITE".
        /// </summary>
        private bool ConnectStringEmptyError
        {
            get
            {
                if (DataProviderIs("ODBC") || DataProviderIs("SQL")
                    || DataProviderIs("ORACLE") || DataProviderIs("MYSQL") ||
                    DataProviderIs("POSTGRESQL") || DataProviderIs("SQLITE") || DataProviderIs("MSSQLITE") || DataProviderIs("OLEDB"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Uses the invariant culture with ignoreCase true, so "MySql" equals "MYSQL" on any
        /// machine culture.
        /// </summary>
        private bool DataProviderIs(string dataProviderName)
        {
            return string.Compare(DataProvider, dataProviderName, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }
    }
}
