/*
 * A command for the object data provider. Executing it rejects empty command text; otherwise it
 * returns a JsonDataReader built from the command text, this command and the requested behavior.
 * CanBeCached consults the connection only when it is a JsonDbConnection with LocateDataSource
 * set, and in every other case the command counts as cacheable. CommandTimeout only keeps the
 * assigned value in a field.
 */
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using System.Data.Common;
using System.Resources;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// Command class that reads its data through a JSON data reader.
    /// </summary>
    internal sealed class ObjectDbCommand : GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbCommand, IExDbCommand
    {
        private int _timeout;
        public ObjectDbCommand() { }

        protected override DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
        {
            if (this.CommandText.Length == 0)
                throw GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.CommandTextIsEmpty;
            
            return new JsonDataReader(CommandText, this, behavior);
        }

        #region IExDbCommand

        /// <summary>
        /// Indicates if a command can be cached.
        /// </summary>
        public bool CanBeCached
        {
            get
            {
                JsonDbConnection cn = Connection as JsonDbConnection;
                if (cn != null)
                {
                    if (cn.LocateDataSource != null)
                    {
                        string connectionString;
                        // Asks the connection to locate data for a newly created data source and
                        // the current parameters. Success makes the command non-cacheable, and the
                        // located connection string is discarded.
                        return !cn.TryLocateData(cn.CreateDataSource(), this.Parameters, out connectionString);
                    }
                }
                return true;
            }
        }

        public override int CommandTimeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }
        #endregion IExDbCommand
    }
}
