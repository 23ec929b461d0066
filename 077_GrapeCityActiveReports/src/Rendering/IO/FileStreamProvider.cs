using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
#pragma warning disable 618

namespace GrapeCity.ActiveReports.Rendering.IO
{
	/// <summary>
	/// Provides stream managment for file.
	/// </summary>
	public class FileStreamProvider : StreamProvider
	{
		private readonly System.IO.DirectoryInfo _baseOutputDirectory;
		private readonly string _outputFileNamePrefix;
		private FileStreamInfo _primaryStream;
		private readonly List<FileStreamInfo> _secondaryStreams;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileStreamProvider" /> class.
		/// </summary>
		/// <param name="baseOutputDirectory">The base output directory.</param>
		/// <param name="outputFileNamePrefix">The output file name prefix.</param>
		/// <exception cref="ArgumentNullException">baseOutputDirectory</exception>
		public FileStreamProvider(System.IO.DirectoryInfo baseOutputDirectory, string outputFileNamePrefix)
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
			_secondaryStreams = new List<FileStreamInfo>();
		}
		
		/// <summary>
		/// If true, a file can be overwritten.  If false, a new file will be
		/// created everytime instead.
		/// </summary>
		public bool OverwriteOutputFile { get; set; }

		/// <summary>
		/// Creates the primary output stream.
		/// </summary>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="fileExtension">The file extension.</param>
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

			var primaryStream = new FileStreamInfo(
				OverwriteOutputFile ? GetFile(fileExtension, OutputFileNamePrefix) : GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix),
				mimeType,
				OverwriteOutputFile);
			_primaryStream = primaryStream;
			return primaryStream;
		}
		
		/// <summary>
		/// Creates the secondary output stream.
		/// </summary>
		/// <param name="relativeName">The relative name.</param>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="fileExtension">The file extension.</param>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string fileExtension)
		{
			if (relativeName == null)
			{
				relativeName = string.Empty;
			}

			if (string.IsNullOrEmpty(fileExtension))
			{
				throw new InvalidOperationException("A file extension has not been specified.");
			}

			var file = OverwriteOutputFile ? GetFile(fileExtension, OutputFileNamePrefix + relativeName) : GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix + relativeName);
			var secondaryStream = new FileStreamInfo(file, mimeType, OverwriteOutputFile);
			_secondaryStreams.Add(secondaryStream);
			return secondaryStream;
		}

		/// <summary>
		/// Gets the primary output stream.
		/// </summary>
		/// <returns></returns>
		public override StreamInfo GetPrimaryStream() => _primaryStream;

		/// <summary>
		/// Gets the secondary streams.
		/// </summary>
		/// <returns>
		/// Array of streams.
		/// </returns>
		public override StreamInfo[] GetSecondaryStreams()
		{
			var result = _secondaryStreams.ToArray();
			return result;
		}
		
		
		/// <summary>
		/// Gets the file.
		/// </summary>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="fileExtension">The file extension.</param>
		/// <param name="prefix">The prefix.</param>
		/// <returns></returns>
		protected virtual System.IO.FileInfo GetUniqueFile(string mimeType, string fileExtension, string prefix)
		{
			// Finds a free name: first prefix.ext, then prefix_00 to prefix_99, then a hexadecimal
			// tick timestamp that is retried after a spin wait until unused.
			if (!fileExtension.StartsWith("."))
			{
				fileExtension = "." + fileExtension;
			}

			// A prefix already ending in the extension is stripped so the extension is not
			// doubled, e.g. "report.pdf" stays "report.pdf" rather than "report.pdf.pdf".
			if (System.IO.Path.GetExtension(prefix) == fileExtension)
			{
				prefix = System.IO.Path.GetFileNameWithoutExtension(prefix);
			}

			var filename = prefix + fileExtension;
			var filepath = System.IO.Path.Combine(BaseOutputDirectory.FullName, filename);
			if (!File.Exists(filepath))
			{
				return new System.IO.FileInfo(filepath);
			}
			
			
			for (var i = 0; i < 100; i++)
			{
				filename = string.Format("{0}_{1:d2}{2}", prefix, i, fileExtension);
				filepath = System.IO.Path.Combine(BaseOutputDirectory.FullName, filename);
				if (!File.Exists(filepath))
				{
					return new System.IO.FileInfo(filepath);
				}
			}
	
			
			var file_exists = false;
			do
			{
				var timestamp = System.DateTime.Now.Ticks.ToString("x", CultureInfo.InvariantCulture);
				filename = prefix + timestamp + fileExtension;
				filepath = System.IO.Path.Combine(BaseOutputDirectory.FullName, filename);
				file_exists = File.Exists(filepath);
		
				if (file_exists)
				{
					Thread.SpinWait(1000000);
				}
			}
			while (file_exists);

			return new System.IO.FileInfo(filepath);
		}

		private System.IO.FileInfo GetFile(string fileExtension, string baseFileName)
		{
			if (!fileExtension.StartsWith("."))
			{
				fileExtension = "." + fileExtension;
			}
			
			var cleanFilePath = baseFileName;
			// Appends the extension only when the name does not already end with it.
			if (System.IO.Path.GetExtension(baseFileName) != fileExtension)
			{
				cleanFilePath += fileExtension;
			}

			return new System.IO.FileInfo(System.IO.Path.Combine(BaseOutputDirectory.FullName, cleanFilePath));
		}

		/// <summary>
		/// Closes and deletes the files created so far.
		/// </summary>
		public override void CleanUpOnError()
		{
			_primaryStream?.CleanUp();

			foreach (var secondaryStream in _secondaryStreams)
			{
				secondaryStream?.CleanUp();
			}

			base.CleanUpOnError();
		}
		
		private sealed class FileStreamInfo : StreamInfo
		{
			private readonly System.IO.FileInfo _file;
			private readonly bool _overwrite;
			private FileStream _stream;

			/// <summary>
			/// The base constructor uses fileInfo before the null check, so a null argument fails
			/// there first.
			/// </summary>
			public FileStreamInfo(System.IO.FileInfo fileInfo, string mimeType, bool overwrite)
				: base(new Uri(fileInfo.FullName), mimeType)
			{
				if (fileInfo == null)
				{
					throw new ArgumentNullException("fileInfo");
				}

				_file = fileInfo;
				_overwrite = overwrite;
			}

			public override Stream OpenStream()
			{
				// Without overwrite, OpenOrCreate opens an existing file without truncating it.
				var openMode = _overwrite ? FileMode.Create : FileMode.OpenOrCreate;
				_stream = (_file.Open(openMode, FileAccess.ReadWrite));

				return _stream;
			}

			/// <summary>
			/// Closes the stream if it was opened, then deletes the file.
			/// </summary>
			internal void CleanUp()
			{
				_stream?.Close();
				_file.Delete();
			}
		}

		protected System.IO.DirectoryInfo BaseOutputDirectory => _baseOutputDirectory;

		protected string OutputFileNamePrefix => _outputFileNamePrefix;
	}
}
