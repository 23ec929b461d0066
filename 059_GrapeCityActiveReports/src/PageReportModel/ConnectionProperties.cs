/*
 * Holds the connection settings of a report data source and checks them: provider name, connection
 * string expression, connection string type, the integrated-security flag and prompt text. The
 * string setters turn null into an empty string, and the connect string setter turns null into
 * ExpressionInfo.EmptyString. Because of this, Validate can test Length and IsEmptyString without
 * null checks. Validate reports a connect string that has no provider, and a blank connect string
 * when the provider is one of a fixed set of names. It then checks the connect string expression
 * itself.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.Enterprise.Data.Expressions;

    [Serializable]
    public class ConnectionProperties : IValidateable
    {
        /// <summary>
        /// Element name placed in the validation messages this class builds.
        /// </summary>
        const string Owner = nameof(ConnectionProperties);

        bool _integratedSecurity;
        string _dataProvider = "";
        ExpressionInfo _connectString = ExpressionInfo.EmptyString;
        string _prompt = "";

        public ConnectionProperties()
        {

        }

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

        public ConnectStringType ConnectStringType { get; set; }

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
                throw new ArgumentNullException(nameof(context));

            ArrayList result = new ArrayList();

            // A missing provider is an error only when a connect string is given, so a data source
            // with both values empty passes this check.
            if (DataProvider.Length == 0)
            {
                if (!ConnectString.IsEmptyString)
                {
                    var e = ValidationReportException.MissingRequiredElement(Owner, nameof(DataProvider));
                    result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
                }
            }

            // Example: DataProvider "sql" with an empty connect string matches "SQL" regardless of
            // case and adds an error. "XML" with an empty connect string adds nothing. The length
            // test keeps the empty-provider case out, because that case is handled above.
            if (ConnectString.IsEmptyString && DataProvider.Length > 0 && TreatEmptyConnectStringAsError(DataProvider))
            {
#pragma warning disable GrapeCity_Undefined_Condition_Evaluation // Condition doesn't ever evaluate to true/false depending on previous evaluation.
                // The data source name comes from the context entry that DataSource.Validate adds
                // around this call. If the entry is absent, a fixed label is used in the message
                // instead.
                var e = ValidationReportException.MissingConnectionString(context.ContextualInformation.Contains(nameof(DataSource)) ? context.ContextualInformation[nameof(DataSource)]?.ToString() : "ConnectionProperties DataSourse");
#pragma warning restore GrapeCity_Undefined_Condition_Evaluation // Condition doesn't ever evaluate to true/false depending on previous evaluation.
                result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }

            // Runs whether or not earlier errors were found, so one call can return several
            // entries. The Owner and the expression are passed as message arguments.
            ExpressionValidator.ValidateExpression(ConnectString, result, context, "InvalidConnectStringExpression", new object[] { Owner, "ConnectionString", ConnectString }, this);
            return (ValidationEntry[])result.ToArray(typeof(ValidationEntry));
        }

        /// <summary>
        /// Matches whole provider names only. For example, "SQLServer" does not match "SQL", so its
        /// empty connect string is not reported here.
        /// </summary>
        static bool TreatEmptyConnectStringAsError(string dataProviderName)
        {
            return DataProviderIs(dataProviderName, "ODBC")
                || DataProviderIs(dataProviderName, "SQL")
                || DataProviderIs(dataProviderName, "ORACLE")
                || DataProviderIs(dataProviderName, "MYSQL")
                || DataProviderIs(dataProviderName, "POSTGRESQL")
                || DataProviderIs(dataProviderName, "SQLITE")
                || DataProviderIs(dataProviderName, "MSSQLITE")
                || DataProviderIs(dataProviderName, "OLEDB");
        }

        static bool DataProviderIs(string currentDataProvider, string dataProviderName)
        {
            // The comparison uses invariant culture and ignores case, so "odbc", "Odbc" and "ODBC"
            // all match.
            return string.Equals(currentDataProvider, dataProviderName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
