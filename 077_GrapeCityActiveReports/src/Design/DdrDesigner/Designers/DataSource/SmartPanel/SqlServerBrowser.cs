/*
 * Lists SQL Server instances and the databases on one of them, for a data source panel. Server
 * names and password-based database lists come from an ODBC SQLBrowseConnect call against the
 * "{SQL Server}" driver, and the code parses the first brace-delimited value list out of its
 * output connection string. Trusted-authentication database lists instead run sp_databases through
 * SqlClient. Each list has a synchronous method and an Async variant, which queues a handler
 * object on the thread pool with the CancellationToken as work item state, turns failures into an
 * empty array and hands the result to a WaitCallback. Native handles are created and released
 * inside a single browse call, so calls share no state.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;



namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal static class SqlServerBrowser
	{
		#region Authentication



		/// <summary>
		/// Chooses how GetDatabaseNames logs in: the current Windows identity through SqlClient, or
		/// the given user name and password appended to the ODBC browse string.
		/// </summary>
		internal enum AuthenticationMode
		{
			TrustedAuthentication = 0,
			UserPassword,
		}

		#endregion

		#region ODBC



		/// <summary>
		/// Names the list that GetOdbcAttributeValueList is asked to extract from a browse result
		/// string.
		/// </summary>
		private enum OdbcConnectAttribute
		{
			Servers = 0,
			Databases
		}

		#endregion

		#region Database List



		public static string[] GetDatabaseNames(string serverName, AuthenticationMode authenticationMode, string username, string password)
		{
			return GetDatabaseNames(serverName, authenticationMode, username, password, CancellationToken.None);
		}



		/// <summary>
		/// TrustedAuthentication returns early, so neither the browse string nor the token is used
		/// on that path, and SqlClient exceptions reach the caller. UserPassword appends UID and
		/// PWD to the driver and server keywords and browses over ODBC, where any failure yields an
		/// empty array.
		/// </summary>
		public static string[] GetDatabaseNames(string serverName, AuthenticationMode authenticationMode, string username, string password, CancellationToken cancellationToken)
		{
			string browseString = "DRIVER={SQL Server};SERVER=" + serverName + ";";
			switch (authenticationMode)
			{
				case AuthenticationMode.TrustedAuthentication:
					return GetDatabaseListTrustedConnectHack(serverName);
				case AuthenticationMode.UserPassword:
					browseString += string.Format(System.Globalization.CultureInfo.InvariantCulture, "UID={0}; PWD={1}", username, password);
					break;
			}

			var result = SqlBrowseConnectHelper(browseString, cancellationToken);
			return GetOdbcAttributeValueList(result, SqlServerBrowser.OdbcConnectAttribute.Databases);
		}



		/// <summary>
		/// Returns at once; the list arrives later through callback, or not at all if the token is
		/// cancelled before the work finishes.
		/// </summary>
		public static void GetDatabaseNamesAsync(string serverName, AuthenticationMode authenticationMode, string username, string password, WaitCallback callback, ISynchronizeInvoke invoker, CancellationToken cancellationToken)
		{
			ThreadPool.QueueUserWorkItem(new GetDatabaseNamesAsyncHandler(serverName, authenticationMode, username, password, callback, invoker).DoWorkCallback, cancellationToken);
		}



		/// <summary>
		/// Holds the arguments for one queued database lookup; a null callback is accepted and just
		/// means no result is delivered.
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



			/// <summary>
			/// Runs on a pool thread; state must be the boxed CancellationToken queued by
			/// GetDatabaseNamesAsync, or the cast throws. Any exception leaves the list empty, so
			/// failures reach the callback as an empty array.
			/// </summary>
			internal void DoWorkCallback(object state)
			{
				var cancellationToken = (CancellationToken)state;
				string[] databaseList = new string[0];
				try
				{
					databaseList = GetDatabaseNames(_serverName, _authenticationMode, _username, _password, cancellationToken);
				}
				catch (Exception)
				{
				}
				finally
				{
					if (_callback != null && !cancellationToken.IsCancellationRequested)
					{
						// With an invoker, the result is posted asynchronously only when the
						// invoker is a Control whose handle exists and is not disposed; any other
						// invoker, or a closed form, drops it. Without an invoker the callback
						// runs on this pool thread.
						if (_invoker != null)
						{
							System.Windows.Forms.Control control = _invoker as System.Windows.Forms.Control;

							if (control != null && control.IsHandleCreated && !control.IsDisposed)
							{
								_invoker.BeginInvoke(_callback, new object[] { databaseList });
							}
						}
						else
						{
							_callback.Invoke(databaseList);
						}
					}
				}
			}
		}



		/// <summary>
		/// Opens the master database with integrated security and collects the DATABASE_NAME column
		/// of each sp_databases row; connection or command errors throw to the caller.
		/// </summary>
		private static string[] GetDatabaseListTrustedConnectHack(string serverName)
		{
			var databaseList = new System.Collections.ArrayList();
			using (var sqlConnection = new System.Data.SqlClient.SqlConnection("SERVER=" + serverName + ";DATABASE=master;Integrated Security=SSPI"))
			{
				sqlConnection.Open();
				var sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandText = "sp_databases";
				using (var sqlDataReader = sqlCommand.ExecuteReader())
				{
					while (sqlDataReader.Read())
					{
						databaseList.Add(sqlDataReader["DATABASE_NAME"]);
					}
				}
			}
			return (string[])databaseList.ToArray(typeof(string));
		}

		#endregion

		#region Server List



		/// <summary>
		/// Browsing with only the driver keyword makes the driver ask for the SERVER attribute and
		/// list its candidate values, which the Servers parse picks up.
		/// </summary>
		public static string[] GetServerNames(CancellationToken cancellationToken)
		{
			string result = SqlBrowseConnectHelper("DRIVER={SQL Server};", cancellationToken);
			return GetOdbcAttributeValueList(result, SqlServerBrowser.OdbcConnectAttribute.Servers);
		}



		public static void GetServerNamesAsync(WaitCallback callback, ISynchronizeInvoke invoker, CancellationToken cancellationToken)
		{
			ThreadPool.QueueUserWorkItem(new GetServerNamesAsyncHandler(callback, invoker).DoWorkCallback, cancellationToken);
		}



		private sealed class GetServerNamesAsyncHandler
		{
			private readonly WaitCallback _callback;
			private readonly ISynchronizeInvoke _invoker;



			/// <summary>
			/// Unlike the database handler, this one rejects a null callback at construction,
			/// before anything is queued.
			/// </summary>
			internal GetServerNamesAsyncHandler(WaitCallback callback, ISynchronizeInvoke invoker)
			{
				if (callback == null)
				{
					throw new ArgumentNullException("callback");
				}
				_callback = callback;
				_invoker = invoker;
			}



			internal void DoWorkCallback(object state)
			{
				var cancellationToken = (CancellationToken)state;
				string[] serverList = new string[0];
				try
				{
					serverList = GetServerNames(cancellationToken);
				}
				catch (Exception)
				{
				}
				finally
				{
					// Same delivery rules as the database handler: nothing after cancellation,
					// posted only to a live control, run inline when there is no invoker.
					if (_callback != null && !cancellationToken.IsCancellationRequested)
					{
						if (_invoker != null)
						{
							System.Windows.Forms.Control control = _invoker as System.Windows.Forms.Control;

							if (control != null && control.IsHandleCreated && !control.IsDisposed)
							{
								_invoker.BeginInvoke(_callback, new object[] { serverList });
							}
						}
						else
						{
							_callback.Invoke(serverList);
						}
					}
				}
			}
		}

		#endregion

		#region ODBC Utils

		#region Constants



		// ReSharper disable InconsistentNaming
		private static class NativeMethods_Odbc32
		{
			// ReSharper disable MemberCanBePrivate.Local
			internal enum EnvAttribute : ushort
			{
				SQL_ATTR_ODBC_VERSION = 200,
				SQL_ATTR_CONNECTION_POOLING = 201,
				SQL_ATTR_CP_MATCH = 202,
			}



			internal enum EnvAttributeOdbcVersion : uint
			{
				SQL_OV_ODBC2 = 2,
				SQL_OV_ODBC3 = 3
			}



			internal enum HandleTypeIdentifier : short
			{
				SQL_HANDLE_ENV = 1,
				SQL_HANDLE_DBC = 2,
				SQL_HANDLE_STMT = 3,
				SQL_HANDLE_DESC = 4,
			}



			internal enum SqlResultCode : short
			{
				SQL_SUCCESS = 0,
				SQL_SUCCESS_WITH_INFO = 1,
				SQL_NO_DATA = 100,
				SQL_ERROR = -1,
				SQL_INVALID_HANDLE = -2,
				SQL_STILL_EXECUTING = 2,
				SQL_NEED_DATA = 99,
			}

			// ReSharper restore MemberCanBePrivate.Local
			#endregion



			#region SQLAllocHandle
			[System.Runtime.InteropServices.DllImport("odbc32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
			internal static extern SqlResultCode SQLAllocHandle(HandleTypeIdentifier handleType, IntPtr inputHandle, out IntPtr outputHandle);
			#endregion



			#region SQLSetEnvAttr
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			internal static extern SqlResultCode SQLSetEnvAttr(IntPtr envHandle, EnvAttribute attribute, IntPtr value, int stringLength);
			#endregion



			#region SQLBrowseConnect
			[System.Runtime.InteropServices.DllImport("odbc32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
			internal static extern SqlResultCode SQLBrowseConnect(IntPtr hconn, string stringIn, ushort stringInLen, System.Text.StringBuilder out_connect_string, ushort buf_len, out ushort cbActualOutput);
			#endregion



			#region SQLDisconnect
			[System.Runtime.InteropServices.DllImport("odbc32.dll")]
			private static extern SqlResultCode SQLDisconnect(IntPtr handle);
			#endregion



			#region SQLFreeHandle
			[System.Runtime.InteropServices.DllImport("odbc32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
			private static extern SqlResultCode SQLFreeHandle(HandleTypeIdentifier handleType, IntPtr connHandle);
			#endregion



			#region SQLGetDiagRec
			[System.Runtime.InteropServices.DllImport("odbc32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
			private static extern SqlResultCode SQLGetDiagRec(HandleTypeIdentifier handleType, IntPtr handle, short index, System.Text.StringBuilder sqlState, out int nativeError, System.Text.StringBuilder messageText, short bufferSize, out short textLength);
			#endregion



			#region Utils
			/// <summary>
			/// Only 0 and 1 count as success, so SQL_NEED_DATA (99) and SQL_NO_DATA (100) are
			/// treated as failures here.
			/// </summary>
			internal static bool Succeeded(SqlResultCode odbcResult)
			{
				// not using the SQL_SUCCEEDED read the remarks in http://msdn.microsoft.com/en-us/library/ms713736.aspx
				// for (short)0 ahhhhh c runtime rule of zero sometimes comes back to haunt your;-)
				return ((short)odbcResult == (short)0 || odbcResult == SqlResultCode.SQL_SUCCESS_WITH_INFO);
			}



			/// <summary>
			/// Returns IntPtr.Zero on any failure and frees a handle that was allocated but could
			/// not take the requested version, so callers test for Zero instead of catching.
			/// </summary>
			internal static IntPtr CreateEnvironmentHandle(EnvAttributeOdbcVersion odbcVersion)
			{
				IntPtr envHandle = IntPtr.Zero;
				try
				{
					if (!NativeMethods_Odbc32.Succeeded(NativeMethods_Odbc32.SQLAllocHandle(HandleTypeIdentifier.SQL_HANDLE_ENV, IntPtr.Zero, out envHandle)))
					{
						envHandle = IntPtr.Zero;
						return envHandle;
					}

					// The ODBC version is an integer attribute, so it is passed as the pointer
					// value itself with length 0, not as a pointer to memory.
					IntPtr versionIntPtr = new IntPtr((uint)odbcVersion);
					if (!NativeMethods_Odbc32.Succeeded(NativeMethods_Odbc32.SQLSetEnvAttr(envHandle, EnvAttribute.SQL_ATTR_ODBC_VERSION, versionIntPtr, 0)))
					{
						NativeMethods_Odbc32.FreeEnvironmentHandleSafely(envHandle);
						envHandle = IntPtr.Zero;
						return envHandle;
					}
				}
				catch (Exception)
				{
					NativeMethods_Odbc32.FreeEnvironmentHandleSafely(envHandle);
					return IntPtr.Zero;
				}
				return envHandle;
			}


			/// <summary>
			/// Reads only the first diagnostic record. odbcErrorCode receives its SQLSTATE, or an
			/// empty string if the call throws, and the message text is returned only when the call
			/// succeeded or cancellation was requested.
			/// </summary>
			internal static string GetErrorMessageForHandle(HandleTypeIdentifier handleType, IntPtr handle, CancellationToken cancellationToken, out string odbcErrorCode)
			{
				try
				{
					System.Text.StringBuilder odbcErrorCodeStringBuilder = new System.Text.StringBuilder(128);
					const short ODBC_ERROR_INFO = 1;
					int nativeErrorCode;
					System.Text.StringBuilder messageStringBuilder = new System.Text.StringBuilder(1024);
					short textLengthReceived;
					NativeMethods_Odbc32.SqlResultCode odbcResult = NativeMethods_Odbc32.SQLGetDiagRec(handleType, handle, ODBC_ERROR_INFO, odbcErrorCodeStringBuilder, out nativeErrorCode, messageStringBuilder, (short)messageStringBuilder.Capacity, out textLengthReceived);
					odbcErrorCode = odbcErrorCodeStringBuilder.ToString();
					if (NativeMethods_Odbc32.Succeeded(odbcResult) || cancellationToken.IsCancellationRequested)
					{
						return messageStringBuilder.ToString();
					}
					return string.Empty;
				}
				catch (Exception)
				{
					odbcErrorCode = string.Empty;
					return string.Empty;
				}
			}



			internal static void FreeEnvironmentHandleSafely(IntPtr handle)
			{
				try
				{
					if (handle != IntPtr.Zero)
					{
						NativeMethods_Odbc32.SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_ENV, handle);
					}
				}
				catch (Exception)
				{
				}
			}



			/// <summary>
			/// An ODBC connection has to be disconnected before its handle can be freed; errors are
			/// swallowed so cleanup in a finally block never throws.
			/// </summary>
			internal static void FreeConnectionHandleSafely(IntPtr handle)
			{
				try
				{
					if (handle != IntPtr.Zero)
					{
						NativeMethods_Odbc32.SQLDisconnect(handle);
						NativeMethods_Odbc32.SQLFreeHandle(HandleTypeIdentifier.SQL_HANDLE_DBC, handle);
					}
				}
				catch (Exception)
				{
				}
			}
			#endregion

		}
		// ReSharper restore InconsistentNaming



		private static string SqlBrowseConnectHelper(string browseString, CancellationToken cancellationToken)
		{
			// Returns the output connection string only when every step succeeds and the browse
			// reports SQL_NEED_DATA. Cancellation seen after any native call, any other result or
			// an exception gives an empty string, and both handles are released in finally.
			IntPtr envHandle = IntPtr.Zero;
			IntPtr connHandle = IntPtr.Zero;
			// Its Capacity of 2048 characters is passed as the output buffer length, which bounds
			// the browse result.
			System.Text.StringBuilder outString = new System.Text.StringBuilder(2048);
			try
			{
				envHandle = NativeMethods_Odbc32.CreateEnvironmentHandle(NativeMethods_Odbc32.EnvAttributeOdbcVersion.SQL_OV_ODBC3);
				if (cancellationToken.IsCancellationRequested)
				{
					return string.Empty;
				}

				if (envHandle == IntPtr.Zero)
				{
					return string.Empty;
				}

				NativeMethods_Odbc32.SqlResultCode odbcResult = NativeMethods_Odbc32.SQLAllocHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC, envHandle, out connHandle);
				if (cancellationToken.IsCancellationRequested)
				{
					return string.Empty;
				}

				if (!NativeMethods_Odbc32.Succeeded(odbcResult))
				{
					string odbcErrorCode;
					NativeMethods_Odbc32.GetErrorMessageForHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_ENV, envHandle, cancellationToken, out odbcErrorCode);
					return string.Empty;
				}

				ushort charCountForBrowseResult;
				odbcResult = NativeMethods_Odbc32.SQLBrowseConnect(connHandle, browseString, (ushort)browseString.Length, outString, (ushort)outString.Capacity, out charCountForBrowseResult);
				if (cancellationToken.IsCancellationRequested)
				{
					return string.Empty;
				}

				// SQL_SUCCESS means the browse connected fully without listing choices, and error
				// codes carry no list, so only SQL_NEED_DATA goes on.
				if (odbcResult != NativeMethods_Odbc32.SqlResultCode.SQL_NEED_DATA)
				{
					return string.Empty;
				}

				string odbcErrorCodBrowseConnect;
				NativeMethods_Odbc32.GetErrorMessageForHandle(NativeMethods_Odbc32.HandleTypeIdentifier.SQL_HANDLE_DBC, connHandle, cancellationToken, out odbcErrorCodBrowseConnect);

				const string ODBC_ERROR_CODE_OPTIONAL_ACTION_FAILED = "01000";
				// A diagnostic whose SQLSTATE differs from ODBC_ERROR_CODE_OPTIONAL_ACTION_FAILED
				// rejects the result; an empty code, when no record was read, lets it through.
				if (!String.IsNullOrEmpty(odbcErrorCodBrowseConnect) && odbcErrorCodBrowseConnect != ODBC_ERROR_CODE_OPTIONAL_ACTION_FAILED)
				{
					return string.Empty;
				}

				return outString.ToString();
			}
			catch (Exception)
			{
			}
			finally
			{
				NativeMethods_Odbc32.FreeEnvironmentHandleSafely(envHandle);
				NativeMethods_Odbc32.FreeConnectionHandleSafely(connHandle);
			}
			return string.Empty;
		}

		#endregion



		#region Utils

		private static string[] GetOdbcAttributeValueList(string result, OdbcConnectAttribute odbcBrowseControlUse)
		{
			// Takes the text between the first '{' and the next '}' and splits it on commas. For
			// example, "SERVER:Server={A,B};" has '{' at 14, so start is 15, '}' is at 18, range
			// is 3 and the result is ["A","B"]. Without a '{', start becomes 0; without a later
			// '}', range is negative and an empty array is returned.
			int start = result.IndexOf('{') + 1;
			if (start >= 0)
			{
				int end = result.IndexOf('}', start);
				int range = end - start;
				if (range > 0)
				{
					string cleanedResult = result.Substring(start, range);
					return cleanedResult.Split(',');
				}
			}
			return new string[0];
		}
		#endregion
	}
}
