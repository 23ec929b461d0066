/*
 * Starts an Access application through COM by its ProgID and opens a database file in it. Through
 * nested wrappers it lists report names, opens a report in design view through DoCmd, and closes
 * the report again. It can also export a report's layout as XML. Each nested wrapper is a
 * ComWrapper that is disposed immediately after use, so each intermediate COM reference is
 * released. Disposing the application closes the database before the COM object itself is
 * released.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Imports.Access.AccessWrapper;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class AccessApplication : ComWrapper, IReportProvider
	{
		/// <summary>
		/// The standard COM error code that Type.GetTypeFromProgID reports when the class string is
		/// not registered. Here it is treated as meaning that Access is not installed.
		/// </summary>
		private const int CO_E_CLASSSTRING = (unchecked((int)0x800401F3));
		private const string ACCESS_APPLICATION_PROGID = "Access.Application";
		private const int AcExportReport = 3;
		/// <summary>
		/// Set only after OpenCurrentDatabase succeeds, so CloseDatabase calls CloseCurrentDatabase
		/// at most once and never for a database that failed to open.
		/// </summary>
		private bool DBOpened;

		#region Constructors

		private AccessApplication(object comObject) : base(comObject)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resolves the type, creates the instance and then opens the database. A COMException
		/// during creation becomes a ProgID error, and any other exception becomes a generic error.
		/// </summary>
		public static AccessApplication OpenDatabase(FileInfo databaseFile)
		{
			if (databaseFile == null)
				throw new AccessWrapperException(Strings.NoDatabaseFileException);
			Type accessClassType = GetAccessClassType();
			object reference;
			try
			{
				reference = Activator.CreateInstance(accessClassType);
			}
			catch (COMException e)
			{
				throw new AccessWrapperException(
					string.Format(CultureInfo.InvariantCulture,
					Strings.ProgIDInvalidTypeException,
					ACCESS_APPLICATION_PROGID),
					e);
			}
			catch (Exception e)
			{
				throw new AccessWrapperException(Strings.UnknownErrorException, e);
			}
			var result = new AccessApplication(reference);
			result.OpenDatabaseInstance(databaseFile);
			return result;
		}

		private static Type GetAccessClassType()
		{
			try
			{
				// Passing true makes an unregistered ProgID throw a COMException instead of
				// returning null.
				return Type.GetTypeFromProgID(ACCESS_APPLICATION_PROGID, true);
			}
			catch (COMException e)
			{
				if (e.ErrorCode == CO_E_CLASSSTRING)
				{
					throw new AccessWrapperException(
						Strings.AccessNotInstalledException,
						e);
				}
				throw new AccessWrapperException(
					string.Format(CultureInfo.InvariantCulture,
					Strings.AccessObjectNotCreatableException,
					ACCESS_APPLICATION_PROGID),
					e);
			}
		}

		private void OpenDatabaseInstance(FileInfo databaseFile)
		{
			try
			{
				// Passes the file's full path and false as the two arguments of
				// OpenCurrentDatabase.
				AccessReflection.CallMethod(UnmanagedObject, "OpenCurrentDatabase", new object[] { databaseFile.FullName, false });
				DBOpened = true;
			}
			catch (AccessWrapperException ex)
			{
				DBOpened = false;
				throw new AccessWrapperException(
					string.Format(CultureInfo.InvariantCulture,
						Strings.DatabaseNotOpenException,
						databaseFile.FullName),
					ex);
			}
		}

		private void CloseDatabase()
		{
			if (!DBOpened)
				return;
			// The flag is cleared before the call, so a close that throws is not retried on a
			// later dispose.
			DBOpened = false;
			AccessReflection.CallMethod(UnmanagedObject, "CloseCurrentDatabase", null);
		}

		protected override void Dispose(bool disposing)
		{
			// The database must be closed first, because base.Dispose releases the COM object and
			// sets UnmanagedObject to null.
			CloseDatabase();
			base.Dispose(disposing);
		}

		public string[] GetReportList()
		{
			// The project wrapper is released after the name array has been built; the array
			// itself has no COM references.
			using (var currentProject = this.GetCurrentProject())
			{
				return currentProject.ReportNames;
			}
		}

		public void ExportXml(string reportName, DirectoryInfo tempDirectory)
		{
			// Writes the layout to reportLayout.xml inside tempDirectory and passes the directory
			// itself as a further argument. Null is passed in the other positions.
			AccessReflection.CallMethod(UnmanagedObject, "ExportXML", new object[]{
				AcExportReport,
				reportName,
				null,
				null,
				tempDirectory.FullName + "\\reportLayout.xml",
				tempDirectory.FullName,
				null,
				null,
				null,
				null});
		}

		public IReport OpenReport(string reportName)
		{
			using (var docCmd = this.GetDoCmd())
			{
				// The report must be open in Access before it can be fetched from the Reports
				// collection by name.
				docCmd.OpenReport(reportName);
			}
			object reports = null;
			try
			{
				reports = AccessReflection.GetProperty(UnmanagedObject, "Reports");
				object report = AccessReflection.GetProperty(reports, "Item", new object[] { reportName });
				// The Report takes ownership of the report's COM object; disposing the Report
				// closes the report through CloseReport.
				return new Report(this, report, reportName);
			}
			finally
			{
				// Only the Reports collection is released here; the item returned from it stays
				// alive inside the Report.
				if (reports != null)
					Marshal.ReleaseComObject(reports);
			}
		}

		public void CloseReport(string reportName)
		{
			try 
			{
				using (var docCmd = this.GetDoCmd())
				{
					docCmd.CloseReport(reportName);
				}
			}
			catch (AccessWrapperException ex)
			{
				throw new AccessWrapperException(
					string.Format(CultureInfo.InvariantCulture,
						Strings.CloseReportError,
						reportName),
					ex);
			}
		}

		#endregion

		private DoCmdWrapper GetDoCmd()
		{
			return DoCmdWrapper.Create(this);
		}

		private ProjectWrapper GetCurrentProject()
		{
			return ProjectWrapper.Create(this);
		}

		/// <summary>
		/// Returns false when the ProgID is unregistered or cannot be looked up. Other lookup failures are rethrown.
		/// </summary>
		public static bool IsAccessInstalled()
		{
			try
			{
				GetAccessClassType();
				return true;
			}
			catch (AccessWrapperException e)
			{
				var innerException = e.InnerException as COMException;
				if (innerException != null && innerException.ErrorCode == CO_E_CLASSSTRING)
				{
					return false;
				}
				throw;
			}
			catch (NotImplementedException)
			{
				// A runtime without COM activation (Mono) has no ProgID lookup, so no Access.
				return false;
			}
		}

		private sealed class DoCmdWrapper : ComWrapper
		{
			private const int AcViewDesign = 1;
			private const int AcReport = 3;
			private const int AcSaveNo = 2;
			/// <summary>
			/// Built from the runtime type name of the application's COM object plus ".DoCmd", and
			/// passed as the first argument to AccessReflection.CallMethod.
			/// </summary>
			private readonly string _locationForInvokeHelper;

			private DoCmdWrapper(string locationForInvokeHelper, object comObject)
				: base(comObject)
			{
				_locationForInvokeHelper = locationForInvokeHelper;
			}

			internal static DoCmdWrapper Create(AccessApplication instance)
			{
				object doCmdInstance = AccessReflection.GetProperty(instance.UnmanagedObject, "DoCmd");
				return new DoCmdWrapper(instance.UnmanagedObject.GetType().FullName + ".DoCmd", doCmdInstance);
			}

			public void OpenReport(string reportName)
			{
				AccessReflection.CallMethod(_locationForInvokeHelper, UnmanagedObject, "OpenReport", new object[] { reportName, AcViewDesign });
			}

			public void CloseReport(string reportName)
			{
				// Passes the object type, the report name and the save option to DoCmd's Close
				// method.
				AccessReflection.CallMethod(_locationForInvokeHelper, UnmanagedObject, "Close", new object[] { AcReport, reportName, AcSaveNo });
			}
		}

		private sealed class ProjectWrapper : ComWrapper
		{
			private ProjectWrapper(object comObject)
				: base(comObject)
			{
			}

			internal static ProjectWrapper Create(AccessApplication instance)
			{
				return new ProjectWrapper(AccessReflection.GetProperty(instance.UnmanagedObject, "CurrentProject"));
			}

			public string[] ReportNames
			{
				get
				{
					using (var allReportsCollection = GetAllReports())
					{
						return allReportsCollection.ReportNames;
					}
				}
			}

			private ReportCollection GetAllReports()
			{
				return ReportCollection.Create(this);
			}

			internal sealed class ReportCollection : ComWrapper
			{
				private ReportCollection(object comObject)
					: base(comObject)
				{
				}

				internal static ReportCollection Create(ProjectWrapper instance)
				{
					return new ReportCollection(AccessReflection.GetProperty(instance.UnmanagedObject, "AllReports"));
				}

				private int ReportsCount
				{
					get
					{
						return (int)AccessReflection.GetProperty(this.UnmanagedObject, "Count");
					}
				}

				public string[] ReportNames
				{
					get
					{
						// Count is read once. With a count of 3, items 0, 1 and 2 are each
						// fetched, their Name is read, and each item is released before the next
						// one is fetched.
						int reportsCount = ReportsCount;
						var ret = new string[reportsCount];
						for (int i = 0; i < reportsCount; i++)
						{
							using (var report = this.GetAllReportsItem(i))
							{
								ret[i] = report.Name;
							}
						}
						return ret;
					}
				}

				private ReportItem2 GetAllReportsItem(int index)
				{
					return ReportItem2.Create(this, index);
                }


				internal sealed class ReportItem2 : ComWrapper
				{
					private ReportItem2(object comObject)
						: base(comObject)
					{
					}

					internal static ReportItem2 Create(ReportCollection instance, int index)
					{
						return new ReportItem2(AccessReflection.GetProperty(instance.UnmanagedObject, "Item", new object[] { index }));
					}

					public string Name
					{
						get
						{
							return (string)AccessReflection.GetProperty(this.UnmanagedObject, "Name");
						}
					}
				}
			}
		}
			
	}
}
