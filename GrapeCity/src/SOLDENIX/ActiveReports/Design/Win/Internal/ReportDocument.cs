/*
 * A designer loader that keeps one report definition in an in-memory buffer and saves it to a file
 * or to a caller's stream. Each public constructor builds the nested DocumentData from one of
 * three sources: a freshly generated default definition, an existing file, or a copy of a given
 * stream. The loader hands that DocumentData out through its own GetService. Text written through
 * DocumentData's writer marks it modified, which raises DataChanged and sets the loader's dirty
 * flag. A save raises Saving, flushes, copies the buffer to its target and clears the dirty flag.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;
using IUIService = System.Windows.Forms.Design.IUIService;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using DesignerCultureService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// GetService answers requests for DocumentData itself and forwards every other service type to
	/// the provider given at construction.
	/// </summary>
	internal sealed class ReportDocument : ReportDesignerLoader, IServiceProvider
	{
		private readonly IServiceProvider _serviceProvider;
		private readonly DocumentData _docData;

		private bool isDisposed;

		private ReportDocument() 
		{
		}

		/// <summary>
		/// Defaults to a multi-section report with no master; if fullName names an existing file
		/// its contents are loaded, otherwise a default definition is generated.
		/// </summary>
		public ReportDocument(IServiceProvider sp, string reportName, string fullName)
			: this(sp, reportName, fullName, GrapeCity.ActiveReports.Design.DdrDesigner.ReportType.CplMultiSection, null)
		{
		}

		/// <summary>
		/// An empty full name always leads to a newly generated default definition of the given
		/// type.
		/// </summary>
		public ReportDocument(IServiceProvider sp, string reportName, GrapeCity.ActiveReports.Design.DdrDesigner.ReportType type, string masterReport)
			:this(sp, reportName, string.Empty, type, masterReport)
		{
		}

		private ReportDocument(IServiceProvider sp, string reportName, string fullName, GrapeCity.ActiveReports.Design.DdrDesigner.ReportType reportType, string masterReport) : this()
		{
			this._serviceProvider = sp;
			this._docData = new DocumentData(this, reportName, fullName, reportType, masterReport);
			Intialize(this);
		}

		/// <summary>
		/// The stream's whole content is copied, so the document does not depend on the caller's
		/// stream afterwards; FullName stays empty until a save supplies one.
		/// </summary>
		public ReportDocument(IServiceProvider sp, string reportName, Stream source)
			: this()
		{
			this._serviceProvider = sp;
			this._docData = new DocumentData(this, reportName, source);
			Intialize(this);
		}

		public ReportDocument(IServiceProvider sp, string reportName, Stream source, string fullName)
			: this()
		{
			this._serviceProvider = sp;
			this._docData = new DocumentData(this, reportName, source) { FullName = fullName };
			Intialize(this);
		}

		/// <summary>
		/// Clears the dirty flag after flushing without writing anything to a file or stream.
		/// </summary>
		public void ForceFlushBeforeVsSave()
		{
			this.Flush();
			this.ResetIsDirty();
		}

		#region Document members
		public string ReportName
		{
			get { return _docData == null ? string.Empty : _docData.ReportName; }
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
			get { return _docData == null ? string.Empty : _docData.FullName ?? string.Empty; }
			set
			{
				if (_docData == null)
				{
					return;
				}
				_docData.FullName = value;
			}
		}

		/// <summary>
		/// A non-empty fullName retargets the document and renames the report to the file name
		/// without its extension. The name comparison ignores case in the current culture, so a
		/// change of letter case alone does not count as a new location. An empty name keeps the
		/// current target.
		/// </summary>
		public bool Save(string fullName)
		{
			try
			{
				if (_docData == null)
				{
					return false;
				}
				var isFullNameUpdated = false;
				if (!string.IsNullOrEmpty(fullName))
				{
					isFullNameUpdated = !fullName.Equals(_docData.FullName, StringComparison.CurrentCultureIgnoreCase);
					_docData.FullName = fullName;
					_docData.ReportName = Path.GetFileNameWithoutExtension(fullName);
					Report.Name = _docData.ReportName;
				}

				// Saving is raised before Flush so listeners can update the document before it is
				// written.
				_docData.OnSaving();
				Flush();
				if (_docData.SaveToTargetFile())
				{
					if (isFullNameUpdated && Report != null)
					{
						// When the location changed, rooted theme paths are rewritten relative to
						// the new folder. The model is then pushed back into the buffer and saved
						// a second time, so the file on disk holds the rewritten paths.
						var themes = Report.Themes.Cast<string>().Select(a => UpdateThemePath(a, fullName)).ToArray();
						Report.Themes.Clear();
						Report.Themes.AddRange(themes);
						FlushDesignerToDocData();
						_docData.SaveToTargetFile();
					}
					ResetIsDirty();
					return true;
				}
			}
			catch (MasterReportNotFoundException)
			{
				((IUIService)_serviceProvider.GetService(typeof(IUIService)))
					.ShowError(CommonResources.UnableToLoadMasterReportException);
			}
			// Reached when there is no document data, the file write failed, or the master report
			// was not found; other exceptions propagate to the caller.
			return false;
		}

		/// <summary>
		/// Only rooted theme paths are converted; relative ones are returned unchanged. A relative
		/// save path is first resolved against the current directory.
		/// </summary>
		private static string UpdateThemePath(string themePath, string saveReportFullName)
		{
			var fullDirectory = Path.GetFullPath(saveReportFullName);
			if (Path.IsPathRooted(themePath))
			{
				return ReportDesignHelpers.GetPathRelativeTo(themePath, Path.GetDirectoryName(fullDirectory));
			}
			return themePath;
		}

		/// <summary>
		/// Unlike a file save, this neither changes the name nor rewrites theme paths.
		/// </summary>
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
			Flush();
			if (_docData.SaveToStream(stream))
			{
				ResetIsDirty();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps the current target; if none was ever set, DocumentData falls back to using the
		/// report name as the path.
		/// </summary>
		public bool Save()
		{
			return this.Save(string.Empty);
		}
		#endregion

		private void ResetIsDirty()
		{
			this.UpdateIsDirty(false);
		}

		/// <summary>
		/// Repeated calls do nothing; base disposal runs even if disposing the document data
		/// throws.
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

		#region IServiceProvider members

		public object GetService(Type serviceType)
		{
			if (serviceType == typeof (Internal.DocumentData))
			{
				return _docData;
			}

			// Returns null for everything except DocumentData when no provider was supplied.
			return _serviceProvider == null ? null : _serviceProvider.GetService(serviceType);
		}

		#endregion

		/// <summary>
		/// Owns the buffer (_stream) holding the definition text, the single writer over it, and
		/// the Modified flag that drives the loader's dirty state.
		/// </summary>
		private sealed class DocumentData : Internal.DocumentData, System.IDisposable
		{
			private string reportName;
			private DocumentWriter _writer;
			private Stream _stream;
			private readonly ReportDocument _loader;
			private string _fullName;
			private bool _isLoaded;
			private bool _modified;
			private bool isDisposed;

			public event EventHandler DataChanged;
			public event EventHandler Modifying;
			public event EventHandler LoadCompleted;
			public event EventHandler Saving;
			public event EventHandler Saved;

			/// <summary>
			/// An empty reportName is rejected as well as a null one. _stream ends up null if no
			/// culture service is registered, in which case TextReader and TextWriter return null
			/// and both save methods return false.
			/// </summary>
			public DocumentData(ReportDocument loader, string reportName, string fullName, GrapeCity.ActiveReports.Design.DdrDesigner.ReportType reportType, string masterReport)
				: this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException(nameof(loader));
				}
				this._loader = loader;
				if (string.IsNullOrEmpty(reportName))
				{
					throw new ArgumentNullException(nameof(reportName));
				}
				this.reportName = reportName;
				this._fullName = fullName ?? string.Empty;

				_stream = InitializeTemporaryStorage(fullName, reportType, masterReport);
				OnLoadCompleted();
			}

			public DocumentData(ReportDocument loader, string reportName, Stream memoryStream)
				: this()
			{
				if (loader == null)
				{
					throw new ArgumentNullException(nameof(loader));
				}
				this._loader = loader;
				if (memoryStream == null)
				{
					throw new ArgumentNullException(nameof(memoryStream));
				}
				this.reportName = reportName;
				this._fullName = string.Empty;

				// The copy starts from the source's beginning and leaves this buffer positioned at
				// its end; readers rewind it before use.
				this._stream = new MemoryStream();
				memoryStream.Seek(0, SeekOrigin.Begin);
				var bytes = new byte[memoryStream.Length];
				memoryStream.Read(bytes, 0, (int)memoryStream.Length);
				this._stream.Write(bytes, 0, (int)memoryStream.Length);
				this._stream.SetLength(memoryStream.Length);

				OnLoadCompleted();
			}

			#region DocumentData interface

			public string FullName
			{
				get { return _fullName; }
				set { _fullName = value; }
			}

			internal string ReportName
			{
				get { return this.reportName; }
				set { this.reportName = value; }
			}

			private void OnDataChanged()
			{
				if (DataChanged != null)
				{
					DataChanged(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Modified is set first, so DataChanged fires and the loader is marked dirty before
			/// Modifying subscribers run.
			/// </summary>
			private void OnModifying()
			{
				this.Modified = true;
				if (Modifying != null)
				{
					Modifying(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Setting Modified to false raises nothing, so loading does not mark the loader dirty.
			/// </summary>
			private void OnLoadCompleted()
			{
				this.Modified = false;
				this._isLoaded = true;
				if (LoadCompleted != null)
				{
					LoadCompleted(this, EventArgs.Empty);
				}
			}

			internal void OnSaving()
			{
				if (Saving != null)
				{
					Saving(this, EventArgs.Empty);
				}
			}

			private void OnSaved()
			{
				if (Saved != null)
				{
					Saved(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// With no full name, the report name is used as a path relative to the current
			/// directory. An existing read-only target gets a warning box and a false result.
			/// IOException also yields false, while other exceptions propagate; the file stream is
			/// closed in every case.
			/// </summary>
			public bool SaveToTargetFile()
			{
				if (_stream == null)
				{
					return false;
				}
				if (string.IsNullOrEmpty(this._fullName))
				{
					this._fullName = this.reportName;
				}
				FileStream fstream = null;
				try
				{
					if (File.Exists(_fullName) && ((File.GetAttributes(_fullName) & FileAttributes.ReadOnly) != 0))
					{
						var caption = CommonResources.SaveOfReadOnlyFileCaption;
						MessageBox.Show(
							string.Format(CommonResources.SaveOfReadOnlyFileText, _fullName),
							caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					// OpenOrCreate does not truncate an existing file; HandlePreable sets the
					// final length afterwards so leftover bytes from a longer old file are cut
					// off.
					fstream = new FileStream(_fullName, FileMode.OpenOrCreate, FileAccess.Write);
					// stream changes need to be written to storage stream
					if (this._writer != null)
					{
						this._writer.Flush();
					}
					this._stream.Flush();
					_stream.Seek(0, SeekOrigin.Begin);
					HandlePreable(fstream);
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
					if (fstream != null)
					{
						fstream.Close();
					}
				}
			}

			/// <summary>
			/// Guarantees the saved file starts with the UTF-8 byte order mark. If the buffer
			/// already begins with the 3-byte preamble, it is copied as is. Otherwise the 3 bytes
			/// are prepended, e.g. a 100-byte buffer becomes a 103-byte file. A buffer shorter than
			/// 3 bytes counts as not matching.
			/// </summary>
			private void HandlePreable(Stream fstream)
			{
				var preamble = Encoding.UTF8.GetPreamble();
				var ps = preamble.Length;
				var pbuffer = new byte[ps];
				_stream.Read(pbuffer, 0, ps);
				_stream.Seek(0, SeekOrigin.Begin);
				bool samePreamble = true;
				for (int i = 0; i < ps; i++)
				{
					if (preamble[i] != pbuffer[i])
					{
						samePreamble = false;
						break;
					}
				}

				if (samePreamble)
				{
					var buffer = new byte[_stream.Length];
					_stream.Read(buffer, 0, (int) _stream.Length);
					fstream.Write(buffer, 0, (int) _stream.Length);
					fstream.SetLength(_stream.Length);
				}
				else
				{
					var buffer = new byte[ps + _stream.Length];
					for (int i = 0; i < ps; i++)
					{
						buffer[i] = preamble[i];
					}
					_stream.Read(buffer, ps, (int) _stream.Length);
					fstream.Write(buffer, 0, buffer.Length);
					fstream.SetLength(buffer.Length);
				}
			}

			/// <summary>
			/// Writes the buffer exactly as held, with no byte order mark added. SetLength requires
			/// a target that supports it.
			/// </summary>
			public bool SaveToStream(Stream stream)
			{
				if (_stream == null)
				{
					return false;
				}
				try
				{
					// stream changes need to be written to storage stream
					if (this._writer != null)
					{
						this._writer.Flush();
					}
					this._stream.Flush();
					_stream.Seek(0, SeekOrigin.Begin);
					var bytes = new byte[_stream.Length];
					_stream.Read(bytes, 0, (int)_stream.Length);
					stream.Write(bytes, 0, (int)_stream.Length);
					stream.SetLength(_stream.Length);
					Modified = false;
					OnSaved();
					return true;
				}
				catch (IOException)
				{
					return false;
				}
			}

			#endregion

			/// <summary>
			/// With no existing file, the culture service generates a default definition plus a
			/// custom-properties fragment. The fragment marks a master report, a dashboard viewer
			/// type, or (when masterReport is given) a master reference; otherwise it is empty. An
			/// existing file is copied in whole. Returns null when no culture service is
			/// registered.
			/// </summary>
			private static Stream InitializeTemporaryStorage(string fileName, GrapeCity.ActiveReports.Design.DdrDesigner.ReportType reportType, string masterReport)
			{
				var stream = new MemoryStream();
				if (string.IsNullOrEmpty(fileName) || !(new FileInfo(fileName).Exists))
				{
					string frequest;
					if (reportType == GrapeCity.ActiveReports.Design.DdrDesigner.ReportType.Master)
					{
						frequest = "\t<CustomProperties>\r\n\t\t<CustomProperty>\r\n\t\t\t<Name>IsMaster</Name>\r\n\t\t\t<Value>True</Value>\r\n\t\t</CustomProperty>\r\n\t</CustomProperties>\r\n";
					}
					else if (reportType == GrapeCity.ActiveReports.Design.DdrDesigner.ReportType.CplDashboard)
					{
						frequest = "\t<CustomProperties>\r\n\t\t<CustomProperty>\r\n\t\t\t<Name>ViewerType</Name>\r\n\t\t\t<Value>Dashboard</Value>\r\n\t\t</CustomProperty>\r\n\t</CustomProperties>\r\n";
					}
					else
					{
						frequest = string.IsNullOrEmpty(masterReport)
							? string.Empty
							: string.Format("\t<CustomProperties>\r\n\t\t<CustomProperty>\r\n\t\t\t<Name>MasterReport</Name>\r\n\t\t\t<Value>{0}</Value>\r\n\t\t</CustomProperty>\r\n\t</CustomProperties>\r\n", masterReport);
					}
					var dcs = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
					if (dcs == null)
					{
						return null;
					}
					var content = dcs.GetDefaultReport(reportType, frequest);
					var bytes = Encoding.UTF8.GetBytes(content);
					stream.Write(bytes, 0, bytes.Length);
					return stream;
				}
				FileStream fs = null;
				try
				{
					fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
					var bytes = new byte[fs.Length];
					fs.Read(bytes, 0, (int)fs.Length);
					stream.Write(bytes, 0, (int)fs.Length);
					return stream;
				}
				finally
				{
					if (fs != null)
					{
						fs.Close();
					}
				}
			}

			private DocumentData()
			{
				this._isLoaded = false;
				this._writer = null;
			}
			
			#region DocumentData members

			/// <summary>
			/// Pushes any buffered writer output into the buffer and rewinds it before reading; an
			/// empty buffer yields null. The reader wraps the shared buffer, so disposing it also
			/// closes that buffer.
			/// </summary>
			public TextReader TextReader
			{
				get
				{
					if (this._stream == null)
					{
						return null;
					}

					// force update of file's tempDocument data 
					if (this._writer != null)
					{
						this._writer.Flush();
					}
					this._stream.Flush();
					this._stream.Seek(0, SeekOrigin.Begin);

					if (this._stream.Length == 0)
					{
						return null;
					}
					return new StreamReader(this._stream);
				}
			}

			/// <summary>
			/// One writer is reused for the document's lifetime. Pending output is flushed before
			/// the buffer is truncated to zero length, so each request starts a full rewrite of the
			/// definition.
			/// </summary>
			public TextWriter TextWriter
			{
				get
				{
					if (this._stream == null)
					{
						return null;
					}

					if (this._writer == null)
					{
						this._writer = new DocumentWriter(this);
					}
					else
					{
						this._writer.Flush();
					}
					this._stream.SetLength(0);
					return this._writer;
				}
			}

			public bool IsLoaded
			{
				get { return this._isLoaded; }
			}

			/// <summary>
			/// Every assignment of true raises DataChanged and marks the loader dirty. false only
			/// clears the field; clearing the loader's flag is left to ResetIsDirty.
			/// </summary>
			public bool Modified
			{
				get { return _modified; }
				set
				{
					_modified = value;
					if (_modified)
					{
						OnDataChanged();
						_loader.UpdateIsDirty(true);
					}
				}
			}

			public string Name
			{
				get { return this.reportName; }
			}

			public string Path
			{
				get { return this.FullName; }
			}

			#endregion

			/// <summary>
			/// Replaces the buffer with the content's UTF-8 bytes without a byte order mark and
			/// without setting Modified; the position is left at the end.
			/// </summary>
			public void ReloadContent(string content)
			{
				var bytes = Encoding.UTF8.GetBytes(content);
				_stream.SetLength(0);
				_stream.Write(bytes, 0, bytes.Length);
			}

			#region IDisposable Members

			/// <summary>
			/// After disposal _stream is null, so later saves return false and
			/// TextReader/TextWriter return null.
			/// </summary>
			public void Dispose()
			{
				if (isDisposed)
				{
					return;
				}
				if (_writer != null)
				{
					// closing Writer has as side effect file (document) stream being closed
					this._writer.Close();
					this._writer = null;
				}

				if (this._stream != null)
				{
					this._stream.Close();
					this._stream = null;
				}
				isDisposed = true;
			}

			#endregion

			#region Nested Types

			/// <summary>
			/// Only the Write(string) overload is intercepted to flag the document as modified.
			/// </summary>
			internal sealed class DocumentWriter : StreamWriter
			{
				/// <summary>
				/// Writer and DocumentData share one buffer. StreamWriter created this way encodes
				/// as UTF-8 without a byte order mark, which is why file saves prepend one.
				/// </summary>
				public DocumentWriter(DocumentData docData) : base(docData._stream)
				{
					_docData = docData;
				}

				public override void Write(string str)
				{
					base.Write(str);
					_docData.OnModifying();
				}

				private readonly DocumentData _docData;
			}

			#endregion
		}
	}
}
