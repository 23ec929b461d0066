/*
 * Wraps one web project item (Global.asax, handler, service, page, control or web.config) so that
 * conversion can rewrite the item and its code-behind files. CreateWebFile chooses the subclass
 * from the file name. The constructor records the child files, either from nested project items
 * or, when there are none, from a web site item's related files. The base Modify closes or saves
 * the item, reads it, passes the text through the subclass's ProcessContent, writes it back, and
 * then runs the project's code processor on each child inside a load/unload of the web item.
 * Almost every DTE access checks it is on the UI thread.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Windows.Forms.Design;

	using EnvDTE;

	using Microsoft.VisualStudio.Shell.Interop;

	using VsWebSite;

	using ThreadHelper = Microsoft.VisualStudio.Shell.ThreadHelper;

	internal abstract class WebFile : IConvertableProjectItem, IDisposable
	{
		#region Fields

		private readonly string _projectItemFileName;
		private readonly ProjectItem _projectItem;
		private readonly ProcessingMode _processingMode;
		private readonly IList<string> _childFiles;
		private readonly IList<ProjectItem> _allChildItems;
		protected Encoding Encoding;

		#endregion Fields 

		#region Properties

		protected ProcessingMode ProcessingMode
		{
			get { return _processingMode; }
		}

		public Project ContainingProject
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return _projectItem?.ContainingProject;
			}
		}

		public string MainFile
		{
			get { return _projectItemFileName; }
		}

		public IList<string> ChildFiles
		{
			get { return _childFiles; }
		}

		#endregion Properties 

		#region Methods

		/// <summary>
		/// Returns null for any other file name, so callers must handle items that are not
		/// converted. Pages, user controls and web.config always get FullUpdate whatever mode is
		/// passed, which also makes their CanBeSkipped false. The web.config test is a suffix
		/// match, so a name such as "myweb.config" matches too.
		/// </summary>
		public static WebFile CreateWebFile(EnvDTE._DTE dte, ProcessingMode processingMode, ProjectItem webItem, IUIService uiService, Encoding encoding)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			var name = Path.GetFileName(webItem.FileNames[0]);
			if (name.Equals("GLOBAL.ASAX", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new AsaxFile(processingMode, webItem, uiService, encoding);
			}
			if (name.EndsWith(".ASHX", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new AshxFile(processingMode, webItem, uiService, encoding);
			}
			if (name.EndsWith(".ASMX", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new AsmxFile(processingMode, webItem, uiService, encoding);
			}
			if (name.EndsWith(".ASCX", System.StringComparison.InvariantCultureIgnoreCase)
				|| name.EndsWith(".ASPX", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new AspxFile(ProcessingMode.FullUpdate, webItem, uiService, encoding);
			}
			if (name.EndsWith("web.config", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new WebConfigFile(dte, ProcessingMode.FullUpdate, webItem, uiService, encoding);
			}
			return null;
		}

        /// <summary>
        /// Child files come from nested project items when there are any, and the early return then
        /// skips the web site lookup. Otherwise the related files of a web site item are used, and
        /// a FileNotFoundException during that lookup leaves the lists empty.
        /// </summary>
        protected WebFile(ProcessingMode processingMode, ProjectItem webItem, IUIService uiService, Encoding encoding)
		{
			_childFiles = new List<string>();
			_allChildItems = new List<ProjectItem>();
			if (webItem != null)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
			}

			_processingMode = processingMode;
			_projectItem = webItem;
			_projectItemFileName = _projectItem?.FileNames[0];
			Encoding = encoding;

			if (_projectItem != null && _projectItem.ProjectItems != null && _projectItem.ProjectItems.Count > 0)
			{
				foreach (ProjectItem childItem in _projectItem.ProjectItems)
				{
					_allChildItems.Add(childItem);
					_childFiles.Add(childItem.FileNames[0]);
				}
				return;
			}

			try
			{
				WebProjectInit();
			}
			catch (FileNotFoundException) { }
		}

		public void Dispose()
		{
		}

		private void WebProjectInit()
		{
			if (_projectItem != null)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
			}

			var webItem = _projectItem?.Object as VSWebProjectItem;
			if (webItem != null)
			{
				webItem.Load();
				try
				{
					if (webItem.ProjectItem != null)
					{
						// RelatedFiles is a COM collection indexed from 1, hence the loop runs
						// from 1 to Count inclusive.
						for (int i = 1; i <= webItem.RelatedFiles.Count; i++)
						{
							var item = webItem.RelatedFiles.Item(i);
							if (item != null)
							{
								_allChildItems.Add(item);
								_childFiles.Add(item.FileNames[0]);
							}
						}
					}
				}
				finally
				{
					// The item is unloaded even if reading the related files throws, so every Load
					// here is paired with an Unload.
					webItem.Unload();
				}
			}
		}

		/// <summary>
		/// Returns false without touching the file when the context has no code processor for the
		/// containing project. The item is read and written with the same Encoding, and
		/// FileMode.Create truncates the file before the processed text is written.
		/// </summary>
		public virtual bool Modify(IConvertationContext context)
		{
			var codeProcessor = context.FindCodeProcessor(ContainingProject);
			if (codeProcessor == null)
			{
				return false;
			}

			ThreadHelper.ThrowIfNotOnUIThread();
			// An open document is closed with a save prompt, and an unopened but modified item is
			// saved, so the disk content read next matches the editor.
			if (_projectItem?.Document != null)
			{
				_projectItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
			}
			else if (_projectItem != null && !_projectItem.Saved)
			{
				_projectItem.Save();
			}

			string content = ReadFile(Encoding);
			content = content.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
			content = ProcessContent(content, codeProcessor.GetAssemblyAlias(_projectItem));
			using (var fss = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
			using (var sw = new StreamWriter(fss, Encoding))
			{
				sw.Write(content);
			}

			// Each child is flushed to disk the same way before the code processor edits it. A web
			// item that cannot be loaded because its file is missing is skipped silently, but
			// ModifyCode still runs for that child.
			foreach (ProjectItem childItem in _allChildItems)
			{
				if (childItem.Document != null)
				{
					childItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
				}
				else if (!childItem.Saved)
				{
					childItem.Save();
				}

				var fileName = childItem.FileNames[0];

				try
				{
					WebProjectItemLoad();
				}
				catch (FileNotFoundException) { }
				try
				{
					codeProcessor.ModifyCode(childItem, _processingMode);
				}
				finally
				{
					try
					{
						WebProjectItemUnload();
					}
					catch (FileNotFoundException) { }
				}
			}
			return true;
		}

		protected abstract string ProcessContent(string content, string assemblyAlias);

		/// <summary>
		/// Passing null leaves the choice of encoding to ARReportConverter.CreateStreamReader.
		/// </summary>
		protected virtual string ReadFile(Encoding encodingToRead = null)
		{
			using (var fss = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var sr = ARReportConverter.CreateStreamReader(fss, encodingToRead))
			{
				return sr.ReadToEnd();
			}
		}

		private void WebProjectItemLoad()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var webItem = _projectItem?.Object as VSWebProjectItem;
			if (webItem != null)
			{
				webItem.Load();
			}
		}

		private void WebProjectItemUnload()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var webItem = _projectItem?.Object as VSWebProjectItem;
			if (webItem != null)
			{
				webItem.Unload();
			}
		}

		public override string ToString()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return _projectItem?.FileNames[0];
		}

		public string GetDisplayName()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return _projectItem?.FileNames[0];
		}

		/// <summary>
		/// True only for items created with a mode other than FullUpdate.
		/// </summary>
		public bool CanBeSkipped
		{
			get { return _processingMode != ProcessingMode.FullUpdate; }
		}

		public void Delete()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_projectItem?.Delete();
		}

		#endregion Methods 
	}
}
