/*
 * Wraps a platform-independent CodeFile so that a code item in a Visual Studio project can be
 * converted. CreateCodeFile gathers the item's path, its child paths and the containing project's
 * name, file and kind, and returns null when CodeFile.CreateCodeFile returns null. Modify first
 * settles the editor state of the main item and each child through DTE, closing open documents or
 * saving unsaved items, and only then hands off to the inner CodeFile. The remaining members
 * forward to the inner object, and both entry points must run on the UI thread.
 */
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsCodeFile : IConvertableProjectItem
	{
		private readonly CodeFile _inner;
		private readonly ProcessingMode _processingMode;
		private readonly IList<IProjectItemAdapter> _allItems;

		public static VsCodeFile? CreateCodeFile(ProcessingMode processingMode, IProjectItemAdapter codeItem, System.Windows.Forms.Design.IUIService uiService,
			Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			string codeFile = codeItem.GetFilePath();
			var isWebSite = WebUtils.IsWebSiteProject(codeItem.ContainingProject.Kind);
			var childFiles = codeItem.GetChildren().Select(x => x.GetFilePath()).ToList();
			var inner = CodeFile.CreateCodeFile(processingMode, isWebSite, codeFile, childFiles, codeItem.ContainingProject.Name,
				codeItem.ContainingProject.FileName, codeItem.ContainingProject.Kind, encodingToWrite);
			if (inner == null)
				return null;
			// The main item comes first, followed by its children in the order GetChildren returns
			// them; Modify walks this list.
			var allItems = new List<IProjectItemAdapter> { codeItem };
			allItems.AddRange(codeItem.GetChildren());
			return new VsCodeFile(inner, processingMode, allItems);
		}

		private VsCodeFile(CodeFile inner, ProcessingMode processingMode, IList<IProjectItemAdapter> allItems)
		{
			_inner = inner;
			_processingMode = processingMode;
			_allItems = allItems;
		}

		public void Dispose()
		{
		}

		public string ProjectName => _inner.ProjectName;
		public string ProjectFilePath => _inner.ProjectFilePath;

		public string ProjectKind => _inner.ProjectKind;

		public string MainFile => _inner.MainFile;
		public IList<string> ChildFiles => _inner.ChildFiles;
		public bool CanBeSkipped => _inner.CanBeSkipped;

		public bool Modify(IConversionContext context, CancellationToken ct = default)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (var item in _allItems)
			{
				// The hard cast requires every adapter in the list to be a DteProjectItemAdapter;
				// any other adapter type throws InvalidCastException.
				var currentItem = ((DteProjectItemAdapter)item).CurrentItem;
				if (currentItem is EnvDTE.ProjectItem projItem)
				{
					// Reading Document can throw COMException while Visual Studio is busy;
					// document then stays null and the item is handled as not open.
					EnvDTE.Document? document = null;
					try
					{
						document = projItem.Document;
					}
					catch (COMException)
					{
						//if VS is busy
					}
					// Defaults to true, so a failed read of Saved never triggers a save.
					var saved = true;
					try
					{
						saved = projItem.Saved;
					}
					catch (COMException)
					{
						//if VS is busy
					}
					// An open document is closed, prompting about unsaved changes, when converting
					// a report or when the inner file needs textual replacements. Otherwise an
					// unsaved item is saved, whether it is open or not.
					if (document != null && (_processingMode == ProcessingMode.ConvertReport || _inner.RequiredTextualReplacements))
						document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
					else if (!saved)
						projItem.Save(string.Empty);
				}
			}
			return _inner.Modify(context, default);
		}

		public string GetDisplayName() => _inner.GetDisplayName();

		public override string ToString() => _inner.ToString();
	}
}
