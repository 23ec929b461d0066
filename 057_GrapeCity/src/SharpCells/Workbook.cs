/*
 * Wraps a WorkbookData and ties it to the shared WorkbookEnvironment. The constructors open or
 * adopt the data and initialize the environment, and Dispose saves unless the workbook is
 * read-only, then resets the environment. Sheets, Worksheets and Charts are built lazily and
 * cached until Open swaps the data, while other object-valued properties build a new wrapper on
 * each read. Protection accepts only empty passwords, and all saving goes through SaveAs.
 */
using System;
using System.Text;
using GrapeCity.SharpCells.Implementation;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;

namespace GrapeCity.SharpCells
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Workbook : IDisposable
	{
		public WorkbookData impl;
		/// <summary>
		/// Changed only through the Saved setter in this class; Close() saves when it is false.
		/// </summary>
		private bool saved;
		private Sheets sheets;
		private Worksheets worksheets;
		private Charts charts;

		public Workbook(WorkbookData workbookData)
		{
			impl = workbookData;
			Initialize();
		}

		private void Initialize()
		{
			WorkbookEnvironment.Initialize();
		}

		internal void Initialize(Limits limits)
		{
			WorkbookEnvironment.Initialize(limits);
		}

		public Workbook(string path)
		{
			impl = WorkbookData.Open(path, false);
			Initialize();
		}

		public Workbook(string path, bool readOnly)
		{
			impl = WorkbookData.Open(path, readOnly);
			Initialize();
		}

		public void Save()
		{
			// Writes to FullName with ".xls" appended. With Path "out" and Name "Book1", the
			// target is Path.Combine("out", "Book1") + ".xls".
			SaveAs(FullName + ".xls");
		}

		public void SaveToStream(System.IO.Stream stream, System.Uri uri)
		{
			impl.SaveToStream(stream, uri);
		}

		public void SaveAs(string filename)
		{
			impl.SaveAs(filename);
		}

		/// <summary>
		/// Replaces the underlying data without calling Initialize again. Cached sheet, worksheet
		/// and chart wrappers are dropped and rebuilt on next read.
		/// </summary>
		public void Open(string filename)
		{
			impl = WorkbookData.Open(filename, false);
			sheets = null;
			worksheets = null;
			charts = null;
		}

		public void Close(bool saveChanges)
		{
			if (saveChanges) {
				Save();
			}
		}

		public void Close()
		{
			Close(!Saved);
		}

		public void DeleteNumberFormat(string numberFormat)
		{
			impl.DeleteNumberFormat(numberFormat);
		}

		public void Protect(string password, bool structure, bool windows)
		{
			// Any non-empty password throws NotSupportedException before either flag changes. With
			// an empty password, windows and structure set the two protection flags directly.
			if (password.Length > 0) {
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceLoader.GetString("Unsupported"), "not empty password"));
			}
			impl.WindowProtect = windows;
			impl.Protect = structure;
		}

		public void Unprotect(string password)
		{
			if (password.Length > 0) {
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceLoader.GetString("Unsupported"), "not empty password"));
			}

			impl.Protect = false;
			impl.WindowProtect = false;
		}

		public string CodeName {
			get {
				// Returns the same value as Name.
				return impl.Name;
			}
		}

		public Colors Colors {
			get {
				return new Colors(impl.Colors);
			}
		}

		internal DisplayDrawingObjects DisplayDrawingObjects
		{
			get {
				return impl.DisplayDrawingObjects;
			}
			set {
				impl.DisplayDrawingObjects = value;
			}
		}

		internal FileFormat FileFormat
		{
			get {
				return impl.FileFormat;
			}
		}

		public string FullName {
			get {
				return System.IO.Path.Combine(Path, Name);
			}
		}

		public bool HasPassword {
			get {
				// Always false, whatever Password holds.
				return false;
			}
		}

		public string Name {
			get {
				return impl.Name;
			}
		}

		public Names Names
		{
			get {
				// Scoped to the workbook. Worksheet.Names passes the worksheet and a null workbook
				// instead.
				return new Names(impl, null);
			}
		}

		public string Password {
			get {
				return impl.Password;
			}
			set {
				impl.Password = value;
			}
		}

		public string Path {
			get {
				return impl.Path;
			}
		}

		public bool ReadOnly {
			get {
				return impl.ReadOnly;
			}
		}

		public bool Saved {
			get {
				return saved;
			}
			set {
				saved = value;
			}
		}

		internal Sheets Sheets
		{
			get {
				// Built on first read and reused; Open clears this cache, as it does for
				// worksheets and charts.
				if (sheets == null) {
					sheets = new Sheets(impl);
				}
				return sheets;
			}
		}

		internal Styles Styles
		{
			get {
				return new Styles(impl, this);
			}
		}

		public Worksheets Worksheets
		{
			get {
				if (worksheets == null) {
					worksheets = new Worksheets(impl);
				}
				return worksheets;
			}
		}

		internal Charts Charts
		{
			get {
				if (charts == null) {
					charts = new Charts(impl);
				}
				return charts;
			}
		}

		public string WritePassword {
			get {
				return impl.WritePassword;
			}
			set {
				impl.WritePassword = value;
			}
		}

		internal Windows Windows
		{
			get {
				return new Windows(new WorkbookWindows(impl));
			}
		}

		internal Window NewWindow()
		{
			// The new window is added to impl's list, and that same instance is returned.
			Window window = new Window(impl);
			impl.Windows.Add(window);
			return window;
		}

		public bool ReadOnlyRecommended {
			get {
				return impl.ReadOnlyRecommended;
			}
			set {
				impl.ReadOnlyRecommended = value;
			}
		}

		public string ProtectedBy {
			get {
				// Maps to impl.WriteAccess.
				return impl.WriteAccess;
			}
			set {
				impl.WriteAccess = value;
			}
		}

		public void SetWriteProtectPassword(string password)
		{
			impl.SetWriteProtectPassword(password);
		}

		public void Dispose()
		{
			// Saves through Close(true) unless the workbook was opened read-only, then resets the
			// shared environment that the constructors initialized.
			if (!ReadOnly) {
				Close(true);
			}
			WorkbookEnvironment.Reset();
		}
	}
}
