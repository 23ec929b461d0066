/*
 * Builds a TextProvider over the text of a Visual Studio project item and picks a content type
 * from the file's extension. GetTextLinesForFile looks the file up in the running document table
 * and reuses the buffer if the file is already open. If it is not open, it creates a buffer,
 * registers it under the item found by TryGetItemId and loads the file into it. Creating a
 * provider and the lookup methods must run on the UI thread.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Runtime.InteropServices;
using IPersistFileFormat = Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat;
using IServiceProvider = System.IServiceProvider;
using ProjectItem = EnvDTE.ProjectItem;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
	internal static class ProjectItemTextProvider
	{
		public static TextProvider Create(ProjectItem dteItem, IServiceProvider serviceProvider)
		{
			return new TextProvider(GetTextLinesForFile(dteItem, serviceProvider), serviceProvider, null, 0, GetContentType(dteItem));
		}

		public static string GetContentType(ProjectItem projectItem)
		{
			if (projectItem == null)
				throw new ArgumentNullException(nameof(projectItem));

			// Any failure while reading the file name falls through to the empty result. A null
			// path does too, because EndsWith then throws. Matching ignores case, so "Form1.VB"
			// gives text/vnd.vbnet.
			try
			{
				string path = projectItem.get_FileNames(0);
				
				if (path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
				{
					return "text/x-csharp";
				}

				if (path.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
				{
					return "text/vnd.vbnet";
				}

				if (path.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
				{
					return "text/xml";
				}
			}
			catch
			{
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns true if the project item is part of a project and the id was found.
		/// Returns false otherwise.
		/// </summary>
		public static bool TryGetItemId(ProjectItem dteItem, out IVsHierarchy hierarchy, out uint itemId)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(TryGetItemId));

			// Early exits before the solution lookup leave these values set. Later failures can
			// return false with hierarchy already assigned.
			hierarchy = null;
			itemId = VSConstants.VSITEMID_NIL;
			if (dteItem == null || dteItem.ContainingProject == null)
				return false;

			string path;
			try
			{
				path = dteItem.get_FileNames(1);
			}
			catch
			{
				return false;
			}

			var solution = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));
			if (solution == null)
				return false;

			// The project is resolved by its unique name. A failing HRESULT or a null hierarchy
			// counts as not found.
			if (solution.GetProjectOfUniqueName(dteItem.ContainingProject.UniqueName, out hierarchy) != VSConstants.S_OK || hierarchy == null)
				return false;

			var vsProject = hierarchy as IVsProject;
			if (vsProject == null)
				return false;

			var pris = new VSDOCUMENTPRIORITY[1];
			// Only a nonzero found flag counts. A successful call that reports no match still
			// returns false.
			if (ErrorHandler.Succeeded(vsProject.IsDocumentInProject(path, out int found, pris, out uint foundItemId)))
			{
				if (found != 0)
				{
					itemId = foundItemId;
					return true;
				}
			}

			return false;
		}

		public static IVsTextLines GetTextLinesForFile(ProjectItem projectItem, IServiceProvider serviceProvider)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetTextLinesForFile));

			var runningDocumentTable = (IVsRunningDocumentTable)Package.GetGlobalService(typeof(SVsRunningDocumentTable));
			if (runningDocumentTable == null)
				throw new InvalidOperationException("Cannot get Running Document Table");

			string path = projectItem.get_FileNames(0);
			// On success this adds an edit lock and hands back an AddRef'd docData pointer, which
			// the outer finally releases.
			var hr = runningDocumentTable.FindAndLockDocument(
				(uint)_VSRDTFLAGS.RDT_EditLock,
				path,
				out var hierarchy,
				out var itemId,
				out var docData,
				out var cookie);
			try
			{
				if (ErrorHandler.Succeeded(hr) && docData != IntPtr.Zero)
				{
					// If the open document is not a text buffer, or is not IVsTextLines, the
					// method ends up returning null.
					if (Marshal.GetObjectForIUnknown(docData) is IVsTextBuffer buffer)
						return buffer as IVsTextLines;
				}
				else
				{
					// the file isn't open yet, so we need to create a buffer
					var buffer = VsHelper.CreateBuffer(serviceProvider);
					// The result is ignored. If the item is not found, the document is registered
					// with a null hierarchy and VSITEMID_NIL.
					TryGetItemId(projectItem, out hierarchy, out itemId);

					// This adds a COM reference for registration. It is released once the document
					// table holds its own reference.
					var vsTextBufferPtr = Marshal.GetIUnknownForObject(buffer);
					try
					{
						if (buffer is IObjectWithSite objectWithSite)
						{
							// The buffer is sited before it is registered and loaded. A null
							// serviceProvider gives it a null site.
							objectWithSite.SetSite(serviceProvider?.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
						}

						// The buffer is registered as a virtual document with edit and read locks.
						// This overwrites the cookie, and the HRESULT is not checked.
						runningDocumentTable.RegisterAndLockDocument(
							(uint)(_VSRDTFLAGS.RDT_VirtualDocument | _VSRDTFLAGS.RDT_EditLock | _VSRDTFLAGS.RDT_ReadLock),
							path,
							hierarchy,
							itemId,
							vsTextBufferPtr,
							out cookie);

						if (buffer is IPersistFileFormat persistFileFormat)
						{
							persistFileFormat.Load(path, (uint)STGM.STGM_READWRITE, fReadOnly: 0);
						}

						return buffer;
					}
					finally
					{
						Marshal.Release(vsTextBufferPtr);
					}
				}

				return null;
			}
			finally
			{
				// docData is zero when the lookup failed, so only the open-document path releases
				// it here.
				if (docData != IntPtr.Zero)
				{
					Marshal.Release(docData);
				}
			}
		}
	}
}
