/*
 * Turns its command text into a JsonDataReader over a main source and an optional schema source,
 * both fixed at construction by the connection. Execution rejects empty command text and falls
 * back to ResourceStreams.OpenStream when no stream opener was given. A separate locator delegate
 * decides whether results may be cached.
 */
using System;
using System.IO;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal sealed class JsonDbCommand : TextDbCommand, GrapeCity.BI.Data.DataProviders.IExDbCommand
    {
        private readonly JsonDataSource2 dataSource;
        private readonly JsonDataSource2 schemaSource;
        private readonly Func<string, Stream> setSource;
        internal object locatedSource;
        private Func<object> resourceLocator;
        private int commandTimeout;

        public JsonDbCommand(JsonDataSource2 dataSource, JsonDataSource2 schemaSource, Func<string, Stream> setSource)
        {
            this.setSource = setSource;
            this.dataSource = dataSource;
            this.schemaSource = schemaSource;
        }

        protected override System.Data.Common.DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
        {
            // if the command text is empty throw an exception
            if (CommandText.Length == 0)
                throw JsonDataProviderException.CommandTextEmptyException;

            // The reader receives the schema source first; it is null when the connection string
            // named neither schema data nor a schema file.
            return new JsonDataReader(schemaSource, dataSource, CommandText, setSource ?? ResourceStreams.OpenStream, this, behavior);
        }

        public Func<object> LocateDataSource
        {
            get { return resourceLocator; }
            set { resourceLocator = value; }
        }

        /// <summary>
        /// Every read calls the locator, if one is set, and keeps its result in locatedSource for
        /// other internal code. The command is cacheable only while that stored result is null, and
        /// with no locator the last stored value, initially null, decides.
        /// </summary>
        public bool CanBeCached
        {
            get
            {
                if (LocateDataSource != null) 
                    locatedSource = LocateDataSource();
                return locatedSource == null;
            }
        }


        public Func<object> NullDataSourceLocator => nullData;

        public override int CommandTimeout
        {
            get
            {
                return commandTimeout;
            }
            set
            {
                commandTimeout = value;
            }
        }
    }
}
