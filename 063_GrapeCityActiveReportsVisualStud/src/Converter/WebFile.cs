/*
 * Base class for converting ASP.NET markup files. CreateWebFile picks a subclass from the file
 * name. Modify reads the main file, applies a fixed sample-namespace replacement and the
 * subclass's ProcessContent, overwrites the file, then hands each child file to the project's code
 * processor. Reading uses the Encoding field when it is set and otherwise picks an encoding from
 * the file bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public abstract class WebFile : IConvertableProjectItem
	{
		private readonly string _mainFilePath;
		private readonly IList<string> _childFilePaths;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		protected readonly ProcessingMode ProcessingMode;
		protected Encoding Encoding;

		public bool ShouldDelete { get; protected set; }

		/// <summary>
		/// Global.asax is checked before the extension tests. ASPX and ASCX files always get
		/// FullUpdate whatever mode is passed, so they are never skippable. Only AspxFile receives
		/// the assembly mapper, viewer version and public key token, and any other file name
		/// returns null.
		/// </summary>
		public static WebFile CreateWebFile(ProcessingMode processingMode, string mainFilePath, IEnumerable<string> childFilePaths, string projectName, string projectFilePath, string projectKind, Encoding encoding, Func<string, string> assemblyMapper, string webViewerAssemblyVersion, string publicKeyToken)
		{
			var fileName = Path.GetFileName(mainFilePath);
			if (fileName.Equals("GLOBAL.ASAX", StringComparison.InvariantCultureIgnoreCase))
			{
				return new AsaxFile(processingMode, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding);
			}

			if (fileName.EndsWith(".ASHX", StringComparison.InvariantCultureIgnoreCase))
			{
				return new AshxFile(processingMode, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding);
			}

			if (fileName.EndsWith(".ASCX", StringComparison.InvariantCultureIgnoreCase) || fileName.EndsWith(".ASPX", StringComparison.InvariantCultureIgnoreCase))
			{
				return new AspxFile(ProcessingMode.FullUpdate, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding, assemblyMapper, webViewerAssemblyVersion, publicKeyToken);
			}

			return null;
		}

		protected WebFile(ProcessingMode processingMode, string mainFilePath, IEnumerable<string> childFilePaths, string projectName, string projectFilePath, string projectKind, Encoding encoding)
		{
			ProcessingMode = processingMode;
			_mainFilePath = mainFilePath;
			// Copied into a new list so later changes to the caller's sequence do not affect this
			// item; null becomes an empty list.
			_childFilePaths = childFilePaths != null
				? new List<string>(childFilePaths)
				: new List<string>();
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			Encoding = encoding;
		}

		public void Dispose()
		{
		}

		#region IConvertableProjectItem Members
		public string ProjectName => _projectName;
		public string ProjectFilePath => _projectFilePath;
		public string ProjectKind => _projectKind;
		public string MainFile => _mainFilePath;

		public IList<string> ChildFiles => _childFilePaths;

		public bool CanBeSkipped => ProcessingMode != ProcessingMode.FullUpdate;

		public string GetDisplayName() => _mainFilePath;

		public override string ToString() => _mainFilePath;

		/// <summary>
		/// Returns false without touching any file when the context has no code processor for this
		/// project. FileMode.Create truncates the main file before writing. Child files are
		/// processed with the same encoding and mode only after the main file is saved.
		/// </summary>
		public virtual bool Modify(IConversionContext context, CancellationToken ct = new CancellationToken())
		{
			var codeProcessor = context.FindCodeProcessor(ProjectName);
			if (codeProcessor == null)
				return false;

			var content = ReadFile(Encoding);
			content = content.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
			content = ProcessContent(content, string.Empty);
			using (var file = new FileStream(_mainFilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using (var writer = new StreamWriter(file, Encoding))
				{
					writer.Write(content);
				}
			}

			foreach (var childFile in _childFilePaths)
			{
				codeProcessor.ModifyFile(childFile, Encoding, ProcessingMode);
			}
			return true;
		}

		protected abstract string ProcessContent(string content, string assemblyAlias);

		protected virtual string ReadFile(Encoding encodingToRead = null)
		{
			using (var file = new FileStream(_mainFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var reader = CreateStreamReader(file, encodingToRead))
				{
					return reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Order of choice: an explicit encoding, honoring byte order marks only if it has a
		/// preamble; then UTF-8 with BOM detection when a BOM exists; then UTF-8 without BOM when
		/// the helper reports UTF-8; otherwise UTF-8 with detection off.
		/// </summary>
		private static StreamReader CreateStreamReader(FileStream file, Encoding encodingToRead)
		{
			if (encodingToRead != null)
			{
				bool isUtf8BomEncoding = encodingToRead.GetPreamble().Length > 0;
				return new StreamReader(file, encodingToRead, isUtf8BomEncoding);
			}
			else if (EncodingHelper.IsFileBOMExist(file))
			{
				return new StreamReader(file, Encoding.UTF8, true);
			}
			else if (EncodingHelper.IsUTF8Encoding(file))
			{
				return new StreamReader(file, new UTF8Encoding(false), false);
			}
			return new StreamReader(file, Encoding.UTF8, false);
		}
		#endregion
	}
}
