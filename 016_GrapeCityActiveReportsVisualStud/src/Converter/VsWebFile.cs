/*
 * Wraps a platform-independent WebFile so that a web item and its children can be converted inside
 * Visual Studio. CreateWebFile collects the child adapters and paths, builds the inner WebFile
 * with the assembly mapper, a viewer version and a fixed token, and returns null when
 * WebFile.CreateWebFile returns null. Modify closes open documents or saves unsaved items for the
 * main item and each child, then loads the VSWebProjectItem when possible. It runs the inner
 * conversion, deletes the main item when the inner file asks for that, and unloads the web item in
 * finally only if it was loaded. The other members forward to the inner object.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using VsWebSite;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsWebFile : IConvertableProjectItem
	{
		private readonly WebFile _inner;
		private readonly ProcessingMode _processingMode;
		private readonly IProjectItemAdapter _mainItem;
		private readonly IList<IProjectItemAdapter> _allChildItems;

		public static VsWebFile? CreateWebFile(ProcessingMode processingMode, IProjectItemAdapter webItem, Encoding encoding)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			string webFile = webItem.GetFilePath();
			// Children are collected in a single pass, so adapters and paths stay in the same
			// order.
			var allChildFiles = new List<string>();
			var allChildItems = new List<IProjectItemAdapter>();
			foreach (var child in webItem.GetChildren())
			{
				allChildItems.Add(child);
				allChildFiles.Add(child.GetFilePath());
			}
			// The viewer version keeps the text before the first '-' and appends ".0", so a
			// version such as 1.2.3-beta becomes 1.2.3.0.
			var inner = WebFile.CreateWebFile(processingMode, webFile, allChildFiles, webItem.ContainingProject.Name,
				webItem.ContainingProject.FileName, webItem.ContainingProject.Kind, encoding,
				AssemblyNameMapper.MapAssembly, InstallationPack.JsViewerVersion.Split('-')[0] + ".0", "cc4967777c49a3ff");
			if (inner == null)
				return null;
			return new VsWebFile(inner, processingMode, webItem, allChildItems);
		}

		private VsWebFile(WebFile inner, ProcessingMode processingMode, IProjectItemAdapter mainItem, IList<IProjectItemAdapter> allChildItems)
		{
			_inner = inner;
			_processingMode = processingMode;
			_mainItem = mainItem;
			_allChildItems = allChildItems;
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
			// An open document is closed with a save prompt whatever the processing mode; an item
			// that is not open is saved when it has unsaved changes.
			var dteItem = (_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem;
			if (dteItem?.Document != null)
				dteItem.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
			else if (!dteItem.Saved)
				dteItem.Save(string.Empty);
			// Children are handled the same way, but through a hard cast to DteProjectItemAdapter.
			foreach (var item in _allChildItems)
			{
				var projItem = ((DteProjectItemAdapter)item).CurrentItem as EnvDTE.ProjectItem;
				if (projItem.Document != null)
					projItem.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
				else if (!projItem.Saved)
					projItem.Save(string.Empty);
			}
			// Records whether Load succeeded, so that Unload runs only in that case.
			var otherProcess = TryLoadWebProjectItem();
			try
			{
				var res = _inner.Modify(context, default);
				// Deletion happens after the inner conversion has finished and only when
				// ShouldDelete is set.
				if (_inner.ShouldDelete && dteItem != null)
				{
					dteItem.Delete();
				}
				return res;
			}
			finally
			{
				// Runs even when the inner Modify throws, so a loaded web item is always unloaded.
				if (otherProcess)
				{
					TryUnloadWebProjectItem();
				}
			}

		}

		public string GetDisplayName() => _inner.GetDisplayName();

		public override string ToString() => _inner.ToString();

		/// <summary>
		/// Returns true only when the item's Object is a VSWebProjectItem and Load completes; a
		/// FileNotFoundException yields false, and any other exception propagates to Modify.
		/// </summary>
		private bool TryLoadWebProjectItem()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var dteItem = (_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem;
				var projItem = dteItem?.Object as VSWebProjectItem;
				if (projItem != null)
				{
					projItem.Load();
					return true;
				}
			}
			catch (FileNotFoundException)
			{
				//Load can fail if another process updates ASPX at the same time
			}
			return false;
		}

		/// <summary>
		/// A FileNotFoundException from Unload is swallowed, so inside Modify's finally it cannot
		/// replace the conversion's result or exception.
		/// </summary>
		private void TryUnloadWebProjectItem()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var dteItem = (_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem;
				var projItem = dteItem?.Object as VSWebProjectItem;
				projItem?.Unload();
			}
			catch (FileNotFoundException)
			{
				//Unload can fail if another process updates ASPX at the same time
			}
		}
	}
}
