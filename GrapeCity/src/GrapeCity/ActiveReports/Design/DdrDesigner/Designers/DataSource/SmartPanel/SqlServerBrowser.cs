using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Wrapper class for browsing SQL Server databases and servers.
	/// </summary>
	internal static class SqlServerBrowser
	{
		#region Inner Classes

		/// <summary>
		/// ODBC entry points used to run SQLBrowseConnect, which lists servers or databases through
		/// the driver.
		/// </summary>
		private static class NativeMethods_Odbc32
		{
			[DllImport("odbc32.dll", CharSet = CharSet.Unicode, EntryPoint = "SQLAllocHandle")]
			internal static extern SqlResultCode SQLAllocHandle(
				HandleTypeIdentifier inputHandleType,
				IntPtr inputHandle,
				out IntPtr outputHandle
			);

			[DllImport("odbc32.dll", SetLastError = true, EntryPoint = "SQLSetEnvAttr")]
			internal static extern SqlResultCode SQLSetEnvAttr(
				IntPtr environmentHandle,
				EnvAttribute attribute,
				IntPtr value,
				int stringLength
			);

			[DllImport("odbc32.dll", CharSet = CharSet.Unicode, EntryPoint = "SQLBrowseConnect")]
			internal static extern SqlResultCode SQLBrowseConnect(
				IntPtr connectionHandle,
				string inConnectionString,
				ushort inConnectionStringLength,
				StringBuilder outConnectionString,
				ushort outConnectionStringCapacity,
				out ushort outConnectionStringLength
			);

			[DllImport("odbc32.dll", EntryPoint = "SQLDisconnect")]
			private static extern SqlResultCode SQLDisconnect(
				IntPtr connectionHandle
			);

			[DllImport("odbc32.dll", CharSet = CharSet.Unicode, EntryPoint = "SQLFreeHandle")]
			private static extern SqlResultCode SQLFreeHandle(
				HandleTypeIdentifier handleType,
				IntPtr handle
			);

			[DllImport("odbc32.dll", CharSet = CharSet.Unicode, EntryPoint = "SQLGetDiagRec")]
			private static extern SqlResultCode SQLGetDiagRec(
				HandleTypeIdentifier handleType,
				IntPtr handle,
				short recordNumber,
				StringBuilder sqlState,
				out int nativeError,
				StringBuilder messageText,
				short bufferLength,
				out short textLength
			);

			/// <summary>
			/// From ODBC API, determine if successful.
			/// </summary>
			internal static bool Succeeded(SqlResultCode resultCode)
			{
				return (resultCode == SqlResultCode.SQL_SUCCESS ||
							resultCode == SqlResultCode.SQL_SUCCESS_WITH_INFO);
			}

			/// <summary>
			/// Create an environment handle using ODBC3
			/// </summary>
			internal static IntPtr CreateEnvironmentHandle(EnvAttributeOdbcVersion attributeOdbcVersion)
			{
				IntPtr handleEnvironment = IntPtr.Zero;

				try
				{
					// Generate environment handle
					if (!Succeeded(SQLAllocHandle(
						HandleTypeIdentifier.SQL_HANDLE_ENV,
						IntPtr.Zero,
						out handleEnvironment)))
					{
						handleEnvironment = IntPtr.Zero;
						return handleEnvironment;
					}

					// Set the requested ODBC API version
					IntPtr handleOdbcVersion = new IntPtr((int)attributeOdbcVersion);

					// ODBC requires the version attribute before a connection handle can be
					// allocated from this environment.
					if (!Succeeded(SQLSetEnvAttr(handleEnvironment, EnvAttribute.SQL_ATTR_ODBC_VERSION,
						handleOdbcVersion, 0 /* Not used w/ this attrib*/)))
					{
						FreeEnvironmentHandleSafely(handleEnvironment);
						handleEnvironment = IntPtr.Zero;
						return handleEnvironment;
					}
				}
				catch (Exception)
				{
					FreeEnvironmentHandleSafely(handleEnvironment);
					return IntPtr.Zero;
				}

				return handleEnvironment;
			}

			/// <summary>
			/// Reads the first diagnostic record. The SQLSTATE goes to errorMessage and the message
			/// text is the return value; both are empty on exceptions.
			/// </summary>
			internal static string GetErrorMessageForHandle(
				HandleTypeIdentifier handleIdentifier,
				IntPtr handle,
				CancellationToken cancellationToken,
				out string errorMessage)
			{
				try
				{
					var sqlState = new StringBuilder(128);
					int nativeError;
					var messageText = new StringBuilder(1024);
					short textLength;

					var resultCode = SQLGetDiagRec(
						handleIdentifier,
						handle,
						1,
						sqlState,
						out nativeError,
						messageText,
						(short)messageText.Capacity,
						out textLength);

					errorMessage = sqlState.ToString();

					// When cancelled the text is returned even if the diagnostic call failed.
					if (Succeeded(resultCode) || cancellationToken.IsCancellationRequested)
						return messageText.ToString();
				}
				catch (Exception)
				{
					errorMessage = string.Empty;
				}

				return string.Empty;
			}

			/// <summary>
			/// Clean up created handled, catching any exceptions
			/// </summary>
			internal static void FreeEnvironmentHandleSafely(IntPtr handle)
			{
				try
				{
					if (handle != IntPtr.Zero)
						SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_ENV, handle);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Clean up created handled, catching any exceptions
			/// </summary>
			internal static void FreeConnectionHandleSafely(IntPtr handle)
			{
				try
				{
					if (handle != IntPtr.Zero)
					{
						// A connection must be disconnected before its handle can be freed.
						SQLDisconnect(handle);
						SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_DBC, handle);
					}
				}
				catch (Exception)
				{
				}
			}

			#region Native Enumeration Definitions

			// From MSDN
			//
			// The most common use for SQLAllocHandle is to allocate an environment, connection, statement, or descriptor handle.
			// SQLBindCol, SQLCancel, SQLConnect, SQLExecDirect, SQLFetch, SQLGetToken, SQLParamData,
			// SQLPrepare, SQLPutData, SQLRowCount, and SQLTransact are ODBC 1.0 functions that are not supported with ODBC handles.

			internal enum HandleTypeIdentifier : short
			{
				SQL_HANDLE_ENV = 1,
				SQL_HANDLE_DBC = 2,
				SQL_HANDLE_STMT = 3,
				SQL_HANDLE_DESC = 4
			}

			/// <summary>
			/// From ODBC header
			/// </summary>
			internal enum SqlResultCode : short
			{
				SQL_SUCCESS = 0,
				SQL_SUCCESS_WITH_INFO = 1,
				SQL_NO_DATA = 100,
				SQL_ERROR = -1,
				SQL_INVALID_HANDLE = -2,
				SQL_STILL_EXECUTING = 2,
				SQL_NEED_DATA = 99
			}

			/// <summary>
			/// From ODBC header
			/// </summary>
			internal enum EnvAttributeOdbcVersion : uint
			{
				SQL_OV_ODBC2 = 2U,
				SQL_OV_ODBC3 = 3U
			}

			// from MSDN: SQLSetEnvAttr - Sets attributes that govern aspects of environments.
			// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/odbc/htm/odbcodbc_sqlsetenvattr.asp
			internal enum EnvAttribute : ushort
			{
				SQL_ATTR_ODBC_VERSION = 200,
				SQL_ATTR_CONNECTION_POOLING = 201,
				SQL_ATTR_CP_MATCH = 202
			}
			#endregion
		}

		/// <summary>
		/// Specifies the type of authentication to use when connecting to SQL Server.
		/// </summary>
		internal enum AuthenticationMode
		{
			TrustedAuthentication,
			UserPassword
		}

		/// <summary>
		/// SQL Browse connection string attributes.
		/// </summary>
		private enum OdbcConnectAttribute
		{
			Servers,
			Databases
		}

		/// <summary>
		/// Captures the arguments so the thread pool callback can run GetDatabaseNames with them.
		/// </summary>
		private sealed class GetDatabaseNamesAsyncHandler
		{
			private readonly string _serverName;
			private readonly AuthenticationMode _authenticationMode;            
			private readonly string _username;
			private readonly string _password;
			private readonly WaitCallback _callback;
			private readonly ISynchronizeInvoke _invoker;

			public GetDatabaseNamesAsyncHandler(string serverName, AuthenticationMode authenticationMode, string username, string password, WaitCallback callback, ISynchronizeInvoke invoker)
			{
				_serverName = serverName;
				_authenticationMode = authenticationMode;
				_username = username;
				_password = password;
				_callback = callback;
				_invoker = invoker;                
			}

			internal void DoWorkCallback(object userObject)
			{
				var cancellationToken = (CancellationToken)userObject;
				string[] databases = { };

				try
				{
					// Any failure yields an empty array; the callback still fires so the caller is
					// never left waiting.
					databases = GetDatabaseNames(
						_serverName, _authenticationMode, _username, _password, cancellationToken);
				}
				catch (Exception)
				{
				}
				finally
				{
					// Cancelled requests report nothing.
					if (_callback != null && !cancellationToken.IsCancellationRequested)
					{
						if (_invoker != null)
						{
							var control = _invoker as Control;
							// Results are dropped if the control has no handle or is disposed,
							// since BeginInvoke would fail there.
							if (control != null && control.IsHandleCreated && !control.IsDisposed)
								_invoker.BeginInvoke(_callback, new object[] { databases });
						}
						else
						{
							// Without an invoker the callback runs on the pool thread.
							_callback(databases);
						}
					}
				}
			}
		}

		private sealed class GetServerNamesAsyncHandler
		{
			private readonly WaitCallback _callback;
			private readonly ISynchronizeInvoke _invoker;

			internal GetServerNamesAsyncHandler(WaitCallback callback, ISynchronizeInvoke invoker)
			{
				// Null is rejected here, so the null test below never fails for this handler.
				_callback = callback ?? throw new ArgumentNullException("callback");
				_invoker = invoker;
			}

			internal void DoWorkCallback(object userObject)
			{
				var cancellationToken = (CancellationToken)userObject;
				string[] servers = { };

				try
				{
					servers = GetServerNames(cancellationToken);
				}
				catch (Exception)
				{
				}
				finally
				{
					if (_callback != null && !cancellationToken.IsCancellationRequested)
					{
						if (_invoker != null)
						{
							var control = _invoker as Control;
							if (control != null && control.IsHandleCreated && !control.IsDisposed)
								_invoker.BeginInvoke(_callback, new object[] { servers });
						}
						else
						{
							_callback(servers);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Synchronously get database name list for a given SQL Server instance.
		/// </summary>
		/// <param name="serverName">The Store_Server to browse.</param>
		/// <param name="authenticationMode">Authentication mode to use.</param>
		/// <param name="username">The Store_Username for the selected authentication mode.</param>
		/// <param name="password">The password for the selected authentication mode.</param>
		/// <returns>Returns an array of the retrieved database names.</returns>
		public static string[] GetDatabaseNames(
			string serverName,
			AuthenticationMode authenticationMode,
			string username,
			string password)
		{
			return GetDatabaseNames(serverName, authenticationMode, username, password, CancellationToken.None);
		}

		/// <summary>
		/// Synchronously get database name list for a given SQL Server instance.
		/// </summary>
		/// <param name="serverName">The Store_Server to browse.</param>
		/// <param name="authenticationMode">Authentication mode to use.</param>
		/// <param name="username">The Store_Username for the selected authentication mode.</param>
		/// <param name="password">The password for the selected authentication mode.</param>
		/// <returns>Returns an array of the retrieved database names.</returns>
		public static string[] GetDatabaseNames(
			string serverName,
			AuthenticationMode authenticationMode,
			string username,
			string password, CancellationToken cancellationToken)
		{
			// EscapeOdbcValue keeps a server name containing ';' or braces from splitting the
			// connection string.
			string connectionString = $"DRIVER={{SQL Server}};SERVER={EscapeOdbcValue(serverName)};";
			switch (authenticationMode)
			{
				// case of windows integrated security during firstReport configuration... 
				case AuthenticationMode.TrustedAuthentication:
					// Integrated security bypasses ODBC browsing and queries sp_databases over
					// SqlClient; this path ignores the cancellation token and throws on connection
					// failure.
					return GetDatabaseListTrustedConnectHack(serverName);

				case AuthenticationMode.UserPassword:
					connectionString += string.Format(CultureInfo.InvariantCulture, "UID={0}; PWD={1}", EscapeOdbcValue(username), EscapeOdbcValue(password));
					break;
			}

			string connectResults = SqlBrowseConnectHelper(connectionString, cancellationToken);
			return GetOdbcAttributeValueList(connectResults, OdbcConnectAttribute.Databases);
		}

		/// <summary>
		/// Quotes an ODBC connection string value that holds separator or brace characters.
		/// </summary>
		private static string EscapeOdbcValue(string value)
		{
			// Values without ';', '{' or '}' are passed unchanged; others are wrapped in braces
			// with '}' doubled, e.g. a;b}c becomes {a;b}}c}.
			if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ';', '{', '}' }) < 0)
				return value;
			return "{" + value.Replace("}", "}}") + "}";
		}
		
		/// <summary>
		/// Async version of GetDatabaseNames()
		/// </summary>
		public static void GetDatabaseNamesAsync(
			string serverName,
			AuthenticationMode authenticationMode,
			string username,
			string password,
			WaitCallback callback,
			ISynchronizeInvoke invoker, CancellationToken cancellationToken)
		{
			ThreadPool.QueueUserWorkItem(new GetDatabaseNamesAsyncHandler(serverName, authenticationMode, username,
				password, callback, invoker).DoWorkCallback, cancellationToken);
		}

		/// <summary>
		/// Synchronously get a list of SQL server names
		/// </summary>
		public static string[] GetServerNames(CancellationToken cancellationToken)
		{
			// With only the driver given, the browse response lists available servers.
			const string connectionString = "DRIVER={SQL Server};";
			string connectResults = SqlBrowseConnectHelper(connectionString, cancellationToken);
			return GetOdbcAttributeValueList(connectResults, OdbcConnectAttribute.Servers);
		}

		/// <summary>
		/// Async version of GetServerNames()
		/// </summary>
		public static void GetServerNamesAsync(WaitCallback callback, ISynchronizeInvoke invoker, CancellationToken cancellationToken)
		{
			ThreadPool.QueueUserWorkItem(new GetServerNamesAsyncHandler(callback, invoker).DoWorkCallback, cancellationToken);
		}

		/// <summary>
		/// Workaround for Bug Id 114811 
		/// Like we did in the connection string, we will no longer use the OLEDB driver
		/// for trusted connections because of lack of stability.
		/// </summary>
		/// <param name="sqlServer">Server name to conenct to.</param>
		/// <returns>Array of the database names retrieved.</returns>
		private static string[] GetDatabaseListTrustedConnectHack(string sqlServer)
		{
			// Connects to master because sp_databases must run in a database that always exists.
			ArrayList databases = new ArrayList();
			var connectionStringBuilder = new SqlConnectionStringBuilder
			{
				DataSource = sqlServer ?? string.Empty,
				InitialCatalog = "master",
				IntegratedSecurity = true
			};
			using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
			{
				conn.Open();

				SqlCommand command = conn.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "sp_databases";
				using (IDataReader r = command.ExecuteReader())
					while (r.Read())
						databases.Add(r["DATABASE_NAME"]);
			}
			return (string[])databases.ToArray(typeof(string));
		}

		/// <summary>
		/// Helper method to invoke SQLBrowseConnect, which is the central method in this set of
		/// iterative techniques to browse SQL servers.
		/// </summary>
		/// <param name="connectionString">Proper formatted SQL connection string.</param>
		private static string SqlBrowseConnectHelper(string connectionString, CancellationToken cancellationToken)
		{
			IntPtr handleEnvironment = IntPtr.Zero;
			IntPtr handleConnection = IntPtr.Zero;

			// The driver writes the response here; 2048 characters is the cap passed to the call,
			// so longer lists are cut off.
			StringBuilder outString = new StringBuilder(2048);

			try
			{
				handleEnvironment = NativeMethods_Odbc32.CreateEnvironmentHandle(
					NativeMethods_Odbc32.EnvAttributeOdbcVersion.SQL_OV_ODBC3);

				if (cancellationToken.IsCancellationRequested)
					return string.Empty;

				if (handleEnvironment == IntPtr.Zero)
				{
					// Couldn't create environment to communicate with ODBC API
					return string.Empty;
				}

                NativeMethods_Odbc32.SqlResultCode rc = NativeMethods_Odbc32.SQLAllocHandle(
                    NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC,
                    handleEnvironment,
                    out handleConnection);

				if (cancellationToken.IsCancellationRequested)
					return string.Empty;

                if (!NativeMethods_Odbc32.Succeeded(rc))
				{
					string err;
					NativeMethods_Odbc32.GetErrorMessageForHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_ENV,
																  handleEnvironment,
																  cancellationToken,
																  out err);
					
                    return string.Empty;
                }

                rc = NativeMethods_Odbc32.SQLBrowseConnect(
                    handleConnection,
                    connectionString,                    
                    (ushort)connectionString.Length,
                    outString,
                    (ushort)outString.Capacity,
                    out var stringLength);

				if (cancellationToken.IsCancellationRequested)
					return string.Empty;

				// for connection string in the 18167-350xx, intial response will be SQL_NEED_DATA
                if (rc != NativeMethods_Odbc32.SqlResultCode.SQL_NEED_DATA)
                {
					return string.Empty;
                }

				// check for other errors here....
				// Temp. fix for some db connections... 
				// 01000 standard app error token
				string logerr;
				NativeMethods_Odbc32.GetErrorMessageForHandle(
					NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC,
					handleConnection,
					cancellationToken,
					out logerr);
				
				// SQLSTATE 01000 is a general warning and is accepted; any other state means the
				// result is discarded.
				if (!string.IsNullOrEmpty(logerr) && logerr != "01000")
				{
					return string.Empty;
				}

				return outString.ToString();
			}
			catch (Exception)
			{
				return string.Empty;
			}
			finally
			{
				// Free handles
				// Must deallocate connection handle
				NativeMethods_Odbc32.FreeConnectionHandleSafely(handleConnection);
				NativeMethods_Odbc32.FreeEnvironmentHandleSafely(handleEnvironment);
			}
		}

		/// <summary>
		/// Transforms retrieved data from browse connect using the given attribute.
		/// </summary>
		/// <param name="connectResults">SQLBrowseConnect results.</param>
		/// <param name="attribute">Desired attribute type {Server, Databases}.</param>
		/// <returns>Array of strings of the desired attribute values.</returns>
		private static string[] GetOdbcAttributeValueList(string connectResults, OdbcConnectAttribute attribute)
		{
			int iBraceOpen = connectResults.IndexOf('{') + 1;
			if (iBraceOpen >= 0)
			{
				int iBraceClose = connectResults.IndexOf('}', iBraceOpen);
				if ((iBraceClose - iBraceOpen) > 0)
				{
					return (connectResults.Substring(iBraceOpen, iBraceClose - iBraceOpen)).Split(',');
				}
			}
			return new string[] { };
		}
	}
}
