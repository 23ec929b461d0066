using System;
using System.Globalization;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Rendering.IO
{
	/// <summary>
	/// An implementation of the <see cref="IStreamProvider"/> interface
	/// that provides capability to create output at the specified <see cref="DirectoryInfo"/>.
	/// </summary>
	public class FileStreamProvider : StreamProvider
	{
		private FileStreamInfo _primaryStream;
		private readonly System.Collections.Generic.List<FileStreamInfo> _secondaryStreams;
		private readonly DirectoryInfo _baseOutputDirectory;
		private readonly string _outputFileNamePrefix;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileStreamProvider"/> class.
		/// </summary>
		/// <param name="baseOutputDirectory">The base output directory.</param>
		/// <param name="outputFileNamePrefix">The output file name prefix.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="baseOutputDirectory"/> is <see langword="null"/>.</exception>
		public FileStreamProvider(DirectoryInfo baseOutputDirectory, string outputFileNamePrefix)
		{
			if (baseOutputDirectory == null)
			{
				throw new ArgumentNullException("baseOutputDirectory");
			}

			if (outputFileNamePrefix == null)
			{
				outputFileNamePrefix = string.Empty;
			}

			_outputFileNamePrefix = outputFileNamePrefix;
			_baseOutputDirectory = baseOutputDirectory;
			_primaryStream = null;
			_secondaryStreams = new System.Collections.Generic.List<FileStreamInfo>();
		}

		/// <summary>
		/// Gets or sets a value indicating whether overwrite <see cref="FileStreamInfo" />.
		/// </summary>
		/// <value>
		/// <see langword="true" /> if overwrite <see cref="FileStreamInfo" />; otherwise, <see langword="false" />.
		/// </value>
		public bool OverwriteOutputFile { get; set; }

		/// <summary>
		/// Creates the primary stream with the provided <paramref name="fileExtension"/> extension.
		/// </summary>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="fileExtension">The suggested file extension.</param>
		/// <returns>The created primary stream.</returns>
		/// <exception cref="InvalidOperationException">If <paramref name="fileExtension"/> is <see langword="null"/> or empty or If the <see cref="FileStreamInfo"/> has been created already.</exception>
		public override StreamInfo CreatePrimaryStream(string mimeType, string fileExtension)
		{
			if (string.IsNullOrEmpty(fileExtension))
			{
				throw new InvalidOperationException("A file extension has not been specified.");
			}

			if (_primaryStream != null)
			{
				throw new InvalidOperationException("primary stream already created.");
			}

			var stream = new FileStreamInfo(
				overwrite: OverwriteOutputFile,
				fileInfo: OverwriteOutputFile ?
					GetFile(fileExtension, OutputFileNamePrefix) :
					GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix),
				mimeType: mimeType);

			_primaryStream = stream;
			return _primaryStream;
		}

		/// <summary>
		/// Creates the secondary stream with the provided <paramref name="relativeName"/> relative
		/// name and <paramref name="fileExtension"/> extension.
		/// </summary>
		/// <param name="relativeName">Relative name of the stream, e.g. relative
		/// file path, relative to the current working directory.</param>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="fileExtension">The suggested file extension.</param>
		/// <returns>The created secondary stream.</returns>
		/// <exception cref="InvalidOperationException">If <paramref name="fileExtension"/> is <see langword="null"/> or empty.</exception>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string fileExtension)
		{
			if (relativeName == null) relativeName = string.Empty;

			if (string.IsNullOrEmpty(fileExtension))
			{
				throw new InvalidOperationException("A file extension has not been specified.");
			}
			FileStreamInfo result = new FileStreamInfo(
				overwrite: OverwriteOutputFile,
				fileInfo: OverwriteOutputFile ?
					GetFile(fileExtension, OutputFileNamePrefix + relativeName) :
					GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix + relativeName),
				mimeType: mimeType);
			_secondaryStreams.Add(result);
			return result;
		}

		/// <summary>
		/// Gets the created primary <see cref="StreamInfo"/>.
		/// </summary>
		/// <returns>The created primary stream.</returns>
		public override StreamInfo GetPrimaryStream()
		{
			return _primaryStream;
		}

		/// <summary>
		/// Gets the created secondary <see cref="StreamInfo"/> objects,
		/// if available - otherwise an empty array.
		/// </summary>
		/// <returns>The created secondary streams.</returns>
		public override StreamInfo[] GetSecondaryStreams()
		{
			var result = _secondaryStreams.ToArray();
			return result;
		}

		/// <summary>
		/// Gets the unique file.
		/// </summary>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="fileExtension">The file extension.</param>
		/// <param name="prefix">The prefix.</param>
		/// <returns>Unique file instance</returns>
		protected virtual FileInfo GetUniqueFile(string mimeType, string fileExtension, string prefix)
		{
			if (!fileExtension.StartsWith("."))
			{
				fileExtension = "." + fileExtension;
			}

			if (Path.GetExtension(prefix) == fileExtension)
			{
				prefix = prefix.Substring(0, prefix.Length - fileExtension.Length);
			}

			string fileName = prefix + fileExtension;
			string filePath = Path.Combine(BaseOutputDirectory.FullName, fileName);

			if (!File.Exists(filePath))
			{
				return new FileInfo(filePath);
			}

			// Looks like the file already exists...
			const int MAX_ATTEMPTS = 100;
			for (int i = 0; i < MAX_ATTEMPTS; ++i)
			{
				fileName = string.Format("{0}_{1:d2}{2}", prefix, i, fileExtension);
				fileName = Path.Combine(BaseOutputDirectory.FullName, fileName);
				if (!File.Exists(fileName))
				{
					return new FileInfo(fileName);
				}
			}

			bool exists;
			do
			{
				string extra = DateTime.Now.Ticks.ToString("x", CultureInfo.InvariantCulture);
				fileName = prefix + extra + fileExtension;
				fileName = Path.Combine(BaseOutputDirectory.FullName, fileName);

				exists = File.Exists(fileName);
				if (exists)
					Thread.SpinWait(1000000);
			} while (exists);

			return new FileInfo(fileName);
		}

		/// <summary>
		/// Gets the specified file.
		/// </summary>
		/// <param name="ext">The path extension.</param>
		/// <param name="path">The path.</param>
		/// <returns></returns>
		private FileInfo GetFile(string ext, string path)
		{
			if (!ext.StartsWith(".")) ext = "." + ext;

			string filePath = path;

			if (Path.GetExtension(path) != ext)
				filePath = filePath + ext;

			return new FileInfo(Path.Combine(BaseOutputDirectory.FullName, filePath));
		}

		/// <summary>
		/// Tries to clean up after an error has occurred (for example: delete temporary files).
		/// </summary>
		public override void CleanUpOnError()
		{
			if (_primaryStream != null)
				_primaryStream.CleanUp();

			foreach (FileStreamInfo f in _secondaryStreams)
			{
				if (f != null)
					f.CleanUp();
			}
			base.CleanUpOnError();
		}

		/// <summary>
		/// Gets the base directory into which the specified target is rendered.
		/// </summary>
		/// <value>The base directory into which the specified target is rendered.</value>
		protected DirectoryInfo BaseOutputDirectory
		{
			get
			{
				return _baseOutputDirectory;
			}
		}

		/// <summary>
		/// Gets the name of the output file name prefix.
		/// </summary>
		/// <value>The name of the output file name prefix.</value>
		protected string OutputFileNamePrefix
		{
			get
			{
				return _outputFileNamePrefix;
			}
		}

		private sealed class FileStreamInfo : StreamInfo
		{
			private readonly FileInfo _file;
			private readonly bool _overwrite;
			private FileStream _stream;

			public FileStreamInfo(FileInfo fileInfo, string mimeType, bool overwrite)
				: base(new Uri(fileInfo.FullName), mimeType)
			{
				if (fileInfo == null) throw new ArgumentNullException("fileInfo");
				_file = fileInfo;
				_overwrite = overwrite;
			}

			public override Stream OpenStream()
			{
				_stream = _file.Open(
					_overwrite ? FileMode.Create : FileMode.OpenOrCreate,
					FileAccess.ReadWrite);

				return _stream;
			}

			internal void CleanUp()
			{
				if (_stream != null)
					_stream.Close();
				_file.Delete();
			}
		}
	}
}
