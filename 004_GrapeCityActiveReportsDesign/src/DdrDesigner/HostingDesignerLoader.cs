/*
 * Hosts a report designer whose document text lives in an in-memory buffer owned by the nested
 * DocData, and writes that buffer to a file or to a caller's stream on save. Each public
 * constructor fills the DocData buffer and then calls Intialize. The buffer comes from a file
 * path, from a default template for a report type, or from a copy of a given stream. Save raises
 * Saving, calls Flush, writes the buffer, and clears the dirty flag only when the write succeeds.
 * DocData reports edits back through Modified, which marks the loader dirty. GetService hands out
 * the DocData and forwards every other request to the wrapped provider.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	// The report helpers it calls are DesignerUtilities', as in CommandProcessorService.
	using Utils = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
	using ReportDefinitionDesignerLoader = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerLoader;
	internal sealed class HostingDesignerLoader : ReportDefinitionDesignerLoader, IServiceProvider
	{
		/// <summary>
		/// Wrapped provider: GetService falls back to it, and Save(string) asks it for IUIService
		/// to show a missing master report error.
		/// </summary>
		private readonly IServiceProvider _serviceProvider;
		readonly DocData _docData;
		private bool isDisposed;

		private HostingDesignerLoader()
		{
		}

		/// <summary>
		/// Opens by path with the CplMultiSection type and no master report; if no file exists at
		/// fullName, the default template for that type is loaded instead.
		/// </summary>
		public HostingDesignerLoader(IServiceProvider serviceProvider, string reportName, string fullName)
			: this(serviceProvider, reportName, fullName, ReportType.CplMultiSection, null)
		{
		}

		/// <summary>
		/// The path is empty, so InitializeTemporaryStorage always builds the default template for
		/// reportType and masterReport.
		/// </summary>
		public HostingDesignerLoader(IServiceProvider serviceProvider, string reportName, ReportType reportType,
			string masterReport)
			: this(serviceProvider, reportName, string.Empty, reportType, masterReport)
		{
		}

		private HostingDesignerLoader(IServiceProvider serviceProvider, string reportName, string fullName, ReportType reportType,
			string masterReport)
			: this()
		{
			_serviceProvider = serviceProvider;
			_docData = new DocData(this, reportName, fullName, reportType, masterReport);
			// _docData is assigned before Intialize runs, so GetService already returns it instead
			// of null.
			Intialize(this);
		}

		public HostingDesignerLoader(IServiceProvider serviceProvider, string reportName, Stream stream)
			: this()
		{
			_serviceProvider = serviceProvider;
			_docData = new DocData(this, reportName, stream);
			Intialize(this);
		}

		public HostingDesignerLoader(IServiceProvider serviceProvider, string reportName, Stream stream, string docPath)
			: this()
		{
			_serviceProvider = serviceProvider;
			// Content comes from the stream, and only the path is taken from docPath, so a later
			// Save() writes to docPath.
			_docData = new DocData(this, reportName, stream) { FullName = docPath };
			Intialize(this);
		}

		/// <summary>
		/// Calls Flush and clears the dirty flag without writing to any file or stream.
		/// </summary>
		public void ForceFlushBeforeVsSave()
		{
			Flush();
			ResetIsDirty();
		}

		public string ReportName
		{
			get => _docData == null ? string.Empty : _docData.ReportName;
			set
			{
				if (_docData == null) return;
				_docData.ReportName = value;
			}
		}

		public string FullName
		{
			get => _docData == null ? string.Empty : _docData.FullName ?? string.Empty;
			set
			{
				if (_docData == null) return;
				_docData.FullName = value;
			}
		}

		/// <summary>
		/// An empty fullName keeps the current path; otherwise the report is retargeted. For
		/// example, "C:\r\A.rdlx" against a current "c:\r\a.rdlx" compares equal ignoring case, so
		/// needFilesUpdate stays false and ReportName becomes "A".
		/// </summary>
		public bool Save(string fullName)
		{
			try
			{
				if (_docData == null)
				{
					return false;
				}

				var needFilesUpdate = false;

				if (!string.IsNullOrEmpty(fullName))
				{
					needFilesUpdate = !fullName.Equals(_docData.FullName, StringComparison.CurrentCultureIgnoreCase);
					_docData.FullName = fullName;
					_docData.ReportName = Path.GetFileNameWithoutExtension(fullName);
					Report.Name = _docData.ReportName;
				}

				// Saving is raised before Flush, so handlers run before the buffer is written.
				_docData.OnSaving();

				Flush();

				// SaveToTargetFile returns false for a missing buffer, a read-only target or an
				// IOException, and the dirty flag then stays set.
				if (_docData.SaveToTargetFile())
				{
					if (needFilesUpdate && Report != null)
					{
						// Theme paths are rewritten only after the first write succeeds under a
						// new path; UpdateThemePath decides which entries change.
						var themePaths = Report.Themes.Cast<string>().Select(path => UpdateThemePath(path, fullName)).ToArray();
						Report.Themes.Clear();
						Report.Themes.AddRange(themePaths);
						// The designer is flushed again and the file rewritten, so the saved file
						// carries the updated theme list.
						FlushDesignerToDocData();
						_docData.SaveToTargetFile();
					}
					ResetIsDirty();
					return true;
				}
			}
			catch(MasterReportNotFoundException)
			{
				(_serviceProvider.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
			}

			// Reached after a failed write or a shown master report error; the dirty state is left
			// unchanged.
			return false;
		}

		/// <summary>
		/// Expressions and relative paths are returned as they are. A rooted literal such as
		/// "D:\Themes\t.rdlx-theme", for report "D:\Reports\New\r.rdlx", is passed to
		/// GetPathRelativeTo with "D:\Reports\New".
		/// </summary>
		private static string UpdateThemePath(ExpressionInfo pathToUpdate, string reportPath)
		{
			var fullReportPath = Path.GetFullPath(reportPath);

			if (pathToUpdate.IsExpression)
			{
				return pathToUpdate;
			}

			return Path.IsPathRooted(pathToUpdate.Expression) ? 
				Utils.GetPathRelativeTo(pathToUpdate.Expression, Path.GetDirectoryName(fullReportPath)) : pathToUpdate;
		}

		/// <summary>
		/// Returns false before raising any event when there is no document, or when the target
		/// stream is null or not writable.
		/// </summary>
		public bool Save(Stream memoryStream)
		{
			if (_docData == null)
			{
				return false;
			}

			if (memoryStream == null)
			{
				return false;
			}

			if (!memoryStream.CanWrite)
			{
				return false;
			}

			_docData.OnSaving();

			Flush();

			if (_docData.SaveToStream(memoryStream))
			{
				ResetIsDirty();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Keeps the current path; if FullName is also empty, SaveToTargetFile falls back to
		/// reportName as the file path.
		/// </summary>
		public bool Save()
		{
			return Save(string.Empty);
		}

		private void ResetIsDirty()
		{
			UpdateIsDirty(false);
		}

		/// <summary>
		/// A second call does nothing; the document is released only when disposing, and the base
		/// class is always disposed through finally.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}

			try
			{
				if (disposing)
				{
					_docData.Dispose();
				}

				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region IServiceProvider

		/// <summary>
		/// Answers DocumentData requests with this loader's document, and passes every other type
		/// to the wrapped provider, or returns null without one.
		/// </summary>
		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(GrapeCity.ActiveReports.Design.Win.Internal.DocumentData))
			{
				return _docData;
			}

			if (_serviceProvider != null)
			{
				return _serviceProvider.GetService(serviceType);
			}

			return null;
		}

		#endregion

		#region class DocData

		/// <summary>
		/// Keeps the report text in the MemoryStream held in stream, exposes it through TextReader
		/// and TextWriter, and turns writes into Modified, DataChanged and Modifying notifications.
		/// </summary>
		private sealed class DocData : GrapeCity.ActiveReports.Design.Win.Internal.DocumentData, IDisposable
		{
			private string reportName;
			private DocumentWriter writer;
			private Stream stream;
			private readonly HostingDesignerLoader loader;
			private string fullName;
			private bool isLoaded;
			private bool modified;
			private bool isDisposed;

			/// <summary>
			/// With no path or no existing file, the culture service's default report structure is
			/// stored as UTF-8; otherwise the whole file is copied. Returns null when the culture
			/// service is missing, after which saves return false and TextReader returns null.
			/// </summary>
			private static Stream InitializeTemporaryStorage(string fullName, ReportType reportType, string masterReport)
			{
				var stream = new MemoryStream();
				if (string.IsNullOrEmpty(fullName) || !new FileInfo(fullName).Exists)
				{
					var cultureService = GlobalServices.Instance.GetService(typeof (DesignerCultureService)) as DesignerCultureService;
					if (cultureService == null)
					{
						return null;
					}

					var ddr = cultureService.GetDefaultReportStructure(reportType, masterReport);
					byte[] template = Encoding.UTF8.GetBytes(ddr);
					stream.Write(template, 0, template.Length);

					return stream;
				}
			
				FileStream srcStream = null;  
				try
				{
					srcStream = new FileStream(fullName, FileMode.Open, FileAccess.Read);
					var ddr = new byte[srcStream.Length];
					srcStream.Read(ddr, 0, (int)srcStream.Length);
					stream.Write(ddr, 0, (int)srcStream.Length);
					return stream;
				}
				finally
				{
					if (srcStream != null)
						srcStream.Close();
				}
			}
            
			public string FullName { get => fullName;
				set => fullName = value; }

			internal string ReportName
			{
				get => reportName;
				set => reportName = value;
			}

			private void OnDataChanged()
			{
				var evt = DataChanged;
				evt?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// Modified is set before Modifying fires, so the loader is already dirty when handlers
			/// run.
			/// </summary>
			private void OnModifying()
			{
				Modified = true;
				var evt = Modifying;
				evt?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// Setting Modified to false raises nothing, so a fresh load does not mark the loader
			/// dirty.
			/// </summary>
			private void OnLoadCompleted()
			{
				Modified = false;
				isLoaded = true;
				var evt = LoadCompleted;
				evt?.Invoke(this, EventArgs.Empty);
			}

			internal void OnSaving()
			{
				var evt = Saving;
				evt?.Invoke(this, EventArgs.Empty);
			}

			private void OnSaved()
			{
				var evt = Saved;
				evt?.Invoke(this, EventArgs.Empty);
			}

			public bool SaveToTargetFile()
			{
				if (stream == null)
				{
					return false;
				}

				if (string.IsNullOrEmpty(fullName))
				{
					fullName = reportName;
				}

				FileStream dstStream = null;            
				try
				{
					// A read-only target shows a warning and returns false without opening the
					// file.
					if(File.Exists(fullName) && ((File.GetAttributes(fullName) & FileAttributes.ReadOnly) != 0))
					{
						var caption = CommonResources.SaveOfReadOnlyFileCaption;
						System.Windows.Forms.MessageBox.Show(
							string.Format(CommonResources.SaveOfReadOnlyFileText, fullName),
							caption,
							System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Warning
						);
						return false;
					}
					// OpenOrCreate does not truncate an existing file, so the SetLength calls
					// below cut off any longer old content.
					dstStream = new FileStream(fullName, FileMode.OpenOrCreate, FileAccess.Write);
					// Pushes text still buffered in the DocumentWriter into the stream before it
					// is copied.
					if (writer != null) 
						writer.Flush();
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
					// Encoding.UTF8's preamble is the 3-byte byte order mark. If the buffer
					// already starts with it, the buffer is copied as is; otherwise the mark is
					// prepended, so a 100-byte buffer gives a 103-byte file.
					var utf8NoPreambleBom = Encoding.UTF8.GetPreamble();
					var length = utf8NoPreambleBom.Length;
					var utf8Prebamle = new byte[length];
					stream.Read(utf8Prebamle, 0, length);
					stream.Seek(0, SeekOrigin.Begin);
					var equal = true;
					for (var i = 0; i < length; i++)
					{
						if (utf8NoPreambleBom[i] == utf8Prebamle[i]) continue;
						equal = false;
						break;
					}

					if (equal)
					{
						var ddr = new byte[stream.Length];
						stream.Read(ddr, 0, (int)stream.Length);
						dstStream.Write(ddr, 0, (int)stream.Length);
						dstStream.SetLength(stream.Length);
					}
					else
					{
						var ddr = new byte[length + stream.Length];
						for (var i = 0; i < length; i++)
						{
							ddr[i] = utf8NoPreambleBom[i];
						}
						stream.Read(ddr, length, (int)stream.Length);
						dstStream.Write(ddr, 0, ddr.Length);
						dstStream.SetLength(ddr.Length);
					}

					// Modified is cleared before Saved, so handlers see a clean document.
					Modified = false;
					OnSaved();
					return true;
				}
				catch (IOException)
				{
					return false;
				}
				finally
				{
					if (dstStream != null)
						dstStream.Close();
				}
			}

			/// <summary>
			/// Copies the buffer unchanged, with no byte order mark added, then trims the target to
			/// the buffer length.
			/// </summary>
			public bool SaveToStream(Stream memoryStream)
			{
				if (stream == null)
					return false;

				try
				{
					if (writer != null)
						writer.Flush();
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
					var ddr = new byte[stream.Length];
					stream.Read(ddr, 0, (int)stream.Length);
					memoryStream.Write(ddr, 0, (int)stream.Length);
					memoryStream.SetLength(stream.Length);

					Modified = false;
					OnSaved();
					return true;
				}
				catch (IOException)
				{
					return false;
				}
			}

			private DocData()
			{
				isLoaded = false;
				writer = null;
			}

			public DocData(HostingDesignerLoader loader, string reportName, string fullName, ReportType reportType, string masterReport)
				: this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException("loader");
				}

				this.loader = loader;

				if (string.IsNullOrEmpty(reportName))
				{
					throw new ArgumentNullException("reportName");
				}

				this.reportName = reportName;
				// Null becomes empty, while InitializeTemporaryStorage still receives the original
				// value and treats null and empty alike.
				this.fullName = fullName ?? string.Empty;
				this.stream = InitializeTemporaryStorage(fullName, reportType, masterReport);
				OnLoadCompleted();
			}

			/// <summary>
			/// Copies the whole source stream from its start into a new buffer; the caller's stream
			/// is not kept and is left positioned at its end.
			/// </summary>
			public DocData(HostingDesignerLoader loader, string reportName, Stream memoryStream)
				: this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException("loader");
				}

				this.loader = loader;

				if (memoryStream == null)
				{
					throw new ArgumentNullException("memoryStream");
				}

				this.reportName = reportName;
				this.fullName = string.Empty;
				this.stream = new MemoryStream();
				memoryStream.Seek(0, SeekOrigin.Begin);
				var ddr = new byte[memoryStream.Length];
				memoryStream.Read(ddr, 0, (int)memoryStream.Length);
				stream.Write(ddr, 0, (int)memoryStream.Length);
				stream.SetLength(memoryStream.Length);

				OnLoadCompleted();
			}

			/// <summary>
			/// Flushes pending writes and rewinds before reading. An empty buffer gives null, and
			/// the reader wraps the shared buffer itself.
			/// </summary>
			public TextReader TextReader
			{
				get
				{
					if (stream == null)
					{
						return null;
					}

					if (writer != null) 
						writer.Flush();
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
					if (stream.Length == 0)
					{
						return null;
					}

					return new StreamReader(stream);
				}
			}

			/// <summary>
			/// Reuses one DocumentWriter. Pending text is flushed before the buffer is truncated,
			/// so the next writes replace the whole content rather than append.
			/// </summary>
			public TextWriter TextWriter
			{
				get
				{
					if (stream == null)
					{
						return null;
					}

					if (writer == null)
					{
						writer = new DocumentWriter(this);
					}
					else
					{
						writer.Flush();
					}

					stream.SetLength(0);

					return writer;
				}
			}

			public bool IsLoaded => isLoaded;

			/// <summary>
			/// Setting true raises DataChanged and marks the loader dirty; setting false only
			/// stores the flag.
			/// </summary>
			public bool Modified
			{
				get => modified;
				set
				{
					modified = value;
					if (modified)
					{
						OnDataChanged();
						loader.UpdateIsDirty(true);
					}
				}
			}

			public event EventHandler DataChanged;
			public event EventHandler Modifying;
			public event EventHandler LoadCompleted;
			public event EventHandler Saving;
			public event EventHandler Saved;

			/// <summary>
			/// Replaces the buffer with the string's UTF-8 bytes, without flushing the writer or
			/// setting Modified.
			/// </summary>
			public void ReloadContent(string contentCopy)
			{
				byte[] template = Encoding.UTF8.GetBytes(contentCopy);
				stream.SetLength(0);
				stream.Write(template, 0, template.Length);
			}

			public string Name => reportName;
			public string Path => FullName;

			/// <summary>
			/// Closes the writer before the buffer; both fields are nulled, so a repeated call,
			/// like the isDisposed check, does nothing.
			/// </summary>
			public void Dispose()
			{
				if (isDisposed)
				{
					return;
				}

				if (writer != null)
				{
					writer.Close();
					writer = null;
				}

				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
				isDisposed = true;
			}

			#region class DocumentWriter

			/// <summary>
			/// A StreamWriter over the document's buffer whose Write(string) marks the document
			/// modified after each write.
			/// </summary>
			private sealed class DocumentWriter : StreamWriter
			{
				private readonly DocData docData;

				public DocumentWriter(DocData docData) : base(docData.stream)
				{
					this.docData = docData;
				}

				public override void Write(string value)
				{
					base.Write(value);
					docData.OnModifying();
				}
			}

			#endregion
		}

		#endregion
	}
}
