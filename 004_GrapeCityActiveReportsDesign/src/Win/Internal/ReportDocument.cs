using System;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GD.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed partial class ReportDocument : ReportBuilderDocData, IServiceProvider
	{
		private ReportDocument()
		{
		}

		/// <summary>Initializes a new instance of the ReportDocument class.</summary>
		/// <param name="serviceProvider">Object that implements IServiceProvider.</param>
		/// <param name="reportName">Name of the report.</param>
		/// <param name="fullName">Full path of the report.</param>
		public ReportDocument(IServiceProvider serviceProvider, string reportName, string fullName)
			: this(serviceProvider, reportName, fullName, Design.DdrDesigner.ReportType.CplMultiSection, null)
		{
		}

		/// <summary>Initializes a new instance of the ReportDocument class.</summary>
		/// <param name="serviceProvider">Object that implements IServiceProvider.</param>
		/// <param name="reportName">Name of the report.</param>
		/// <param name="reportType">Type of the report (RDLX  or RDLX-PRO).</param>
		/// <param name="reportCode">XML storage of the report.</param>
		public ReportDocument(IServiceProvider serviceProvider, string reportName, Design.DdrDesigner.ReportType reportType, string reportCode)
			: this(serviceProvider, reportName, string.Empty, reportType, reportCode)
		{
		}

		private ReportDocument(IServiceProvider serviceProvider, string reportName, string fullName, Design.DdrDesigner.ReportType reportType, string reportCode)
			: this()
		{
			// The service provider is stored before DocumentData is built, because DocumentData
			// raises LoadCompleted and can call back into this document while loading.
			_serviceProvider = serviceProvider;
			_docData = new DocumentData(this, reportName, fullName, reportType, reportCode);
			Intialize(this);
		}

		/// <summary>Initializes a new instance of the ReportDocument class.</summary>
		/// <param name="serviceProvider">Object that implements IServiceProvider.</param>
		/// <param name="reportName">Name of the report.</param>
		/// <param name="stream">Stream completed of report.</param>
		public ReportDocument(IServiceProvider serviceProvider, string reportName, Stream stream)
			: this()
		{
			_serviceProvider = serviceProvider;
			_docData = new DocumentData(this, reportName, stream);
			Intialize(this);
		}

		/// <summary>Initializes a new instance of the ReportDocument class.</summary>
		/// <param name="serviceProvider">Object that implements IServiceProvider.</param>
		/// <param name="reportName">Name of the report.</param>
		/// <param name="stream">Stream completed of report.</param>
		/// <param name="fullName">Full path of the report.</param>
		public ReportDocument(IServiceProvider serviceProvider, string reportName, Stream stream, string fullName)
			: this()
		{
			_serviceProvider = serviceProvider;
			_docData = new DocumentData(this, reportName, stream)
			{
				FullName = fullName
			};
			Intialize(this);
		}

		/// <summary>
		/// Pushes the designer state into the in-memory data and clears the dirty flag without
		/// writing any file, so an external host can read the current content itself.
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
				if (_docData == null)
				{
					return;
				}

				_docData.ReportName = value;
			}
		}

		public string FullName
		{
			get => _docData == null ? string.Empty : _docData.FullName ?? string.Empty;
			set
			{
				if (_docData == null)
				{
					return;
				}

				_docData.FullName = value;
			}
		}

		/// <summary>Saves the specified file name.</summary>
		/// <param name="fullName">Full path of the report.</param>
		/// <returns>Returns true if the operation was successful.</returns>
		public bool Save(string fullName)
		{
			try
			{
				if (_docData == null)
				{
					return false;
				}

				var needsSaveAgain = false;
				if (!string.IsNullOrEmpty(fullName))
				{
					// A save is treated as "save as" when the target path differs from the current
					// one, compared case-insensitively under the current culture, so "C:\A.rdlx"
					// and "c:\a.rdlx" count as the same file.
					needsSaveAgain = !fullName.Equals(_docData.FullName, StringComparison.CurrentCultureIgnoreCase);
					_docData.FullName = fullName;
					// The report name follows the new file name without its extension, for example
					// "D:\Reports\Sales.rdlx" gives "Sales".
					_docData.ReportName = System.IO.Path.GetFileNameWithoutExtension(fullName);
					Report.Name = _docData.ReportName;
				}

				// Saving is raised before Flush so handlers can still change the designer state
				// that is about to be written.
				_docData.OnSaving();
				// reload designer's data to docdata
				Flush();

				// save docdata to targetfile
				if (_docData.SaveToTargetFile())
				{
					// Relative theme paths depend on the file location, so after a "save as" the
					// themes are rewritten and the file is written a second time with the updated
					// paths.
					if (needsSaveAgain && Report != null) //Save as: update relative path for themes
					{
						var expressionInfos = Report.Themes
							.Select(b => (ExpressionInfo)UpdateThemePath(b, fullName))
							.ToArray();
						// The theme collection is cleared and refilled, not edited in place,
						// because the new values were built from the old ones.
						Report.Themes.Clear();
						Report.Themes.AddRange(expressionInfos);
						FlushDesignerToDocData();
						_docData.SaveToTargetFile();
					}
					// The dirty flag is reset only when the first write succeeds; a failed write
					// returns false and leaves it set.
					ResetIsDirty();
					return true;
				}
			}
			catch (MasterReportNotFoundException)
			{
				(_serviceProvider.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
			}
			return false;
		}

		/// <summary>
		/// Expressions and relative paths are returned unchanged; only rooted literal paths become
		/// relative to the folder of the new report file.
		/// </summary>
		private static string UpdateThemePath(ExpressionInfo b, string fileName)
		{
			string newReportFilePath = Path.GetFullPath(fileName);
			if (b.IsExpression)
				return (string)b;
			if (Path.IsPathRooted(b.Expression))
			{
				// For example, "D:\Themes\Blue.rdlx-theme" saved next to "D:\Reports\Sales.rdlx"
				// becomes a path relative to "D:\Reports".
				return DesignerHelper.GetPathRelativeTo(b.Expression, Path.GetDirectoryName(newReportFilePath));
			}
			else
			{
				return (string)b;
			}
		}

		/// <summary>Saves specified stream.</summary>
		/// <param name="stream">Stream of the report.</param>
		/// <returns>Returns true if the operation was successful.</returns>
		public bool Save(Stream stream)
		{
			if (_docData == null)
			{
				return false;
			}

			if (stream == null)
			{
				return false;
			}

			_docData.OnSaving();

			// reload designer's data to docdata
			Flush();
			// save docdata to targetfile
			if (_docData.SaveToStream(stream))
			{
				ResetIsDirty();
				return true;
			}

			return false;
		}

		/// <summary>Saves the file.</summary>
		/// <returns>Returns true if the operation was successful.</returns>
		public bool Save()
		{
			// An empty name keeps the current path, so no "save as" theme rewrite happens.
			return Save(string.Empty);
		}

		private void ResetIsDirty()
		{
			UpdateIsDirty(false);
		}

		/// <summary>Releases the unmanaged resources used by the ReportDocument object and optionally releases the managed resources.</summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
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
					// DocumentData is only disposed on an explicit Dispose; on the finalizer path
					// it may already be collected.
					_docData.Dispose();
				}
				isDisposed = true;
			}
			finally
			{
				// The base class is always disposed, even if disposing the document data throws.
				base.Dispose(disposing);
			}
		}

		/// <summary>Gets the service object of the specified type.</summary>
		/// <param name="serviceType">An object that specifies the type of service object to get.</param>
		/// <returns>A service object of type serviceType.-or-null if there is no service object of type serviceType.</returns>
		public object GetService(Type serviceType)
		{
			// IDocumentData is answered locally so that services see this document's data rather
			// than any data from the outer provider.
			if (serviceType == typeof(IDocumentData))
			{
				return _docData;
			}

			return _serviceProvider?.GetService(serviceType);
		}

		/// <summary>Represents the docdata that stores the report data.</summary>
		private sealed partial class DocumentData : IDocumentData, IDisposable
		{
			/// <summary>Initializes a new instance of the DocumentData class.</summary>
			/// <param name="loader">ReportDocument class.</param>
			/// <param name="reportName">Name of the report.</param>
			/// <param name="fullName">Full path of the report.</param>
			/// <param name="reportType">Type of the report (RDLX or RDLX-PRO).</param>
			/// <param name="reportCode">XML storage of the report.</param>
			public DocumentData(ReportDocument loader, string reportName, string fullName, Design.DdrDesigner.ReportType reportType, string reportCode) : this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException(nameof(loader));
				}

				this.loader = loader;
				if (string.IsNullOrEmpty(reportName))
				{
					throw new ArgumentNullException(nameof(reportName));
				}

				this.reportName = reportName;
				this.fullName = fullName ?? string.Empty;
				// The stream can be null when no DesignerCultureService is registered; the save
				// and read members then return false or null.
				stream = InitializeTemporaryStorage(fullName, reportType, reportCode);
				OnLoadCompleted();
			}

			private static Stream InitializeTemporaryStorage(string fullName, Design.DdrDesigner.ReportType reportType, string reportCode)
			{
				var memoryStream = new MemoryStream();
				// A missing or empty path loads the default template for the report type instead
				// of reading a file.
				if (string.IsNullOrEmpty(fullName) || !new FileInfo(fullName).Exists)
				{
					if (!(GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService designerCultureService))
					{
						return null;
					}

					var reportStructure = designerCultureService.GetDefaultReportStructure(reportType, reportCode);
					var data = Encoding.UTF8.GetBytes(reportStructure);
					memoryStream.Write(data, 0, data.Length);
					return memoryStream;
				}

				FileStream fileStream = null;
				try
				{
					fileStream = new FileStream(fullName, FileMode.Open, FileAccess.Read);
					var tempForReadBuffer = new byte[fileStream.Length];
					// The whole file is read in one call; the int cast limits the length to 2 GB.
					fileStream.Read(tempForReadBuffer, 0, (int)fileStream.Length);
					memoryStream.Write(tempForReadBuffer, 0, (int)fileStream.Length);
					return memoryStream;
				}
				catch (IOException)
				{
					// An IO failure while reading is passed on to the caller, so the report is not
					// opened blank.
					memoryStream.Dispose();
					throw;
				}
				finally
				{
					fileStream?.Close();
				}
			}

			/// <summary>Initializes a new instance of the DocumentData class.</summary>
			/// <param name="loader">ReportDocument class.</param>
			/// <param name="reportName">Name of the report.</param>
			/// <param name="memoryStream">Stream completed of report.</param>
			public DocumentData(ReportDocument loader, string reportName, Stream memoryStream) : this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException(nameof(loader));
				}

				this.loader = loader;
				if (memoryStream == null)
				{
					throw new ArgumentNullException(nameof(memoryStream));
				}

				this.reportName = reportName;
				fullName = string.Empty;
				stream = new MemoryStream();
				// The source stream is rewound first, so content is copied from its start whatever
				// its current position.
				memoryStream.Seek(0, SeekOrigin.Begin);
				var tempForReadBuffer = new byte[memoryStream.Length];
				memoryStream.Read(tempForReadBuffer, 0, (int)memoryStream.Length);
				stream.Write(tempForReadBuffer, 0, (int)memoryStream.Length);
				// SetLength trims the copy to exactly the source length.
				stream.SetLength(memoryStream.Length);
				OnLoadCompleted();
			}

			/// <summary>Gets or sets the full path of the report.</summary>
			public string FullName
			{
				get => fullName;
				set => fullName = value;
			}

			internal string ReportName
			{
				get => reportName;
				set => reportName = value;
			}

			/// <summary>Occurs after the content of the file has been modified.</summary>
			public event EventHandler DataChanged;

			/// <summary>Occurs before the content of the file is modified.</summary>
			public event EventHandler Modifying;

			/// <summary>Occurs after the file has been loaded.</summary>
			public event EventHandler LoadCompleted;

			/// <summary>Occurs before the file is saved.</summary>
			public event EventHandler Saving;

			/// <summary>Occurs after the file has been saved.</summary>
			public event EventHandler Saved;

			private void OnDataChanged()
			{
				DataChanged?.Invoke(this, EventArgs.Empty);
			}

			private void OnModifying()
			{
				// Modified is set before Modifying is raised, so handlers already see the document
				// as changed.
				Modified = true;
				Modifying?.Invoke(this, EventArgs.Empty);
			}

			private void OnLoadCompleted()
			{
				Modified = false;
				isLoaded = true;
				LoadCompleted?.Invoke(this, EventArgs.Empty);
			}

			internal void OnSaving()
			{
				Saving?.Invoke(this, EventArgs.Empty);
			}

			private void OnSaved()
			{
				Saved?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>Reload content of xml text file.</summary>
			public void ReloadContent(string newContent)
			{
				var data = Encoding.UTF8.GetBytes(newContent);
				// Truncating before writing ensures shorter new content leaves no bytes of the old
				// content behind.
				stream.SetLength(0);
				stream.Write(data, 0, data.Length);
			}

			public bool SaveToTargetFile()
			{
				if (stream == null)
				{
					return false;
				}

				if (string.IsNullOrEmpty(fullName))
				{
					// With no path, the report name is used as a file name, which resolves against
					// the current working directory.
					fullName = reportName;
				}

				FileStream fileStream = null;
				try
				{
					// A read-only target only shows a warning and returns false; nothing is
					// written.
					if (File.Exists(fullName) && (File.GetAttributes(fullName) & FileAttributes.ReadOnly) != 0)
					{
						var caption = CommonResources.SaveOfReadOnlyFileCaption;
						MessageBox.Show(string.Format(CommonResources.SaveOfReadOnlyFileText, fullName), caption,
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}

					fileStream = new FileStream(fullName, FileMode.OpenOrCreate, FileAccess.Write);
					// The pending writer buffer is flushed first so the saved bytes include the
					// latest edits.
					writer?.Flush();
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);

					var utf8 = Encoding.UTF8;
					var preambleLength = utf8.Preamble.Length;
					var tempForCompareBuffer = new byte[preambleLength];
					// The first bytes are compared with the UTF-8 byte order mark so the file gets
					// exactly one mark, whether or not the content already has it.
					stream.Read(tempForCompareBuffer, 0, preambleLength);
					stream.Seek(0, SeekOrigin.Begin);

					var utf8ByteOrderDetected = true;
					for (var i = 0; i < preambleLength; i++)
					{
						if (utf8.Preamble[i] == tempForCompareBuffer[i])
						{
							continue;
						}

						utf8ByteOrderDetected = false;
						break;
					}

					if (utf8ByteOrderDetected)
					{
						var tempForWriteBuffer = new byte[stream.Length];
						stream.Read(tempForWriteBuffer, 0, (int)stream.Length);
						fileStream.Write(tempForWriteBuffer, 0, (int)stream.Length);
						// SetLength cuts off the tail of a longer previous file, since
						// OpenOrCreate does not truncate.
						fileStream.SetLength(stream.Length);
					}
					else
					{
						// Write with magic word after preamble.
						var tempForWriteBuffer = new byte[preambleLength + stream.Length];
						// When the mark is missing it is prepended; with the 3-byte UTF-8 mark a
						// 100-byte report becomes a 103-byte file.
						for (var i = 0; i < preambleLength; i++)
						{
							tempForWriteBuffer[i] = utf8.Preamble[i];
						}

						stream.Read(tempForWriteBuffer, preambleLength, (int)stream.Length);

						fileStream.Write(tempForWriteBuffer, 0, tempForWriteBuffer.Length);
						fileStream.SetLength(tempForWriteBuffer.Length);
					}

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
					fileStream?.Close();
				}
			}

			public bool SaveToStream(Stream externalStream)
			{
				if (stream == null)
				{
					return false;
				}

				try
				{
					writer?.Flush();
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
					var tempForWriteBuffer = new byte[stream.Length];
					stream.Read(tempForWriteBuffer, 0, (int)stream.Length);
					externalStream.Write(tempForWriteBuffer, 0, (int)stream.Length);
					// Unlike file saving, no byte order mark is added here; the bytes are copied
					// as stored.
					externalStream.SetLength(stream.Length);

					Modified = false;
					OnSaved();
					return true;
				}
				catch (IOException)
				{
					return false;
				}
			}

			private DocumentData()
			{
				isLoaded = false;
				writer = null;
			}

			/// <summary>Gets a System.IO.TextReader instance to read data.</summary>
			public TextReader TextReader
			{
				get
				{
					if (stream == null)
					{
						return null;
					}

					writer?.Flush();

					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);

					// An empty stream gives a null reader, meaning no content to load.
					return stream.Length == 0 ? null : new StreamReader(stream);
				}
			}

			/// <summary>Gets a System.IO.TextWriter instance to write data.</summary>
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
						// Pending text of a reused writer is flushed before truncation so it
						// cannot be appended after the reset.
						writer.Flush();
					}

					// clear length
					stream.SetLength(0);

					return writer;
				}
			}

			/// <summary>Indicate whether the file has been loaded.</summary>
			public bool IsLoaded => isLoaded;

			/// <summary>Gets a value indicating whether the file is modified.</summary>
			public bool Modified
			{
				get => modified;
				set
				{
					modified = value;
					// Clearing the flag raises nothing; only setting it notifies listeners and
					// marks the owning document dirty.
					if (!modified)
					{
						return;
					}

					OnDataChanged();
					loader.UpdateIsDirty(true);
				}
			}

			/// <summary>Releases all resources used by the DocumentData class.</summary>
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

			/// <summary>
			/// Gets the name of the report. Name needed for vs extension.
			/// </summary>
			public string Name => reportName;

			/// <summary>
			/// Gets the full path of the report. Name needed for vs extension.
			/// </summary>
			public string Path => FullName;

			/// <summary>Represents data writer that represents memo storage. </summary>
			internal sealed partial class DocumentWriter : StreamWriter
			{
				public DocumentWriter(DocumentData docData) : base(docData.stream)
				{
					this.docData = docData;
				}

				/// <summary>Overrides the string with the specified string.</summary>
				/// <param name="value">The string to write.</param>
				public override void Write(string value)
				{
					// Every written string marks the document as modified through OnModifying.
					base.Write(value);
					docData.OnModifying();
				}
			}
		}
	}
}
