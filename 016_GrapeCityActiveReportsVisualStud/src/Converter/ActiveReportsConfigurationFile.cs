/*
 * Wraps a Visual Studio project item named ActiveReports.config so the converter can rewrite it.
 * CreateConfigFile compares the file name case-insensitively and returns null for any other file.
 * The constructor records the item together with its nested items, and the nested items' first
 * file names become ChildFiles. Modify saves or closes those items, then reads the main file with
 * the given encoding, passes the text through ConfigProcessor.ModifyConfig and overwrites the
 * file. DTE members must be used on the UI thread, so most entry points assert that they are on
 * it.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	using EnvDTE;
	using Microsoft.VisualStudio.Shell;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Windows.Forms.Design;

	internal class ActiveReportsConfigurationFile : IConvertableProjectItem, IDisposable
	{
		private readonly string _projectItemFileName;
		private readonly ProjectItem _projectItem;
		private readonly ProcessingMode _processingMode;
		private readonly IList<string> _childFiles = new List<string>();
		private readonly IList<ProjectItem> _allItems = new List<ProjectItem>();

		protected Encoding Encoding;

		/// <summary>
		/// _allItems holds the config item first and then each nested item, while _childFiles holds
		/// only the nested items' first file names.
		/// </summary>
		public ActiveReportsConfigurationFile(ProcessingMode processingMode, ProjectItem codeItem,
			IUIService uiService, Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(ActiveReportsConfigurationFile));
			_projectItem = codeItem;
			_projectItemFileName = _projectItem.FileNames[0];
			_processingMode = processingMode;
			Encoding = encodingToWrite;

			_allItems.Add(_projectItem);
			if(_projectItem.ProjectItems != null)
			{
				foreach(ProjectItem projectItem in _projectItem.ProjectItems)
				{
					_allItems.Add(projectItem);
					_childFiles.Add(projectItem.FileNames[0]);
				}
			}
		}

		public static ActiveReportsConfigurationFile CreateConfigFile(_DTE dte, ProcessingMode processingMode, ProjectItem configItem, IUIService uiService, Encoding encoding)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateConfigFile));
			if(Path.GetFileName(configItem.FileNames[0]).Equals("ActiveReports.config", StringComparison.InvariantCultureIgnoreCase))
			{
				return new ActiveReportsConfigurationFile(processingMode, configItem, uiService, encoding);
			}

			return null;
		}

		public void Dispose()
		{
		}

		public Project ContainingProject
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return _projectItem.ContainingProject;
			}
		}

		public string MainFile
		{
			get
			{
				return _projectItemFileName;
			}
		}

		public IList<string> ChildFiles
		{
			get
			{
				return _childFiles;
			}
		}

		public bool Modify(IConvertationContext context)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			foreach(var projectItem in _allItems)
			{
				// In FullUpdate mode an open document is closed with a save prompt; otherwise an
				// unsaved item is saved, so the file on disk is current before it is read.
				if(projectItem.Document != null && _processingMode == ProcessingMode.FullUpdate)
					projectItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
				else if(!projectItem.Saved)
					projectItem.Save();

				var configText = ReadFile(Encoding);
				var newConfigText = ConfigProcessor.ModifyConfig(configText);

				// FileMode.Create truncates the existing file, so shorter output leaves no
				// trailing old text.
				using(var fileStream = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					using(var writer = new StreamWriter(fileStream, Encoding))
						writer.Write(newConfigText);
				}
			}
			return true;
		}

		private string ReadFile(Encoding encoding)
		{
			// The same encoding is used for reading as for writing back in Modify.
			using(var fileStream = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using(var reader = ARReportConverter.CreateStreamReader(fileStream, encoding))
				return reader.ReadToEnd();
		}

		public override string ToString()
		{
			return _projectItemFileName;
		}

		public string GetDisplayName()
		{
			return _projectItemFileName;
		}

		/// <summary>
		/// Always false, so this item is never skipped.
		/// </summary>
		public bool CanBeSkipped { get { return false; } }
	}
}
