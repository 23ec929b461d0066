/*
 * Loads the column list of a CSV data source off the UI thread. The constructor reads the
 * connection string from the given object and keeps the resource locator. ThreadProc later opens a
 * new CsvDataSource with that connection string and stores its columns in Header.
 */
#region Imports

using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

#endregion

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class CsvHeaderLoader : WorkerBase
    {
        public string _connectionString;
        private ResourceLocator _resourceLocator;

        public CsvHeaderLoader(object o, ResourceLocator resourceLocator, Control control)
            : base(control)
        {
            CsvDataSource source2 = null;
            _connectionString = PropertyReader.GetPropertyValue<CsvDataSource, string>(o, _ => source2.ConnectionString);
            this._resourceLocator = resourceLocator;
        }

        public override void ThreadProc()
        {
            try
            {
                using CsvDataSource ds = new CsvDataSource();
                ds.ConnectionString = this._connectionString;
                // Moves the source to its first record, passing the stored locator, before its
                // columns are read.
                ds.MoveFirst(_resourceLocator);
                Header = ds.GetColumns();
            }
            catch (Exception e)
            {
                // A failure is recorded rather than thrown, and Header is then not assigned by
                // this method.
                this.SetException(e);
            }
            finally
            {
                // Runs on success and failure alike, after Header or the exception has been set.
                base.ThreadProc();
            }
        }
    }
}
