/*
 * Turns the object held by a connection into a data reader. The command copies the connection's
 * Source when it is created, or asks the LocateDataSource callback on execution when that was
 * null. A non-empty CommandText selects a public property or parameterless public method of that
 * name on the object, and its result replaces the source. The final object must be IEnumerable and
 * is passed to ObjectDataReader.
 */
using System;
using System.Collections;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using GrapeCity.BI.Data.DataProviders;
using System.Data;
using System.Reflection;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using System.Data.Common;
using ArgumentNullException = System.ArgumentNullException;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal sealed class ObjectDbCommand : TextDbCommand, IExDbCommand
    {
        public ObjectDbCommand(ObjectDbConnection connection)
        {
            if ((connection == null))
            {
                throw new ArgumentNullException(ResourceLookup.LookupString(22078));
            }

            // Source is copied only here, so setting the connection's Source later does not reach
            // a command created earlier.
            if ((connection.Source != null))
            {
                this.dataSource = connection.Source;
            }
        }

        /// <summary>
        /// A located object is kept in dataSource, so later executions reuse it; a null result from
        /// the callback throws.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if ((this.dataSource == null))
            {
                if ((this.LocateDataSource == null))
                {
                    throw ObjectProviderException.NoDataNoLocateDataSourceException;
                }

                this.dataSource = this.LocateDataSource();
                if ((this.dataSource == null))
                {
                    throw ObjectProviderException.NoDataException;
                }
            }

            var source = this.dataSource;

            // A property is chosen over a method of the same name, and an indexed property throws.
            // A name that matches neither leaves the source unchanged, so the source itself is
            // enumerated if it can be.
            if ((this.CommandText.Length > 0))
            {
                var property = source.GetType().GetProperty(this.CommandText,
                    BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                if ((property != null))
                {
                    if ((property.GetIndexParameters().Length == 0))
                    {
                        source = property.GetValue(source, null);
                    }
                    else
                    {
                        throw ObjectProviderException.CommandTextInvalidException(this.CommandText);
                    }
                }
                else
                {
                    var method = source.GetType().GetMethod(this.CommandText, new Type[0]);
                    if ((method != null))
                    {
                        if ((method.GetParameters().Length == 0))
                        {
                            source = method.Invoke(source, null);
                        }
                        else
                        {
                            throw ObjectProviderException.CommandTextInvalidException(this.CommandText);
                        }
                    }
                }
            }

            var enumerable = source as IEnumerable;
            if ((enumerable == null))
            {
                throw ObjectProviderException.DoesNotSupportEnumerableException;
            }

            return new ObjectDataReader(enumerable);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.dataSource = null;
            }
        }

        private object dataSource;

        private Func<object> locateDataSource;

        public Func<object> LocateDataSource
        {
            get { return this.locateDataSource; }
            set { this.locateDataSource = value; }
        }

        public bool CanBeCached
        {
            get { return false; }
        }
    }
}
