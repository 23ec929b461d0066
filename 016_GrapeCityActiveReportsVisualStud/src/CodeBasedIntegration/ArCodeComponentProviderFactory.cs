/*
 * Connects a section report kept in a code file and its designer file to the report designer, so
 * the designer can read and write the code, designer and resx texts inside Visual Studio.
 * CreateReportProvider checks that the item is a code file holding a SectionReport implementation
 * and gets its text buffer. CreateComponentProvider then finds the designer item and wraps the
 * main buffer in a TextProvider. CodeComponentProvider picks the C# or Visual Basic provider by
 * the designer file suffix and hands it a VsElneRelCode. VsElneRelCode maps each CodeType request
 * to a text provider, finds base class files lazily, creates resx items on demand, saves companion
 * files when the main document is saved, and renames classes through the Roslyn workspace. Most of
 * its methods must run on the UI thread and throw otherwise.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common;
using GrapeCity.ActiveReports.VisualStudio.Editor;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Rename;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;
using Microsoft.VisualStudio.PlatformUI;
#pragma warning disable VSTHRD010 // Invoke single-threaded types on Main thread

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
	static class ArCodeComponentProviderFactory
	{
		/// <summary>
		/// Its full name is passed to ContainsClassImplementation to decide whether a code file
		/// holds a report class.
		/// </summary>
		static readonly Type BaseType = typeof(SectionReport);

		/// <summary>
		/// Returns null instead of throwing when the item is not a code file or has no
		/// SectionReport implementation; otherwise it builds the provider from the document data
		/// already open in the editor.
		/// </summary>
		public static IComponentProvider CreateReportProvider(EnvDTE.ProjectItem projectItem, IntPtr punkDocDataExisting, ServiceProvider vsServiceProvider, uint itemid, IVsHierarchy pvHier)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateReportProvider));
			if (!projectItem.IsCodeFile())
				return null;
			if (!projectItem.ContainsClassImplementation(BaseType.FullName))
				return null;

			var mainVsTextLines = VsHelper.GetTextBuffer(punkDocDataExisting, vsServiceProvider);
			return CreateComponentProvider(projectItem, mainVsTextLines, vsServiceProvider, itemid, pvHier);
		}

		/// <summary>
		/// Returns null when the code file has no designer file, or when the designer file suffix
		/// is neither C# nor VB.
		/// </summary>
		public static IComponentProvider CreateComponentProvider(EnvDTE.ProjectItem projectItem, IVsTextLines mainVsTextLines, ServiceProvider services, uint itemid, IVsHierarchy pvHier)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateComponentProvider));
			var designerProjectItem = projectItem.FindDesignFileForCode();
			if (designerProjectItem == null)
				return null;

			// The content type stored here is what CodeLanguage later switches on; a content type
			// other than the two it knows makes that property throw.
			var mainTextProvider = new TextProvider(mainVsTextLines, services, pvHier, itemid, projectItem.GetContentType(), projectItem.FileNames[0]);
			return CodeComponentProvider(projectItem, designerProjectItem, mainTextProvider);
		}

		static CodeComponentProvider CodeComponentProvider(EnvDTE.ProjectItem projectItem, EnvDTE.ProjectItem designerProjectItem, TextProvider mainTextProvider)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CodeComponentProvider));

			// The designer file is read through a file-based provider, while the main file goes
			// through the editor's text lines.
			var designerTextProvider = FileTextProvider.Create(designerProjectItem);
			var vsElneRelCode = new VsElneRelCode(mainTextProvider, designerTextProvider, projectItem);
			// The suffix check ignores case, so "Report1.designer.CS" also matches; both branches
			// use the same serialization manager type and differ only in language.
			if (designerProjectItem.Name.EndsWith(".Designer.cs", StringComparison.InvariantCultureIgnoreCase))
			{
				return GrapeCity.ActiveReports.RoslynSerializer.Common.CodeComponentProvider.CSharp(typeof(GrapeCity.ActiveReports.RoslynSerializer.SectionReportSerializationManager), vsElneRelCode);
			}
			if (designerProjectItem.Name.EndsWith(".Designer.vb", StringComparison.InvariantCultureIgnoreCase))
				return GrapeCity.ActiveReports.RoslynSerializer.Common.CodeComponentProvider.VisualBasic(typeof(GrapeCity.ActiveReports.RoslynSerializer.SectionReportSerializationManager), vsElneRelCode);
			return null;
		}

		/// <summary>
		/// Adapter between the designer and the report's files: the main code, designer code,
		/// default and culture resx, and the optional base class code, designer and resx.
		/// </summary>
		class VsElneRelCode : IElneRelCode
		{
			readonly ITextProvider _mainTextProvider;
			readonly ITextProvider _designerTextProvider;
			/// <summary>
			/// The three base providers are created together by EnsureBaseProviders and stay null
			/// when the base class has no code and designer pair in the project.
			/// </summary>
			ITextProvider _mainBaseTextProvider;
			ITextProvider _designerBaseTextProvider;
			ITextProvider _resxBaseTextProvider;
			/// <summary>
			/// The lock and flag make the base lookup run at most once per instance.
			/// </summary>
			readonly object _baseProvidersLock = new object();
			bool _baseProvidersInitialized;
			readonly EnvDTE.ProjectItem _projectItem;

			/// <summary>
			/// The default resx provider may be null until SetContent or Flush creates the file.
			/// The local one holds a single culture at a time and is replaced whenever another
			/// culture is ensured.
			/// </summary>
			ITextProvider _resxDefaultTextProvider;
			ITextProvider _resxLocalTextProvider;
			VsRunningDocTableListener _listener;
			/// <summary>
			/// Snapshot of the main text taken at the last window show. It is compared on the next
			/// show.
			/// </summary>
			string _lastMainContent;

			public VsElneRelCode(ITextProvider mainTextProvider, ITextProvider designerTextProvider, EnvDTE.ProjectItem projectItem)
			{
				ThreadHelper.ThrowIfNotOnUIThread(".ctor");
				_projectItem = projectItem;
				_mainTextProvider = mainTextProvider;
				_designerTextProvider = designerTextProvider;
				// Null when no default resx exists yet.
				_resxDefaultTextProvider = FindResxTextProvider(null);

				// Save and show notifications are only hooked up when the main provider can report
				// its file name; without one, companion files are not saved along with the main
				// file.
				if (mainTextProvider is ITextProviderWithFileName providerWithFileName)
				{
					_listener = new VsRunningDocTableListener(providerWithFileName.FileName);
					_listener.OnSaved += OnOnSave;
					_listener.OnShowing += OnBeforeDocumentWindowShow;
				}
			}

			/// <summary>
			/// The first show only records the text, because the snapshot is still null. Later, if
			/// the code was edited while the designer was hidden, the next show sees a different
			/// text and raises OnSourceCodeChanged.
			/// </summary>
			void OnBeforeDocumentWindowShow()
			{
				var mainContent = _mainTextProvider.GetText();
				if (_lastMainContent != null && _lastMainContent != mainContent)
					OnTextChanged();

				_lastMainContent = mainContent;
			}

			/// <summary>
			/// Raises OnMainSaved first, then saves designer and resx files, so companions are
			/// written together with the main file; providers that are not file-based are skipped.
			/// </summary>
			void OnOnSave()
			{
				OnMainSaved?.Invoke();
				(_designerTextProvider as IFileTextProvider)?.Save();
				(_resxDefaultTextProvider as IFileTextProvider)?.Save();
				(_resxLocalTextProvider as IFileTextProvider)?.Save();
			}

			void OnTextChanged()
			{
				OnSourceCodeChanged?.Invoke();
			}

			public event Action OnSourceCodeChanged;
			public event Action OnMainSaved;

			/// <summary>
			/// A null culture looks up the default resx. Returns null when no matching resx item
			/// exists.
			/// </summary>
			private ITextProvider FindResxTextProvider(string culture)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(FindResxTextProvider));
				var projectItem = _projectItem.FindResxFileForCode(culture);
				if (projectItem == null)
					return null;

				var textProvider = FileTextProvider.Create(projectItem);
				return textProvider;
			}

			/// <summary>
			/// The path is derived from the main file name, so "Report1.cs" with culture "de" gives
			/// "Report1.de.resx" and null gives "Report1.resx". An empty file is written there and
			/// then added under the main item.
			/// </summary>
			private EnvDTE.ProjectItem CreateResxProjectItem(string culture)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateResxProjectItem));
				var cultureSuffix = string.IsNullOrEmpty(culture) ? ".resx" : $".{culture}.resx";
				var itemPath = System.IO.Path.ChangeExtension(_projectItem.FileNames[0], cultureSuffix);
				System.IO.File.WriteAllText(itemPath, "", System.Text.Encoding.UTF8);
				var projectItem = _projectItem.ProjectItems.AddFromFile(itemPath);
				var buildActionProperty = projectItem.Properties?.Item("BuildAction");
				if (buildActionProperty != null)
					buildActionProperty.Value = 3; // Resource
				return projectItem;
			}

			/// <summary>
			/// Opens the item in the view given by the GUID and shows it. A negative row or column
			/// leaves the caret where it is; otherwise the caret goes to the end of the given line.
			/// The result is true on every path that returns.
			/// </summary>
			public bool ShowEventHandlerInTheCode(int rowNumber, int columnNumber)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(ShowEventHandlerInTheCode));
				var window = _projectItem.Open("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
				window.Visible = true;
				window.Activate();

				if (rowNumber >= 0 && columnNumber >= 0)
				{
					var doc = window.Document;
					if (doc != null)
					{
						var textDoc = (EnvDTE.TextDocument)doc.Object("TextDocument");
						var pt = textDoc.StartPoint.CreateEditPoint();
						pt.MoveToLineAndOffset(rowNumber, columnNumber);
						pt.EndOfLine();
						try
						{
							textDoc.Selection.MoveToPoint(pt);
						}
						catch
						{
							//Ignore selection error, perhaps it's an EditPoint instance related exception.
						}
					}
				}

				return true;
			}

			/// <summary>
			/// Base types trigger the one-time base lookup first. A resx with a locale gets a newly
			/// found provider on each call instead of using _resxLocalTextProvider. Returns null
			/// for a missing file or an unknown type.
			/// </summary>
			public string GetContent(CodeType type, string locale)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(GetContent));
				if (type == CodeType.MainBase || type == CodeType.DesignerBase || type == CodeType.ResxDefaultBase)
				{
					EnsureBaseProviders();
				}
				switch (type)
				{
					case CodeType.Designer:
						return _designerTextProvider.GetText();
					case CodeType.Resx:
						return string.IsNullOrEmpty(locale)
							? _resxDefaultTextProvider?.GetText()
							: FindResxTextProvider(locale)?.GetText();
					case CodeType.Main:
						return _mainTextProvider.GetText();
					case CodeType.MainBase:
						return _mainBaseTextProvider?.GetText();
					case CodeType.DesignerBase:
						return _designerBaseTextProvider?.GetText();
					case CodeType.ResxDefaultBase:
						return _resxBaseTextProvider?.GetText();
					default:
						return null;
				}
			}

			/// <summary>
			/// When the base code or designer file is missing from the project, the external base
			/// assembly and type name are recorded if they can be found, and the base providers
			/// stay null. Otherwise the providers are created from the project files, with the resx
			/// optional.
			/// </summary>
			private void EnsureBaseProviders()
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(EnsureBaseProviders));
				lock (_baseProvidersLock)
				{
					if (_baseProvidersInitialized)
						return;

					var baseProjectItem = _projectItem.FindBaseClassItem();
					// The flag is set as soon as the base item lookup returns, so later calls skip
					// the search even when no base pair is found.
					_baseProvidersInitialized = true;
					EnvDTE.ProjectItem designerProjectItem = null;
					if (baseProjectItem != null)
					{
						designerProjectItem = baseProjectItem.FindDesignFileForCode();
					}

					if (baseProjectItem == null || designerProjectItem == null)
					{
						if (_projectItem.TryFindExternalBaseClass(out var assemblyPath, out var fullName))
						{
							_externalBaseAssemblyPath = assemblyPath;
							_externalBaseTypeFullName = fullName;
						}
						return;
					}

					_mainBaseTextProvider = FileTextProvider.Create(baseProjectItem);
					_designerBaseTextProvider = FileTextProvider.Create(designerProjectItem);

					var resxProjectItem = baseProjectItem.FindResxFileForCode(null);
					if (resxProjectItem != null)
						_resxBaseTextProvider = FileTextProvider.Create(resxProjectItem);
				}
			}

			/// <summary>
			/// Filled only by EnsureBaseProviders; both stay null when the base class is in the
			/// project or cannot be found.
			/// </summary>
			string _externalBaseAssemblyPath;
			string _externalBaseTypeFullName;

			public ExternalBaseClassInfo GetExternalBaseClassInfo()
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(GetExternalBaseClassInfo));
				// Forces the base lookup so the values are final before they are returned.
				EnsureBaseProviders();
				return new ExternalBaseClassInfo(_externalBaseAssemblyPath, _externalBaseTypeFullName);
			}

			/// <summary>
			/// Sets the reference to null, so the caller knows to create a new provider.
			/// </summary>
			void DisposeTextProvider(ref ITextProvider textProvider)
			{
				textProvider.OnTextChanged -= OnSourceCodeChanged;
				textProvider.Dispose();
				textProvider = null;
			}
			/// <summary>
			/// Finds or creates the resx item, then disposes any existing provider and makes a new
			/// one. The text is therefore read again from the file each time, and switching culture
			/// from "de" to "fr" drops the "de" provider.
			/// </summary>
			void EnsureResxTextProviderAndProjectItem(string culture, ref ITextProvider textProvider)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(EnsureResxTextProviderAndProjectItem));

				var projectItem = _projectItem.FindResxFileForCode(culture) ?? CreateResxProjectItem(culture);
				if (textProvider != null) DisposeTextProvider(ref textProvider);
				if (textProvider == null) textProvider = FileTextProvider.Create(projectItem);
			}

			/// <summary>
			/// Writes only when the text differs by ordinal comparison, so writing the same text
			/// does not mark the main document dirty. For resx, the file is created empty first if
			/// missing. Types other than the four handled are ignored.
			/// </summary>
			public void SetContent(CodeType type, string content, string locale)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(SetContent));
				bool dirty = false;
				switch (type)
				{
					case CodeType.Main:
                        if (!string.Equals(_mainTextProvider?.GetText(), content, StringComparison.Ordinal))
						{
							_mainTextProvider.SetText(content);
							dirty = true;
                        }
                        break;
					case CodeType.Designer:
                        if (!string.Equals(_designerTextProvider?.GetText(), content, StringComparison.Ordinal))
                        {
							_designerTextProvider.SetText(content);
							dirty = true;
                        }
                        break;
					case CodeType.Resx:
						if (string.IsNullOrEmpty(locale))
						{
							EnsureResxTextProviderAndProjectItem(locale, ref _resxDefaultTextProvider);
							if (!string.Equals(_resxDefaultTextProvider?.GetText(), content, StringComparison.Ordinal))
							{
								_resxDefaultTextProvider.SetText(content);
								dirty = true;
                            }
						}
						else
						{
							EnsureResxTextProviderAndProjectItem(locale, ref _resxLocalTextProvider);
							if (!string.Equals(_resxLocalTextProvider?.GetText(), content, StringComparison.Ordinal))
							{
								_resxLocalTextProvider.SetText(content);
								dirty = true;
							}
						}
						break;
				}
				// Marking the main document dirty means saving it later raises OnOnSave, which
				// also writes the designer and resx changes.
				if (dirty)
				{
					(_mainTextProvider as ITextProviderWithDirty)?.SetDirty();
				}
			}

			public Task WaitDataAsync(System.IServiceProvider serviceProvider)
			{
				return _mainTextProvider.WaitDataAsync(serviceProvider);
			}

			/// <summary>
			/// Maps the editor content type to a language; any other content type throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public CodeLanguage CodeLanguage
			{
				get
				{
					switch (_mainTextProvider.ContentType)
					{
						case "text/x-csharp":
							return CodeLanguage.CSharp;
						case "text/vnd.vbnet":
							return CodeLanguage.VisualBasic;
						default:
							throw new ArgumentOutOfRangeException("ContentType");
					}
				}
			}

			public IntPtr GetDocData()
			{
				return _mainTextProvider.GetDocData();
			}

			/// <summary>
			/// Saves the designer file, makes sure the default resx exists and saves it, and, for a
			/// non-empty language, does the same for that culture's resx.
			/// </summary>
			public void Flush(string language)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(Flush));
				(_designerTextProvider as IFileTextProvider)?.Save();
				EnsureResxTextProviderAndProjectItem(null, ref _resxDefaultTextProvider);
				(_resxDefaultTextProvider as IFileTextProvider)?.Save();
				if (!string.IsNullOrEmpty(language))
				{
					EnsureResxTextProviderAndProjectItem(language, ref _resxLocalTextProvider);
					(_resxLocalTextProvider as IFileTextProvider)?.Save();
				}
			}

			/// <summary>
			/// Blocks the UI thread while it searches the workspace for any class with the new
			/// simple name, ignoring namespace and matching case. It searches only the report's
			/// project when the file maps to a document, and otherwise all projects. Timeouts and
			/// errors are caught, and then the rename is allowed.
			/// </summary>
			public bool CanRenameClass(string newClassName)
			{
				string filePath = (_mainTextProvider as ITextProviderWithFileName)?.FileName;
				bool classExists = false;
				try
				{
					ThreadHelper.JoinableTaskFactory.Run(async () =>
					{
						var serviceProvider = ServiceProvider.GlobalProvider;
						var componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
						var workspace = componentModel?.GetService<VisualStudioWorkspace>();
						if (workspace == null) return;

						var solution = workspace.CurrentSolution;
						// Scope to specific file and project if possible
						var documentId = string.IsNullOrEmpty(filePath) ? null : solution.GetDocumentIdsWithFilePath(filePath).FirstOrDefault();
						var projectIdFilter = documentId?.ProjectId;
						var projectsToSearch = projectIdFilter != null
							? new[] { solution.GetProject(projectIdFilter) }
							: solution.Projects.ToArray();

						// Cap total search time to avoid blocking in very large solutions
						using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(5));

						foreach (var project in projectsToSearch)
						{
							if (project == null) continue;
							foreach (var document in project.Documents)
							{
								// Skip the report's own file
								if (string.Equals(document.FilePath, filePath, StringComparison.OrdinalIgnoreCase))
									continue;

								var semanticModel = await document.GetSemanticModelAsync(cts.Token);
								if (semanticModel?.GetClassSymbols()?.Any(s => s.Name == newClassName) == true)
								{
									classExists = true;
									return;
								}
							}
						}
					});
				}
				catch (Exception)
				{
					// On any failure or timeout, do not block rename
				}
				// True when nothing was found or the search did not finish.
				return !classExists;
			}

			public void OnRenameBlocked(string newClassName)
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(OnRenameBlocked));
				// Shows nothing when the shell service is unavailable.
				var uiShell = ServiceProvider.GlobalProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
				if (uiShell == null) return;

				Guid clsid = Guid.Empty;
				uiShell.ShowMessageBox(
					0,
					ref clsid,
					null,
					string.Format(Resources.CannotRenameClass_ClassAlreadyExists, newClassName),
					string.Empty,
					0,
					OLEMSGBUTTON.OLEMSGBUTTON_OK,
					OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
					OLEMSGICON.OLEMSGICON_WARNING,
					0,
					out int _);
			}

			/// <summary>
			/// Rename the code Main and Designer code classes.
			/// </summary>
			/// <param name="oldClassName">Old name of code class.</param>
			/// <param name="newClassName">New name of code class.</param>
			public void RenameClass(string oldClassName, string newClassName)
			{
				// Only the first document with the main file path and the first class symbol with
				// the old name are used. The Roslyn renamer updates references across the whole
				// solution. Any failure or the five-second timeout leaves the old name, with
				// nothing reported.
				string filePath = (_mainTextProvider as ITextProviderWithFileName)?.FileName;
				if (string.IsNullOrEmpty(filePath))
				{
					return;
				}
				try
				{
					ThreadHelper.JoinableTaskFactory.Run(async () =>
					{
						var serviceProvider = ServiceProvider.GlobalProvider;
						var componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
						var workspace = componentModel?.GetService<VisualStudioWorkspace>();
						if (workspace == null) return;

						var solution = workspace.CurrentSolution;
						Microsoft.CodeAnalysis.Document document = solution.GetDocumentIdsWithFilePath(filePath)
							.Select(id => solution.GetDocument(id))
							.FirstOrDefault();

						if (document == null) return;

						using var cts = new CancellationTokenSource(5000);
						var semanticModel = await document.GetSemanticModelAsync(cts.Token);
						if (semanticModel == null) return;
						var classSymbol = semanticModel.GetClassSymbols().FirstOrDefault(s => s.Name == oldClassName);
						if (classSymbol == null) return;

						var newSolution = await Renamer.RenameSymbolAsync(solution, classSymbol, new SymbolRenameOptions(), newName: newClassName, cancellationToken: cts.Token);

						// The new solution is applied only after returning to the main thread,
						// under the same token.
						await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cts.Token);
						workspace.TryApplyChanges(newSolution);
					});
				}
				catch (Exception)
				{
					// swallow the exception when class rename fails
				}
			}

			/// <summary>
			/// The listener is disposed first, so no save or show callbacks reach providers that
			/// are already disposed. Base providers are disposed only if the lookup created them.
			/// </summary>
			public void Dispose()
			{
				_listener?.Dispose();

				_mainTextProvider.OnTextChanged -= OnSourceCodeChanged;
				_designerTextProvider.Dispose();
				_mainTextProvider.Dispose();
				_resxDefaultTextProvider?.Dispose();
				_resxLocalTextProvider?.Dispose();
				_mainBaseTextProvider?.Dispose();
				_designerBaseTextProvider?.Dispose();
				_resxBaseTextProvider?.Dispose();
			}
		}
	}
}
