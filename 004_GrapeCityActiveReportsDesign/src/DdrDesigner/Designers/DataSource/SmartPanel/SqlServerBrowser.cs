#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Browses databases and servers of the specified authentication type.
    /// </summary>
    /// <remarks>This class implements the SqlBrowseConnect sequence. The sequence supported on Windows platforms:
    /// http://msdn.microsoft.com/en-us/library/ms713595(VS.85).aspx
    /// Although the code uses Microsoft platform invocations to call the Odbc32.dll directly, it should applies
    /// to any odbc driver that supports SqlBrowseConnect. It also only applies to SQL server since SqlBrowseConnect is the only ODBC mechanism to retrieve
    /// the driver connection and the keywords that specify the connect string and since the hack for "Trusted Connections" must be performed via ADO.NET.
    /// </remarks>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1137:ElementsShouldHaveTheSameIndentation", Justification = "May be clearer this way.")]
    internal static class SqlServerBrowser
    {
        /// <summary>
        /// Native/external declarations of calls using platform invocations.
        /// </summary>
        /// <remarks>This class applies to ODBC generically, however all invocations are SQL server specific. For example the AllocHandle invocations are
        /// always with environment handles, which SqlBrowserConnect is specific to. Connection handles are made without driver connect strings
        /// specifically to allow the SqlBrowseConnect. Other ODBC specific connections would require specifying driver connection strings if attempting to
        /// use ODBC connections with drivers other than the SQL server drivers.
        /// </remarks>
        private static class NativeMethods_Odbc32
        {
            /// <summary>
            /// Defines different values for SQLHANDLE types that may be allocated.
            /// </summary>
            internal enum HandleTypeIdentifier : short
            {
                /// <summary>
                /// These numbers are the handle type codes defined by the ODBC standard and must
                /// match it exactly.
                /// </summary>
                SQL_HANDLE_ENV = 1,
                SQL_HANDLE_DBC = 2,
                SQL_HANDLE_STMT = 3,
                SQL_HANDLE_DESC = 4
            }

            /// <summary>
            /// Represents the values for the attribute field for SQLGetEnvAttr and SQLSetEnvAttr
            /// functions.
            /// </summary>
            internal enum EnvAttribute : ushort
            {
                /// <summary>
                /// These numbers are the environment attribute codes defined by the ODBC standard
                /// and must match it exactly.
                /// </summary>
                SQL_ATTR_ODBC_VERSION = 200,
                SQL_ATTR_CONNECTION_POOLING = 201,
                SQL_ATTR_CP_MATCH = 202,
            }

            /// <summary>
            /// Represents the values that make up valid parameters for EnvAttribute.Version.
            /// </summary>
            internal enum EnvAttributeOdbcVersion : uint
            {
                /// <summary>
                /// These numbers are the ODBC version values passed to SQL_ATTR_ODBC_VERSION.
                /// </summary>
                SQL_OV_ODBC2 = 2,
                SQL_OV_ODBC3 = 3,
            }

            /// <summary>
            /// Represents the values of possible return information for operations when calling the platform
            /// invoked methods.
            /// </summary>
            internal enum SqlResultCode : short
            {
                /// <summary>
                /// These numbers are the ODBC return codes. Succeeded treats only the first two as
                /// success.
                /// </summary>
                SQL_SUCCESS = 0,
                SQL_SUCCESS_WITH_INFO = 1,
                // When a function's only purpose is to return a result, the value SQL_NO_DATA is returned in place of SQL_SUCCESS.
                SQL_NO_DATA = 100,
                SQL_ERROR = -1,
                SQL_INVALID_HANDLE = -2,
                SQL_STILL_EXECUTING = 2,
                SQL_NEED_DATA = 99,
            }

            /// <summary>
            /// The initialization method.
            /// </summary>
            /// <param name="HandleType">The type of SQLHANDLE to allocate.</param>
            /// <param name="InputHandle">The input handle to utilize, in the case of allocating an environment this is generally null or zero.</param>
            /// <param name="OutputHandle">The native pointer to allocated memory.</param>
            /// <returns>The operational result of the initialization.</returns>
            [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
            internal static extern SqlResultCode SQLAllocHandle(
                    HandleTypeIdentifier HandleType,
                    IntPtr InputHandle,
                    out IntPtr OutputHandle);

            /// <summary>
            /// The set environment attribute method used to set the environment handle's odbc version.
            /// </summary>
            /// <param name="EnvironmentHandle">The environment handle to configure.</param>
            /// <param name="Attribute">The attribute of the handle to set.</param>
            /// <param name="ValuePtr">The attribute value.</param>
            /// <param name="StringLength">The length of the attribute value.</param>
            /// <returns>The operational result of the method.</returns>
            [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "This class is itself NativeMethods")]
            [DllImport("Odbc32.dll", SetLastError = true)]
            internal static extern SqlResultCode SQLSetEnvAttr(
                    IntPtr EnvironmentHandle,
                    EnvAttribute Attribute,
                    IntPtr ValuePtr,
                    int StringLength);

            /// <summary>
            /// Utilizes SqlBrowseConnect. This method is used to iterate through hierarchal data or used to discover the Servers and Databases that would be
            /// returned when connecting to SQL server with a connection string.
            /// </summary>
            /// <param name="ConnectionHandle">The connection handle to operate with.</param>
            /// <param name="InConnectionString">The driver connect string, if this was not SQL server it would have more requirements.</param>
            /// <param name="StringLength1">The length of the connect string.</param>
            /// <param name="OutConnectionString">An output reference to the connection string, used to determine available servers or databases.</param>
            /// <param name="BufferLength">The length of the output buffer.</param>
            /// <param name="StringLength2Ptr">The actual length of the output string in characters if truncation had not been required.</param>
            /// <returns>The operational result of the sql connect.</returns>
            [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "This class is itself NativeMethods")]
            [DllImport("Odbc32.dll", CharSet = CharSet.Unicode)]
            internal static extern SqlResultCode SQLBrowseConnect(
                    IntPtr ConnectionHandle,
                    string InConnectionString,
                    ushort StringLength1,
                    System.Text.StringBuilder OutConnectionString,
                    ushort BufferLength,
                    out ushort StringLength2Ptr);

            /// <summary>
            /// Used to disconnect from a connection.
            /// </summary>
            /// <param name="ConnectionHandle">The connection handle to disconnect.</param>
            /// <returns>The operational result of the disconnect.</returns>
            [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "This class is itself NativeMethods")]
            [DllImport("Odbc32.dll")]
            private static extern SqlResultCode SQLDisconnect(IntPtr ConnectionHandle);

            /// <summary>
            /// Frees an existing allocated SQL handle.
            /// </summary>
            /// <param name="HandleType">The type of handle allocated.</param>
            /// <param name="InputHandle">The memory pointer to the handle to free.</param>
            /// <returns>The operational result of the free handle.</returns>
            [DllImport("Odbc32.dll", CharSet = CharSet.Unicode)]
            private static extern SqlResultCode SQLFreeHandle(
                    HandleTypeIdentifier HandleType,
                    IntPtr InputHandle);

            /// <summary>
            /// Obtains diagnostic information associated with the last error of SQL execution.
            /// </summary>
            /// <param name="HandleType">The type of handle allocated to diagnose.</param>
            /// <param name="Handle">The handle to interrogate for diagnostic information.</param>
            /// <param name="RecNumber">The record to retrieve, usually 1 in this case.</param>
            /// <param name="SQLState">The warning/error state of the invocation.</param>
            /// <param name="NativeErrorPtr">A pointer to the native memory containing diagnostic information.</param>
            /// <param name="MessageText">The message text guaranteed to be null terminated.</param>
            /// <param name="BufferLength">The maximum number of characters that may be written into the Message Text parameter.</param>
            /// <param name="TextLengthPtr">The length of the message text without truncation.</param>
            /// <returns>The operational result of the error diagnostic retrieval.</returns>
            /// <remarks>A sort of sys error in conjunction with sql specific warning/error message state and message.</remarks>
            [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "This class is itself NativeMethods")]
            [DllImport("Odbc32.dll", CharSet = CharSet.Unicode)]
            private static extern SqlResultCode SQLGetDiagRec(
                    HandleTypeIdentifier HandleType,
                    IntPtr Handle,
                    short RecNumber,
                    System.Text.StringBuilder SQLState,
                    out int NativeErrorPtr,
                    System.Text.StringBuilder MessageText,
                    short BufferLength,
                    out short TextLengthPtr);

            /// <summary>
            /// The function that determines if a previous function was successful using odbc return types.
            /// </summary>
            /// <param name="result">The result to evaluate.</param>
            /// <returns>True if the evaluation determined this was a success, otherwise False.</returns>
            internal static bool Succeeded(SqlResultCode result)
            {
                // Zero is SQL_SUCCESS. SQL_NO_DATA, SQL_NEED_DATA and SQL_STILL_EXECUTING all
                // count as not succeeded, so callers that expect SQL_NEED_DATA compare the code
                // directly.
                return result == 0 || result == SqlResultCode.SQL_SUCCESS_WITH_INFO;
            }

            /// <summary>
            /// Creates an environment handle appropriate for connection handle use.
            /// </summary>
            /// <param name="odbcVersion">The odbc driver version to use, SQLNCLI10 is version 3.</param>
            /// <returns>Handle or IntPtr.Zero if not successful.</returns>
            internal static IntPtr CreateEnvironmentHandle(EnvAttributeOdbcVersion odbcVersion)
            {
                IntPtr environmentHandle = IntPtr.Zero;

                try
                {
                    // Allocate an environment handle.
                    if (!Succeeded(SQLAllocHandle(HandleTypeIdentifier.SQL_HANDLE_ENV, IntPtr.Zero, out environmentHandle)))
                    {
                        // Callers treat IntPtr.Zero as the only failure signal, so whatever the
                        // out parameter holds after a failed allocation is replaced.
                        environmentHandle = IntPtr.Zero;
                        return environmentHandle;
                    }

                    // Set the ODBC version to ODBC 3.0 (required before connection allocation).
                    IntPtr versionPointer = new IntPtr((int)odbcVersion);

                    // For integer attributes ODBC takes the value itself in ValuePtr rather than a
                    // pointer to it, and ignores StringLength. This is why the version number is
                    // wrapped directly in an IntPtr and 0 is passed.
                    if (!Succeeded(SQLSetEnvAttr(environmentHandle, EnvAttribute.SQL_ATTR_ODBC_VERSION, versionPointer, 0)))
                    {
                        // The environment handle is freed here because the caller never receives
                        // it on this path.
                        FreeEnvironmentHandleSafely(environmentHandle);
                        environmentHandle = IntPtr.Zero;
                        return environmentHandle;
                    }
                }
                catch (System.Exception)
                {
                    // don't do more than try to release the handle.
                    FreeEnvironmentHandleSafely(environmentHandle);
                    // Any exception ends in IntPtr.Zero, after the free helper has skipped a
                    // handle that was never allocated.
                    return IntPtr.Zero;
                }

                return environmentHandle;
            }

            /// <summary>
            /// Gets the connection, environment, or statement error message regarding the first warning or error dignosed by a previous call.
            /// An ODBC driver will return one of the advised error strings when looking up odbc, odbc32, and SQL server diagnostic error messages.
            /// </summary>
            /// <param name="handleType">The type of handle expected.</param>
            /// <param name="handle">The handle to use to get the message.</param>
            /// <param name="token">The cancellation token.</param>
            /// <param name="sqlState">The odbc error state.</param>
            /// <returns>A string containing the error message, this could be an empty string if no diagnostic was available or an exception occured.</returns>
            internal static string GetErrorMessageForHandle(HandleTypeIdentifier handleType, IntPtr handle, CancellationToken token, out string sqlState)
            {
                const short MaxMessageLength = 1024;
                // An SQLSTATE is five characters plus a terminator, so 128 leaves ample room.
                const short MaxSqlState = 128;

                try
                {
                    System.Text.StringBuilder sqlStateOutput = new System.Text.StringBuilder(MaxSqlState);
                    System.Text.StringBuilder messageOutput = new System.Text.StringBuilder(MaxMessageLength);

                    short messageLengthActual;
                    // Only the first diagnostic record is read. The buffer length passed is the
                    // message builder's capacity of 1024 characters, and longer messages are
                    // truncated.
                    SqlResultCode result = SQLGetDiagRec(handleType, handle, 1, sqlStateOutput, out _, messageOutput, (short)messageOutput.Capacity, out messageLengthActual);

                    sqlState = sqlStateOutput.ToString();
                    if (Succeeded(result) || token.IsCancellationRequested)
                    {
                        return messageOutput.ToString();
                    }

                    return string.Empty;
                }
                catch (System.Exception)
                {
                    // The out parameter is assigned on every path, including failures, so callers
                    // can test it directly.
                    sqlState = string.Empty;
                    return string.Empty;
                }
            }

            /// <summary>
            /// Releases an environment handle expressing no exception regardless of success. This method
            /// suppresses exceptions and doesn't require a try/catch block.
            /// </summary>
            /// <param name="environmentHandle">The environment handle to release.</param>
            internal static void FreeEnvironmentHandleSafely(IntPtr environmentHandle)
            {
                try
                {
                    if (environmentHandle != IntPtr.Zero)
                    {
                        SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_ENV, environmentHandle);
                    }
                }
                catch (System.Exception)
                {
                    // suppress exceptions so the caller doesn't require a try/catch block
                }
            }

            /// <summary>
            /// Closes an existing connection if the connection no longer flags the connection was still in use.
            /// </summary>
            /// <param name="connectionHandle">The connection handle to disconnect/close/free.</param>
            internal static void FreeConnectionHandleSafely(IntPtr connectionHandle)
            {
                try
                {
                    if (connectionHandle != IntPtr.Zero)
                    {
                        // ODBC refuses to free a connection handle that is still connected, so
                        // disconnect comes first. Its result is ignored because the handle may
                        // never have been connected.
                        SQLDisconnect(connectionHandle);
                        SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_DBC, connectionHandle);
                    }
                }
                catch (System.Exception)
                {
                    // suppress exceptions so the caller doesn't require a try/catch block
                }
            }
        }

        /// <summary>
        /// Specifies the authentication modes available. This is replicated in the* datasource will auto generate the connection string based upon this property.
        /// </summary>
        internal enum AuthenticationMode
        {
            /// <summary>
            /// The TrustedAuthentication belies the Trusted_Connection business that doesn't play well with ODBC even when placed in the DBC connect string. This
            /// requires this class to continue using IDbConnection and connection strings without the driver specified. If the connection string had specified ODBC
            /// the Trusted_Connection may have worked or we may just specify integrated security=SSPI as the trusted connection parameter.
            /// </summary>
            TrustedAuthentication,

            /// <summary>
            /// User password combination is standard.
            /// </summary>
            UserPassword
        }

        /// <summary>
        /// This class provides parameter validation and delegation duties but little else.
        /// </summary>
        /// <param name="serverName">The server to browse databases of, may not be null.</param>
        /// <param name="authenticationMode">The type of authentication to use.</param>
        /// <param name="username">The user name to use.</param>
        /// <param name="password">The password to use.</param>
        /// <returns>An array of database names.</returns>
        public static string[] GetDatabaseNames(string serverName, AuthenticationMode authenticationMode, string username, string password)
        {
            // This overload passes CancellationToken.None, so the browse always runs to
            // completion.
            return GetDatabaseNames(serverName, authenticationMode, username, password, CancellationToken.None);
        }

        /// <summary>
        /// Gets a list of database names available in the SQL server.
        /// </summary>
        /// <param name="serverName">The server to browse databases of, may not be null.</param>
        /// <param name="authenticationMode">The type of authentication to use.</param>
        /// <param name="username">The user name to use.</param>
        /// <param name="password">The password to use.</param>
        /// <param name="cancel">A cancellation token used to exit browsing the database names.</param>
        /// <returns>An array of database names.</returns>
        public static string[] GetDatabaseNames(string serverName, AuthenticationMode authenticationMode, string username, string password, CancellationToken cancel)
        {
            //// there is a bug in the Microsoft SQL server ODBC driver (2006.09.13.1707) that prevents auto generating database connection strings for systems with
            //// more than 2202 databases installed. This can be seen simply by browsing a system with many databases and noting that SqlBrowseConnect returns
            //// no databases available, however the exact same connection string with different parameters would return the number requested. The bug is in the
            //// ODBC driver. According to KB these drivers are discontinued no bug fix will occur in the driver past April 12 2011. The .NET SqlClient is
            //// only listed separately while still under active development. The SqlBrowseConnect cannot return more than 8192 characters before it fails to
            //// return any value. The only workaround is with this ADO.NET hack is not a hack at all for the authentication type "Windows Authentication" since this

            string connectString = "DRIVER={SQL Server};SERVER=" + QuoteOdbcValue(serverName) + ";";
            switch (authenticationMode)
            {
                case AuthenticationMode.TrustedAuthentication:
                    // Windows sign-in never goes through SQLBrowseConnect. The ODBC connect string
                    // built above is not used on this path.
                    return GetDatabaseListTrustedConnectHack(serverName);
                case AuthenticationMode.UserPassword:
                    // The user name and password are quoted so that a semicolon or brace inside
                    // them cannot add or override other connect string attributes.
                    connectString += string.Format(System.Globalization.CultureInfo.InvariantCulture, "UID={0}; PWD={1}", QuoteOdbcValue(username), QuoteOdbcValue(password));
                    break;
            }

            // With the server and credentials supplied, the first braced group in the browse
            // output is the database list.
            return GetOdbcAttributeValueList(SqlBrowseConnectHelper(connectString, cancel), OdbcConnectAttribute.Databases);
        }

        /// <summary>
        /// Same parameters as GetDatabaseNames.
        /// </summary>
        /// <param name="serverName">The server to browse databases of, may not be null.</param>
        /// <param name="authenticationMode">The type of authentication to use.</param>
        /// <param name="username">The user name to use.</param>
        /// <param name="password">The password to use.</param>
        /// <param name="callback">The callback delegate to get the database names.</param>
        /// <param name="invoker">The invoker to control the threading on the delegate.</param>
        /// <param name="cancel">A cancellation token used to exit browsing the database names.</param>
        public static void GetDatabaseNamesAsync(string serverName, AuthenticationMode authenticationMode, string username, string password, WaitCallback callback, ISynchronizeInvoke invoker, CancellationToken cancel)
        {
            // just queue a closure to do everything, which in turn queues up the callback with the invoker
            ThreadPool.QueueUserWorkItem(new GetDatabaseNamesAsyncHandler(serverName, authenticationMode, username, password, callback, invoker).DoWorkCallback, cancel);
        }

        /// <summary>
        /// Gets a list of the database server names available, which is simply the ServerName property of
        /// the Microsoft SQL Server ODBC driver.
        /// </summary>
        /// <param name="cancel">The cancellation token for the asynchronous task provides the ability to terminate the connection hung waiting for pinging servers.</param>
        /// <returns>A list of SQL server database servers names.</returns>
        public static string[] GetServerNames(CancellationToken cancel)
        {
            // Only the driver is named, so the first browse level the driver asks for is the
            // server, and its braced choices are the server names.
            return GetOdbcAttributeValueList(SqlBrowseConnectHelper("DRIVER={SQL Server};", cancel), OdbcConnectAttribute.Servers);
        }

        /// <summary>
        /// Gets a list of the database server names available, which is simply the ServerName property of the Microsoft SQL Server ODBC driver.
        /// </summary>
        /// <param name="callback">The callback delegate to get the database names.</param>
        /// <param name="invoker">The invoker to control the threading on the delegate.</param>
        /// <param name="cancel">The cancellation token for the asynchronous task to provide the ability to terminate the connection hung waiting for pinging servers.</param>
        public static void GetServerNamesAsync(WaitCallback callback, ISynchronizeInvoke invoker, CancellationToken cancel)
        {
            // just queue a closure to do everything, which in turn queues up the callback with the invoker
            ThreadPool.QueueUserWorkItem(new GetServerNamesAsyncHandler(callback, invoker).DoWorkCallback, cancel);
        }

        /// <summary>
        /// Wraps an ODBC connect string value in braces when it holds characters that would otherwise end or alter the attribute.
        /// </summary>
        /// <param name="value">The value to place in the connect string.</param>
        /// <returns>The value, braced if required.</returns>
        private static string QuoteOdbcValue(string value)
        {
            // Null or empty values are returned unchanged. String concatenation and string.Format
            // then render them as empty text.
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ';', '{', '}' }) < 0)
            {
                return value;
            }

            // The value is braced and any closing brace inside it is doubled. For example, "a;b"
            // becomes "{a;b}" and "x}y" becomes "{x}}y}", so neither can end the attribute or
            // start a new one.
            return "{" + value.Replace("}", "}}") + "}";
        }

        /// <summary>
        /// Gets a list of database names only for the "Trusted Authentication" mode on SQL Server in order to utilize the datasWindowsAuthentication.
        /// </summary>
        /// <param name="serverName">The server name to browse database of, cannot be null.</param>
        /// <returns>A list of SQL server database names.</returns>
        /// <remarks>To be clear the Trusted_Connection option makes no sense for an ODBC driver. This method uses the .NET System.Data.SQLClient supplied sp_databases
        /// server side SQL stored procedure. Hacky, but unforunately necessary.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "suppress exceptions")]
        [SuppressMessage("Microsoft.Usage", "CA2202: DoNotDisposeObjectsMultipleTimes", Justification = "The standard suggested way of wrapping disposable objects will do so multiple times (yes - really).")]
        private static string[] GetDatabaseListTrustedConnectHack(string serverName)
        {
            ArrayList databaseNames = new ArrayList();

            var configMgr = GlobalServices.Instance.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
            // Only configured providers whose invariant name is "SQL" are offered to the factory
            // lookup.
            var provider = DataProviderFactories.GetFactory("SQL", configMgr.DataProviders.Where(x => x.InvariantName == "SQL").ToArray());

            // When no factory is registered for the invariant name "SQL", the result is an empty
            // list rather than an exception.
            if (provider == null)
            {
                return Array.Empty<string>();
            }

            using (DbConnection connection = provider.CreateConnection())
            {
                DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();
                connectionStringBuilder["SERVER"] = serverName;
                // sp_databases is run against master and lists the databases on the server. Each
                // row's DATABASE_NAME column supplies one entry.
                connectionStringBuilder["DATABASE"] = "master";
                // SSPI requests Windows integrated sign-in, so no user name or password is placed
                // in this connection string.
                connectionStringBuilder["Integrated Security"] = "SSPI";
                connection.ConnectionString = connectionStringBuilder.ConnectionString;
                using (connection)
                {
                    // Exceptions from opening the connection or running the procedure are not
                    // caught here. The synchronous caller receives them, while the async handler
                    // catches them and passes an empty list.
                    connection.Open();

                    DbCommand tableSprocCommand = connection.CreateCommand();
                    tableSprocCommand.CommandType = CommandType.StoredProcedure;
                    tableSprocCommand.CommandText = "sp_databases";

                    using (System.Data.IDataReader dataReader = tableSprocCommand.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            databaseNames.Add(dataReader["DATABASE_NAME"]);
                        }
                    }
                }
            }

            // The names are collected as objects and converted to a string array once the reader
            // is closed.
            return (string[])databaseNames.ToArray(typeof(string));
        }

        /// <summary>
        /// An SqlBrowseConnect helper delegated to by all clients in this class.
        /// </summary>
        /// <param name="driverConnectString">The driver connect string must always be provided, so may be is an implicit argument.</param>
        /// <param name="token">The cancellation token used to terminate long running work.</param>
        /// <returns>The browse result connect string of the first SqlBrowseConnect call, or an empty string on failure.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Between AllocHandle and FreeHandle the handles need to be 'handled'.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Top-level entry point.")]
        private static string SqlBrowseConnectHelper(string driverConnectString, CancellationToken token)
        {
            IntPtr environmentHandle = IntPtr.Zero;
            IntPtr connectionHandle = IntPtr.Zero;
            // The browse output is capped at this capacity, which is also passed as the buffer
            // length, and longer output is truncated.
            StringBuilder connectStringOutput = new StringBuilder(2048);

            try
            {
                environmentHandle = NativeMethods_Odbc32.CreateEnvironmentHandle(NativeMethods_Odbc32.EnvAttributeOdbcVersion.SQL_OV_ODBC3);
                // The native calls cannot be interrupted, so cancellation is checked after each
                // one and any result is thrown away. The finally block still releases whatever
                // handles were allocated.
                if (token.IsCancellationRequested)
                {
                    return string.Empty;
                }

                if (environmentHandle == IntPtr.Zero)
                {
                    // Zero means creating the environment failed, and that handle has already been
                    // released.
                    return string.Empty;
                }

                // Allocate a connection handle.
                string sqlState;
                // The connection is allocated under the environment, which must already carry its
                // ODBC version.
                NativeMethods_Odbc32.SqlResultCode result = NativeMethods_Odbc32.SQLAllocHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC, environmentHandle, out connectionHandle);
                if (token.IsCancellationRequested)
                {
                    return string.Empty;
                }

                if (!NativeMethods_Odbc32.Succeeded(result))
                {
                    // A failed connection allocation is recorded on the parent environment handle,
                    // so diagnostics are read from that handle rather than from the connection
                    // handle.
                    NativeMethods_Odbc32.GetErrorMessageForHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_ENV, environmentHandle, token, out sqlState);
                    return string.Empty;
                }

                // Make the first call to SQLBrowseConnect to start iterating through the
                // hierarchical list of attributes.
                ushort length;
                result = NativeMethods_Odbc32.SQLBrowseConnect(
                        connectionHandle,
                        driverConnectString,
                        (ushort)driverConnectString.Length,
                        connectStringOutput,
                        (ushort)connectStringOutput.Capacity,
                        out length);
                if (token.IsCancellationRequested)
                {
                    return string.Empty;
                }

                // Only SQL_NEED_DATA counts as a result here, because that is the state in which
                // the driver hands back the next level of attributes to choose from. A completed
                // connection, an error or any other code yields an empty string, and the caller
                // then parses that into an empty list.
                if (result != NativeMethods_Odbc32.SqlResultCode.SQL_NEED_DATA)
                {
                    return string.Empty;
                }

                // Determine if an SQLSTATE of 01000 was returned.
                NativeMethods_Odbc32.GetErrorMessageForHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC, connectionHandle, token, out sqlState);
                // A missing diagnostic or the general warning SQLSTATE 01000 still lets the browse
                // output through. Any other state discards the output even though the call
                // returned SQL_NEED_DATA.
                if (!string.IsNullOrEmpty(sqlState) && sqlState != "01000")
                {
                    return string.Empty;
                }

                // The raw browse output is returned, and parsing is left to
                // GetOdbcAttributeValueList.
                return connectStringOutput.ToString();
            }
            catch (Exception)
            {
                // Every failure collapses to an empty string, which the parser turns into an empty
                // list.
                return string.Empty;
            }
            finally
            {
                // The connection is disconnected and freed before its parent environment, as ODBC
                // requires child handles to be released first. Either handle may still be
                // IntPtr.Zero when an earlier step returned, and both helpers skip Zero.
                NativeMethods_Odbc32.FreeConnectionHandleSafely(connectionHandle);
                NativeMethods_Odbc32.FreeEnvironmentHandleSafely(environmentHandle);
            }
        }

        private enum OdbcConnectAttribute
        {
            Servers,
            Databases
        }

        /// <summary>
        /// Reduces an empty connect string to an empty attribute list and otherwise isolates the value.
        /// </summary>
        /// <param name="connectString">The results of a SqlBrowse invocation.</param>
        /// <param name="connectAttribute">Is the string parsed servers or database names.</param>
        /// <returns>The comma separated values of the first braced group in the connect string.</returns>
        /// <remarks>Note SQL Server will return nulls where most drivers would return the empty characters indicating no attribute names. To be clear the capitalization
        /// is as Microsoft expresses, however capitalization of database and servers is usually upper case regardless of underlying data.
        /// The hark of the matter is the set of string returned are ALL comma delimited and the only rule of note is between the braces.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Helper of verified callers.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Parser do not log, shouldn't throw but handled.")]
        private static string[] GetOdbcAttributeValueList(string connectString, OdbcConnectAttribute connectAttribute)
        {
            // the value begins one offset to the right of the last delimiter
            int attributeBegin = connectString.IndexOf('{') + 1;
            // When there is no opening brace, IndexOf returns -1, so attributeBegin becomes 0. For
            // an empty input the closing search also returns -1, the difference below is negative,
            // and the method returns an empty array.
            if (attributeBegin >= 0)
            {
                // find the first terminating brace
                int attributeEnd = connectString.IndexOf('}', attributeBegin);
                // Only the first braced group is read. For example,
                // "SERVER:Server={a,b,c};UID:Login ID=?" gives begin 15 and end 20, so the
                // substring "a,b,c" splits into three names. An empty group "{}" gives a
                // difference of zero and an empty array.
                if (attributeEnd - attributeBegin > 0)
                {
                    // remove the braces and split the string
                    return connectString.Substring(attributeBegin, attributeEnd - attributeBegin).Split(',');
                }
            }

            // This is reached when there is no usable braced group, so callers always receive an
            // array and never null.
            return new string[0];
        }

        /// <summary>
        /// Provides a parameter storage and reused execute core, done this way to ensure a standard API of mixed sync/async util methods.
        /// </summary>
        private sealed class GetDatabaseNamesAsyncHandler
        {
            private readonly string _serverName;
            private readonly AuthenticationMode _authenticationMode;
            private readonly string _username;
            private readonly string _password;
            private readonly WaitCallback _callback;
            private readonly ISynchronizeInvoke _invoker;

            /// <summary>
            /// Constructs an instance of this class.
            /// </summary>
            /// <param name="serverName">The server to browse databases of, may not be null.</param>
            /// <param name="authenticationMode">The type of authentication to use.</param>
            /// <param name="username">The user name to use.</param>
            /// <param name="password">The password to use.</param>
            /// <param name="callback">The callback delegate to get the database names.</param>
            /// <param name="invoker">The invoker to control the threading on the delegate.</param>
            public GetDatabaseNamesAsyncHandler(string serverName, AuthenticationMode authenticationMode, string username, string password, WaitCallback callback, ISynchronizeInvoke invoker)
            {
                _serverName = serverName;
                _authenticationMode = authenticationMode;
                _username = username;
                _password = password;
                _callback = callback;
                _invoker = invoker;
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "No way to handle this in synchronized asynchronous delegation, do not log and logically eat the exception.")]
            internal void DoWorkCallback(object stateObject)
            {
                // The state object is the boxed token that GetDatabaseNamesAsync queued with this
                // method, so the unboxing cast matches it.
                CancellationToken cancel = ((CancellationToken)stateObject);
                // Starting from an empty array means every failure path still hands the callback a
                // non-null list.
                string[] databases = new string[0];
                try
                {
                    databases = GetDatabaseNames(_serverName, _authenticationMode, _username, _password, cancel);
                }
                catch (Exception)
                {
                    // the callback still receives an empty list
                }
                finally
                {
                    // A cancelled request never reaches the callback. The array built so far is
                    // dropped without notice.
                    if (_callback != null && !cancel.IsCancellationRequested)
                    {
                        if (_invoker != null)
                        {
                            System.Windows.Forms.Control control = _invoker as System.Windows.Forms.Control;
                            // Results are posted only while the control still has a window handle
                            // and is not disposed. Otherwise they are dropped, so a closed panel
                            // is never called back.
                            if (control != null && control.IsHandleCreated && !control.IsDisposed)
                            {
                                // using the invoker and passing the databases because if for some reason the
                                // client disposes of this method while this thread is sleeping there will be
                                // an object disposed exception, so just run down the client now, before this
                                // broken client can get accessed later.
                                _invoker.BeginInvoke(_callback, new object[] { databases });
                            }
                        }
                        else
                        {
                            // Without an invoker, the callback runs on the thread-pool thread that
                            // did the browsing.
                            _callback(databases);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides a parameter storage and reused execute core, done this way to ensure a standard API of mixed sync/async util methods.
        /// </summary>
        private sealed class GetServerNamesAsyncHandler
        {
            private readonly WaitCallback _callback;
            private readonly ISynchronizeInvoke _invoker;

            /// <summary>
            /// Constructs an instance of this helper.
            /// </summary>
            /// <param name="callback">The callback delegate to get the database names.</param>
            /// <param name="invoker">The invoker to control the threading on the delegate.</param>
            internal GetServerNamesAsyncHandler(WaitCallback callback, ISynchronizeInvoke invoker)
            {
                // Here the callback is required when the handler is constructed. The database
                // handler instead accepts null and then simply makes no call.
                _callback = callback ?? throw new ArgumentNullException(nameof(callback));
                _invoker = invoker;
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "No way to handle this in synchronized asynchronous delegation, do not log and logically eat the exception.")]
            internal void DoWorkCallback(object stateObject)
            {
                // The state object is the boxed token that GetServerNamesAsync queued with this
                // method.
                CancellationToken cancel = ((CancellationToken)stateObject);
                // Starting from an empty array means a failure still delivers a non-null list.
                string[] servers = new string[0];
                try
                {
                    servers = GetServerNames(cancel);
                }
                catch (Exception)
                {
                    // the callback still receives an empty list
                }
                finally
                {
                    if (_callback != null && !cancel.IsCancellationRequested)
                    {
                        if (_invoker != null)
                        {
                            System.Windows.Forms.Control control = _invoker as System.Windows.Forms.Control;
                            if (control != null && control.IsHandleCreated && !control.IsDisposed)
                            {
                                // using the invoker and passing the servers because if for some reason the
                                // client disposes of this method while this thread is sleeping there will be
                                // an object disposed exception, so just run down the client now.
                                _invoker.BeginInvoke(_callback, new object[] { servers });
                            }
                        }
                        else
                        {
                            // Without an invoker, the callback runs on the thread-pool thread.
                            _callback(servers);
                        }
                    }
                }
            }
        }
    }
}
