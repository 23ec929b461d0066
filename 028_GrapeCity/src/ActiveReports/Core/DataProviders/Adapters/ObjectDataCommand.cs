/*
 * Turns an in-memory object into a data reader. The command takes the object from its
 * ObjectDataConnection when it is constructed. If there is none, it asks the connection's locate
 * callback for it on first execution and keeps the result. CommandText can then pick a member of
 * that object. Whatever results must be enumerable, and it is wrapped in an
 * ObjectEnumerableReader.
 */
#nullable enable

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters {
    internal sealed class ObjectDataCommand: TextDbCommand, IExDbCommand {
        private object? _instance;

        public ObjectDataCommand(ObjectDataConnection connection) {
            DbConnection = connection ?? throw new ArgumentNullException(nameof(connection));
            // The object reference is copied here, so later changes to the connection's
            // SourceObject do not reach this command.
            if (connection.SourceObject != null) _instance = connection.SourceObject;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {

            // The object is resolved only once: a successful callback result stays in _instance,
            // so repeated executions skip the callback until Dispose clears it.
            if (_instance == null) {
                if (LocateDataSource == null)
                    throw ObjectProviderException.NoDataNoLocateDataSource;
                _instance = LocateDataSource();
                if (_instance == null)
                    throw ObjectProviderException.NoData;
            }
            var source = _instance;
            // A property wins over a method of the same name. For example, CommandText "Orders"
            // reads a public instance or static Orders property, or else calls a public
            // parameterless Orders() method. If neither exists, the object itself is used, and an
            // empty CommandText also uses the object itself.
            if (CommandText.Length > 0) {
                var property = source.GetType().GetProperty(CommandText, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                if (property != null) {
                    if (property.GetIndexParameters().Length == 0) {
                        source = property.GetValue(source, null);
                    } else {
                        throw ObjectProviderException.CommandTextInvalid(CommandText);
                    }
                } else {
                    var method = source.GetType().GetMethod(CommandText, Type.EmptyTypes);
                    if (method != null) {
                        if (method.GetParameters().Length == 0) {
                            source = method.Invoke(source, null);
                        } else {
                            throw ObjectProviderException.CommandTextInvalid(CommandText);
                        }
                    }
                }
            }

            if (!(source is IEnumerable)) throw ObjectProviderException.ObjectDoesNotSupportIEnumerable;
            return new ObjectEnumerableReader((IEnumerable)source);
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                _instance = null;
            }
        }

        private Func<object?>? LocateDataSource {
            get {
                if ((Connection as ObjectDataConnection)?.LocateDataSource is Action<LocateDataSourceArgs> callback) {

                    // The arguments are built at call time, so the callback sees the current
                    // CommandText and Parameters. A callback that never sets Data yields null,
                    // which ExecuteDbDataReader reports as NoData.
                    return () => {
                        var args = new LocateDataSourceArgs(CommandText, Parameters);
                        callback(args);
                        return args.HasTheDataBeenSet
                            ? args.Data
                            : null;
                    };
                }

                return null;
            }
        }

        public bool CanBeCached => false;
    }
}
