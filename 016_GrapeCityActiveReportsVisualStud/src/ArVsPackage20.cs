/*
 * Hosts report designers inside Visual Studio. It registers editor factories for report files and
 * for code-based section reports, adds toolbar and menu commands, and owns four tool windows.
 * InitializeAsync fetches shell services and registers services, then hands over to
 * BackgroundThreadInitialization, which adds commands, the editor factory, a rebuild interceptor
 * and debugger and build event sinks. An Application.Idle handler rebuilds an
 * ActiveDocumentDescription for the active document; when it differs from the stored one, the
 * command processor, the toolbox and every tool window are refreshed from it. Command handlers
 * send each designer action to the document's designer service if there is one, else to the
 * command processor wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Integration;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.WinForms.Interfaces;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.GroupEditor;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.RoslynSerializer;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Editor;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.VisualStudio.Theming;
using IServiceProvider = System.IServiceProvider;
using ReferenceInfo = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReferenceInfo;
using ReportDesigner = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using Action = System.Action;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using SelectionContainer = Microsoft.VisualStudio.Shell.SelectionContainer;

namespace GrapeCity.ActiveReports.VisualStudio
{
	/// <summary>
	///     This is the class that implements the package exposed by this assembly. The minimum requirement for a class to
	///     be considered a valid package for Visual Studio is the implementation of the IVsPackage interface and registered
	///     on pkgdef file.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	[ProvideService(typeof(Converter.SReportConverterService), IsAsyncQueryable = true)]
	[ProvideService(typeof(ReportDesigner.SRegisterDataProviderService), IsAsyncQueryable = true)]
	[PackageRegistration(UseManagedResourcesOnly = true,  AllowsBackgroundLoading = true)]
	[ProvideAutoLoad("{10534154-102D-46E2-ABA8-A6BFA25BA0BE}", PackageAutoLoadFlags.BackgroundLoad)]
	[ProvideAutoLoad(Microsoft.VisualStudio.VSConstants.UICONTEXT.SolutionExists_string, PackageAutoLoadFlags.BackgroundLoad)]
	[DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\15.0")]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideToolWindow(typeof(ReportExplorerWindowPane))]
	[ProvideToolWindow(typeof(LayerListWindowPane))]
	[ProvideToolWindow(typeof(GroupEditorWindowPane))]
	[ProvideToolWindow(typeof(ReportsLibraryWindowPane))]
	[ProvideEditorLogicalView(typeof(Editor.EditorFactory), VSConstants.LOGVIEWID.Code_string)]
	[ProvideEditorLogicalView(typeof(Editor.EditorFactory), VSConstants.LOGVIEWID.Designer_string)]
	[ProvideEditorFactory(typeof(Editor.EditorFactory), 108, TrustLevel = __VSEDITORTRUSTLEVEL.ETL_AlwaysTrusted)]
	[ProvideEditorExtension(typeof(Editor.EditorFactory), ".rpx", EditorPriority)]
	[ProvideEditorExtension(typeof(Editor.EditorFactory), ".rdlx", EditorPriority)]
	[ProvideEditorExtension(typeof(Editor.EditorFactory), ".rdlx-master", EditorPriority)]
	[ProvideEditorFactory(typeof(CodeBasedEditorFactory), 108, TrustLevel = __VSEDITORTRUSTLEVEL.ETL_AlwaysTrusted)]
	[ProvideEditorLogicalView(typeof(CodeBasedEditorFactory), VSConstants.LOGVIEWID.Designer_string)]
	[ProvideEditorLogicalView(typeof(CodeBasedEditorFactory), VSConstants.LOGVIEWID.Code_string)]
	[ProvideEditorLogicalView(typeof(CodeBasedEditorFactory), VSConstants.LOGVIEWID.TextView_string)]
	[ProvideEditorLogicalView(typeof(CodeBasedEditorFactory), VSConstants.LOGVIEWID.Debugging_string)]
	[ProvideServiceOverride(typeof(IWinFormsEditorFactory))]
	[InstalledProductRegistration("ActiveReports", "", VersionInfo.Version, IconResourceID = 400)]
	[Guid("24BD2A7E-2F2D-428A-B515-57488CC2AB23")]
	public class ArVsPackage20 : AsyncPackage, IPackageService, ICodeDomPackageService, IVsInstalledProduct,
                               IVsDebuggerEvents, IVsUpdateSolutionEvents
	{
		private const string CSharpProjectGuid = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		// Priority given to each ProvideEditorExtension registration above for the report file
		// extensions handled by EditorFactory.
		internal const int EditorPriority = 286;

		// Designer hosts registered through IPackageService.AddHost. The keys are the hosts and
		// the values are always null. Debugger mode changes and solution build starts are
		// broadcast to each key that offers IVsPackageIntegration.
		private readonly Hashtable _designerHosts = new Hashtable();

		// Created only when the solution service is available. Dispose disposes it and clears it.
		private WinFormsEditorFactoryRefresher? _winFormsEditorFactoryRefresher;

		// Last description computed by UpdateActiveDocumentDescription. It starts as Empty, whose
		// kind is NotOurs, and Dispose resets it to Empty. Action routing, combo fills and tool
		// window updates all read this field, so it must be replaced as a whole and never mutated.
		private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

		// Last values shown in the font name, style, size and zoom combos. A combo handler
		// executes its action only when the incoming value differs from the stored one. The stored
		// value is overwritten each time the shell asks for the displayed text.
		private string? _selectedFontName;
		private string? _selectedStyle;
		private string? _selectedFontSize;
		private string? _selectedZoomLevel;

		// Rebuilt on every change of the active document description from the component designer's
		// CommandProcessor property. It is the fallback target of every action when the
		// description has no designer service.
		private CommandProcessorWrapper? _commandProcessor;

		// Toolbox tab names, each formatted with the assembly's major version. UpdateToolbox
		// removes every one of them from the active toolbox before the designer refills its own
		// tabs.
		internal static readonly string[] ToolboxCategories =
		{
			string.Format(Resources.ActiveReportsTabName, AssemblyInfo.MajorVersion),
			string.Format(Resources.CalroRenamicsReportsTabName, AssemblyInfo.MajorVersion),
			string.Format(Resources.RdlReportsTabName, AssemblyInfo.MajorVersion),
			string.Format(Resources.RdlMultiSectionReportsTabName, AssemblyInfo.MajorVersion),
			string.Format(Resources.RdlDashboardReportsTabName, AssemblyInfo.MajorVersion),
		};

		// Runs once, before the first use of the type. Resource injection, converter installation
		// setup and theme registration of the shared tool strip are therefore in place before any
		// package instance exists. Dispose removes the tool strip from the theme manager again.
		static ArVsPackage20()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
			Converter.InstallationPack.Initialize(".VS2022");
			ThemeManager.Instance.AddControl(ColorableToolStrip.Instance);
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="ArVsPackage20"/> class.
		/// </summary>
		public ArVsPackage20()
		{
		}

		// Cookies from the debugger and build manager advise calls.
		// UnsubscribeFromVisualStudioEvents passes them back to end the subscriptions.
		private uint _debuggerEventsCookie;
		private uint _solutionEventsCookie;

		// Set when InitializeAsync finds no DTE and returns early. Dispose then skips all
		// teardown, because nothing was set up.
		private bool _nothingToDispose;

		// Panes are created lazily, either by the Update methods or by the show and toggle
		// commands. Dispose disposes each one and sets it to null.
		private ReportExplorerWindowPane? _reportExplorerWindowPane;
		private LayerListWindowPane? _layerListWindowPane;
		private GroupEditorWindowPane? _groupEditorWindowPane;
		private ReportsLibraryWindowPane? _reportsLibraryWindowPane;

		// Created and registered in BackgroundThreadInitialization, and disposed in Dispose.
		private EditorFactory? _editorFactory;

        // Note that _toolWindowEnable is only true in Design, Not in Run Mode, Not in Break Mode
        private bool _toolWindowEnableDefault;

		// Shell services fetched in InitializeAsync. Any of them except DTE and the UI shell may
		// stay null when the service is missing, so most users check them before use.
		private _DTE? _dte;
		private OleMenuCommandService? _mcs;
		private IVsDebugger? _debugger;
		private IVsSolutionBuildManager? _solutionBuildManager;
		private IVsUIShell? _vsUiShell;
		private IUIService? _uiService;
		private Microsoft.VisualStudio.ComponentModelHost.IComponentModel? _componentModel;
		// Priority command target for the rebuild command. _cookie holds its registration and is
		// reset to zero once the target is unregistered.
		private RebuildInterceptor? _interceptor;
		private uint _cookie;

		// Prepares the code-based section report designer. It adds type descriptor providers,
		// registers the code-based editor factory and adds two services with promotion to the
		// parent container. It relies on _dte being set, which InitializeAsync checks before
		// calling it.
		private void RegisterCodeBased(IServiceContainer serviceContainer)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			RegisterTypes();
			RegisterEditorFactory(new CodeBasedEditorFactory());
			// The as cast yields null when the dispatcher service is missing or has another type,
			// and that null is passed on to PreviewService unchanged.
			var uiHostCommandDispatcher = serviceContainer.GetService(typeof(SUIHostCommandDispatcher)) as IOleCommandTarget;
			serviceContainer.AddService(typeof(IPreviewService), new PreviewService(_dte!, uiHostCommandDispatcher), true);
			serviceContainer.AddService(typeof(IReportWindowStateService), new ReportWindowStateService(serviceContainer), true);
		}

		private static void RegisterTypes()
		{
			// Custom type descriptor providers for sections, report controls and the report root.
			// The root provider pairs SectionReport with its own serialization manager.
			TypeDescriptor.AddProvider(new ChildComponentTypeDescriptorProvider(typeof(Section)), typeof(Section));
			TypeDescriptor.AddProvider(new ChildComponentTypeDescriptorProvider(typeof(ARControl)), typeof(ARControl));
			TypeDescriptor.AddProvider(new RootObjectTypeDescriptionProvider(typeof(SectionReport), typeof(SectionReportSerializationManager)), typeof(SectionReport));
		}

		// Offers IWinFormsEditorFactory through the CreateService callback, promoted to the parent
		// container. If the solution service is available, it also starts a listener that
		// registers the service again after each project load.
		private void RegisterCodeBasedNetframework()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			((IServiceContainer)this).AddService(typeof(IWinFormsEditorFactory), CreateService, promote: true);
			if (GetService(typeof(SVsSolution)) is IVsSolution solution)
				_winFormsEditorFactoryRefresher = new WinFormsEditorFactoryRefresher(this, solution, CreateService);
		}

		// Service creator callback. It returns a new aggregated WinformsEditorFactory for
		// IWinFormsEditorFactory and null for any other type, so each new registration produces a
		// fresh factory on first lookup.
		private object? CreateService(IServiceContainer container, Type serviceType)
		{
			if (typeof(IWinFormsEditorFactory) == serviceType)
			{
				return WrapperPolicy.CreateAggregatedObject(new WinformsEditorFactory());
			}

			return null;
		}

		// Listens to solution events and, after each project load, removes and adds the
		// IWinFormsEditorFactory service again, so the next lookup builds a new instance through
		// the callback. The constructor subscribes. Dispose unsubscribes, at most once, guarded by
		// the cookie.
		sealed class WinFormsEditorFactoryRefresher : IVsSolutionEvents, IDisposable
		{
			private readonly IServiceContainer _serviceContainer;
			private readonly IVsSolution _solution;
			private readonly ServiceCreatorCallback _createService;
			private uint _cookie;
			public WinFormsEditorFactoryRefresher(IServiceContainer serviceContainer, IVsSolution solution, ServiceCreatorCallback createService)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				_serviceContainer = serviceContainer;
				_solution = solution;
				_createService = createService;
				_solution.AdviseSolutionEvents(this, out _cookie);
			}

			public void Dispose()
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				// A zero cookie means the listener never subscribed or has already unsubscribed,
				// so calling Dispose again does nothing.
				if (_cookie != 0)
				{
					_solution.UnadviseSolutionEvents(_cookie);
					_cookie = 0;
				}
			}

			public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
			{
				// refresh IWinFormsEditorFactory to proper working state
				_serviceContainer.RemoveService(typeof(IWinFormsEditorFactory));
				// The callback is registered instead of an instance, so the factory is created
				// only when it is next requested.
				_serviceContainer.AddService(typeof(IWinFormsEditorFactory), _createService, promote: true);
				return VSConstants.S_OK;
			}

			/// <summary>
			/// The remaining solution events are acknowledged with S_OK and ignored.
			/// </summary>
			public int OnAfterCloseSolution(object pUnkReserved) => VSConstants.S_OK;
			public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded) => VSConstants.S_OK;
			public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) => VSConstants.S_OK;
			public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved) => VSConstants.S_OK;
			public int OnBeforeCloseSolution(object pUnkReserved) => VSConstants.S_OK;
			public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy) => VSConstants.S_OK;
			public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel) => VSConstants.S_OK;
			public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel) => VSConstants.S_OK;
			public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel) => VSConstants.S_OK;
		}


		// Editor factory handed to the WinForms designer infrastructure. For a project item whose
		// code contains a class implementation of SectionReport, it builds a report design surface
		// with a custom CodeDom loader. Any other item goes to the standard WinForms designer.
		private class WinformsEditorFactory : IWinFormsEditorFactory
		{
			/// <summary>
			/// Returns E_FAIL when the item has no project item or no DesignSurfaceManager is
			/// available. It returns S_OK after delegating to the standard designer, and 1 after
			/// building the report designer pane itself.
			/// </summary>
			public int CreateEditorInstance(
				IVsHierarchy vsHierarchy,
				uint itemid,
				Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider,
				IVsTextBuffer? textBuffer,
				READONLYSTATUS readOnlyStatus,
				out IntPtr ppunkDocView, out string pbstrEditorCaption, out Guid pguidCmdUI)
			{
				// The out parameters get empty defaults first, so every early return leaves them
				// defined.
				ppunkDocView = IntPtr.Zero;
				pbstrEditorCaption = string.Empty;
				pguidCmdUI = Guid.Empty;
				ThreadHelper.ThrowIfNotOnUIThread();
				var projectItem = vsHierarchy.GetProjectItem(itemid);
				if (projectItem == null)
				{
					return VSConstants.E_FAIL;
				}
				var serviceProvider = new ServiceProvider(oleServiceProvider);
				// A component provider is attempted only when the buffer is IVsTextLines and the
				// item contains a SectionReport class implementation. In every other case
				// componentProvider is null.
				var componentProvider = textBuffer is IVsTextLines vsTextLines && projectItem.ContainsClassImplementation(typeof(SectionReport).FullName)
					? ArCodeComponentProviderFactory.CreateComponentProvider(projectItem, vsTextLines, serviceProvider, itemid, vsHierarchy)
					: null;
				if (componentProvider is null)
				{
					CreateStandardWinFormsDesigner(vsHierarchy, itemid, oleServiceProvider, textBuffer, readOnlyStatus, out ppunkDocView, out pbstrEditorCaption, out pguidCmdUI);
					return VSConstants.S_OK;
				}
				// The loader reads the report through a component provider bound to the item's
				// first file name. It is aggregated and then initialised over COM with the service
				// provider, hierarchy, item id and the text buffer's IUnknown. If the aggregate is
				// not an IVSMDDesignerLoader, the Initialize call is skipped.
				var loader = ArCodeDomDesignerLoaderFactory.Create(
						new VsComponentProviderFactory(
						componentProvider,
						projectItem.FileNames[0]));
				(WrapperPolicy.CreateAggregatedObject(loader) as IVSMDDesignerLoader)?.Initialize(
					serviceProvider,
					vsHierarchy,
                    (Int32)itemid,
					Marshal.GetIUnknownForObject(textBuffer!));
				if (!(serviceProvider.GetService(typeof(DesignSurfaceManager)) is DesignSurfaceManager dsm))
				{
					return VSConstants.E_FAIL;
				}
				// A new design surface is made for each editor instance. Its designer host
				// receives every service below before BeginLoad runs.
				DesignSurface ds = dsm.CreateDesignSurface(serviceProvider);
				if (ds.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
				{
					// This host serializes components with a domain-specific service instead of
					// the default one.
					var componentSerializationService = new DomainComponentSerializationService(designerHost);
					designerHost.AddService(typeof(ComponentSerializationService), componentSerializationService);

					// Undo (+ Redo?) works only for non-inherited reports. For inherited there is no undo engine
					// mixing data code generation and designer changes into joint undo/redo sequence is problematic
					// so we just disable it
					if (!(designerHost.GetService(typeof(UndoEngine)) is OleUndoEngine undoEngine))
					{
						// When the host has no OleUndoEngine yet, a new one is created, registered
						// on the host and handed to an UndoEngineManager together with the
						// surface.
						undoEngine = new OleUndoEngine(designerHost);
						designerHost.AddService(typeof(UndoEngine), undoEngine);
						new UndoEngineManager(serviceProvider, undoEngine, ds);
					}
					// The undo engine stays off while the loader runs. The LoadComplete handler
					// below enables the host's undo engine again once loading has finished.
					undoEngine.Enabled = false;

					// Makes sure the host's IAssemblyLoaderProvider is a VsAssemblyLoaderProvider.
					// Any other registered implementation is removed first, so that AddService
					// does not meet an existing entry for the same type.
					var assemblyLoaderProviderService = typeof(IAssemblyLoaderProvider);
					var serviceInstance = designerHost.GetService(assemblyLoaderProviderService);
					if (serviceInstance is not VsAssemblyLoaderProvider)
					{
						if(serviceInstance != null)
						{
							designerHost.RemoveService(assemblyLoaderProviderService);
						}
						designerHost.AddService(typeof(IAssemblyLoaderProvider), new VsAssemblyLoaderProvider());
					}

					// After loading finishes, the handler enables the host's undo engine and runs
					// serializer injection for the host. The handler is never removed, so it also
					// runs on later reloads of the same host.
					designerHost.LoadComplete += (s, e) =>
					{
						if (s is IDesignerHost dh)
						{
							if (dh.GetService(typeof(UndoEngine)) is UndoEngine hostUndoEngine)
								hostUndoEngine.Enabled = true;
							SerializerInjectionService.InjectForHost(dh);
						}
					};
				}

				// The surface's toolbox service is replaced before loading starts.
				InitializeToolbox(ds);

				// Loading begins only after all services are in place. The surface then becomes
				// the manager's active design surface.
				ds.BeginLoad(loader);
				dsm.ActiveDesignSurface = ds;

				var designerPane = new CodeBasedEditorPane(ds);

				ppunkDocView = Marshal.GetIUnknownForObject(designerPane);
				string languageCaption = ReportLocalizationHelper.GetCultureDisplayName(componentProvider.Language);
				// The caption format receives " - " plus the culture display name of the
				// provider's language, or an empty string when that name is blank. Example: a
				// display name of French fills the format with " - French".
				pbstrEditorCaption = string.Format(Resources.EditorCaptionWithLanguage, (string.IsNullOrWhiteSpace(languageCaption) ? "" : (" - " + languageCaption)));
				return 1;
			}

			/// <summary>
			/// Builds the standard WinForms designer. It creates a loader chosen by name and
			/// initialises it with the hierarchy, item id and text lines. The caption comes from
			/// the loader, and the view and command UI GUID come from the designer the service
			/// creates.
			/// </summary>
			private void CreateStandardWinFormsDesigner(IVsHierarchy vsHierarchy, uint itemid, Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider, IVsTextBuffer? textBuffer, READONLYSTATUS readOnlyStatus, out IntPtr ppunkDocView, out string pbstrEditorCaption, out Guid pguidCmdUI)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				// The loader is created late-bound in CreateWinFormsDesignerLoader and cast here.
				// The cast throws if the object is not an IVSMDDesignerLoader.
				var designerLoader = (IVSMDDesignerLoader)CreateWinFormsDesignerLoader(vsHierarchy, oleServiceProvider);
				IVSMDDesignerService? designerService = PackageUtilities.QueryService<IVSMDDesignerService>(oleServiceProvider) as IVSMDDesignerService;
				Assumes.Present(designerService);
				var itemId = (int)itemid;
				var textLines = (IVsTextLines?)textBuffer;
				designerLoader.Initialize(oleServiceProvider, vsHierarchy, itemId, textLines);
				pbstrEditorCaption = designerLoader.GetEditorCaption((int)readOnlyStatus);
				var designer = designerService!.CreateDesigner(oleServiceProvider, designerLoader);

				ppunkDocView = Marshal.GetIUnknownForObject(designer.View);
				pguidCmdUI = designer.CommandGuid;
			}

			/// <summary>
			/// Calls CreateDesignerLoader through reflection on the service's IVSMDDesignerService
			/// interface, passing the loader type name chosen from the project's target framework.
			/// </summary>
			private object CreateWinFormsDesignerLoader(IVsHierarchy hierarchy, Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleSp)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				string designerLoaderServiceName = GetWinFormsLoaderName(hierarchy);
				var tempDesignerService = PackageUtilities.QueryService<IVSMDDesignerService>(oleSp);
				Assumes.Present(tempDesignerService);

				return tempDesignerService.GetType()
					.GetInterface(nameof(IVSMDDesignerService))
					.GetMethod(nameof(IVSMDDesignerService.CreateDesignerLoader)).Invoke(tempDesignerService, new object[] { designerLoaderServiceName });
			}

			/// <summary>
			/// Picks the loader type name from the project's TargetFrameworkMoniker. .NETCoreApp
			/// with major version 3 or higher gets the Core loader. Every other framework, a failed
			/// property read or an unparsable moniker gets the .NET Framework loader. Example:
			/// ".NETCoreApp,Version=v6.0" parses to identifier .NETCoreApp and version 6.0, so the
			/// Core name is returned.
			/// </summary>
			private string GetWinFormsLoaderName(IVsHierarchy vsHierarchy)
			{
				ThreadHelper.ThrowIfNotOnUIThread();

				// Get the TargetFrameworkMoniker of the project
				var itemId = VSConstants.VSITEMID_ROOT;
				var propID = (int)__VSHPROPID4.VSHPROPID_TargetFrameworkMoniker;
				if (ErrorHandler.Succeeded(vsHierarchy.GetProperty(itemId, propID, out var propValueRaw)))
				{
					try
					{
						// FrameworkName throws on a malformed moniker, and a non-string value
						// fails the cast. The empty catch lets both cases fall through to the
						// default name.
						FrameworkName propValue = new FrameworkName((string)propValueRaw);
						if (propValue.Identifier == ".NETCoreApp" && propValue.Version.Major >= 3)
						{
							return "Microsoft.VisualStudio.Design.Core.Serialization.CodeDom.VSCodeDomDesignerLoader";
						}
					}
					catch
					{
					}
				}

				return "Microsoft.VisualStudio.Design.Serialization.CodeDom.VSCodeDomDesignerLoader";
			}

			/// <summary>
			/// Installs a ToolBoxServiceVS for the surface and replaces any IToolboxService already
			/// in the surface's container. If the surface exposes no IServiceContainer, the new
			/// service is created but never registered.
			/// </summary>
			private void InitializeToolbox(IServiceProvider serviceProvider)
			{
				var toolboxService = new ToolBoxServiceVS(serviceProvider, null);
				if (serviceProvider.GetService(typeof(IServiceContainer)) is IServiceContainer container)
				{
					container.RemoveService(typeof(IToolboxService));
					container.AddService(typeof(IToolboxService), toolboxService);
				}
			}
		}

		// Registers, in the package command set, the commands that show and toggle the tool
		// windows, the report conversion command and four combo pairs. Each pair has a main
		// command that reads and sets the current value and a fill command that supplies the list.
		// The main commands start disabled and are enabled by their BeforeQueryStatus handlers.
		private void AddCommands(OleMenuCommandService mcs)
		{
			var cid1335 = new CommandID(Guids.guidARCmdSet, 1335);
			OleMenuCommand omç1 = new OleMenuCommand(OnShowReportExplorerToolWindow, cid1335);
			mcs.AddCommand(omç1);

			var cid1336 = new CommandID(Guids.guidARCmdSet, 1336);
			var omç2 = new OleMenuCommand(OnShowLayerListToolWindow, cid1336);
			mcs.AddCommand(omç2);

			var cid1337 = new CommandID(Guids.guidARCmdSet, 1337);
			var omç4 = new OleMenuCommand(OnShowGroupEditorToolWindow, cid1337);
			mcs.AddCommand(omç4);

			var cid1338 = new CommandID(Guids.guidARCmdSet, 1338);
			var omç5 = new OleMenuCommand(OnShowReportsLibraryToolWindow, cid1338);
			mcs.AddCommand(omç5);

			var cid120 = new CommandID(Guids.guidARCmdSet, 120);
			var omç8 = new OleMenuCommand(OnToogleExplorerToolWindow, cid120);
			mcs.AddCommand(omç8);

			var cid121 = new CommandID(Guids.guidARCmdSet, 121);
			var omç9 = new OleMenuCommand(OnToogleLayerListToolWindow, cid121);
			mcs.AddCommand(omç9);

			var cid128 = new CommandID(Guids.guidARCmdSet, 128);
			var omç10 = new OleMenuCommand(OnToggleGroupEditorToolWindow, cid128);
			mcs.AddCommand(omç10);

			var cid129 = new CommandID(Guids.guidARCmdSet, 129);
			var omç11 = new OleMenuCommand(OnToggleReportsLibraryToolWindow, cid129);
			mcs.AddCommand(omç11);

			// Report conversion command. It runs the converter asynchronously.
			var cid2052 = new CommandID(Guids.guidARCmdSet, 2052);
			var omç12 = new OleMenuCommand(OnConvertReport, cid2052);
			mcs.AddCommand(omç12);

			// Font name combo and, below it, its list fill companion.
			var cid116 = new CommandID(Guids.guidARCmdSet, 116);
			var omç13 = new OleMenuCommand(OnFontCombo, cid116);
			omç13.BeforeQueryStatus += new EventHandler(OnFontComboQueryStatus);
			omç13.Enabled = false;
			mcs.AddCommand(omç13);

			var cid117 = new CommandID(Guids.guidARCmdSet, 117);
			var omç14 = new OleMenuCommand(OnFontComboFill, cid117);
			mcs.AddCommand(omç14);

			//Font size
			var cid118 = new CommandID(Guids.guidARCmdSet, 118);
			var omç15 = new OleMenuCommand(OnSizeCombo, cid118);
			omç15.BeforeQueryStatus += new EventHandler(OnSizeComboQueryStatus);
			omç15.Enabled = false;
			mcs.AddCommand(omç15);

			var cid119 = new CommandID(Guids.guidARCmdSet, 119);
			var omç16 = new OleMenuCommand(OnSizeComboFill, cid119);
			mcs.AddCommand(omç16);

			//Font Style
			var cid114 = new CommandID(Guids.guidARCmdSet, 114);
			var omç17 = new OleMenuCommand(OnStyleCombo, cid114);
			omç17.BeforeQueryStatus += new EventHandler(OnStyleComboQueryStatus);
			omç17.Enabled = false;
			mcs.AddCommand(omç17);

			var cid115 = new CommandID(Guids.guidARCmdSet, 115);
			var omç18 = new OleMenuCommand(OnStyleComboFill, cid115);
			mcs.AddCommand(omç18);

			//Zoom
			var cid57 = new CommandID(Guids.guidARCmdSet, 57);
			var omç19 = new OleMenuCommand(OnZoomCombo, cid57);
			omç19.BeforeQueryStatus += new EventHandler(OnZoomComboBeforeQueryStatus);
			omç19.Enabled = false;
			mcs.AddCommand(omç19);

			var cid58 = new CommandID(Guids.guidARCmdSet, 58);
			var omç20 = new OleMenuCommand(OnZoomComboFill, cid58);
			mcs.AddCommand(omç20);

			// The formatting commands that map straight to designer actions are added last.
			AddSimpleCommands(mcs);
		}

		// Maps command IDs in the package command set to designer actions. Actions that have an on
		// or off state, such as bold, italic, underline, text alignment and bullets, also show a
		// checked state.
		private void AddSimpleCommands(OleMenuCommandService mcs)
		{
			AddCommandWithoutCheckedState(mcs, 44, DesignerAction.ReorderGroups);
			AddCommandWithoutCheckedState(mcs, 1792, DesignerAction.ZoomOut);
			AddCommandWithoutCheckedState(mcs, 1793, DesignerAction.ZoomIn);
			AddCommandWithCheckedState(mcs, 52, DesignerAction.FormatFontBold);
			AddCommandWithCheckedState(mcs, 25, DesignerAction.FormatFontItalic);
			AddCommandWithCheckedState(mcs, 26, DesignerAction.FormatFontUnderline);
			AddCommandWithoutCheckedState(mcs, 1809, DesignerAction.ForeColorDlg);
			AddCommandWithoutCheckedState(mcs, 1810, DesignerAction.BackColorDlg);
			AddCommandWithCheckedState(mcs, 27, DesignerAction.FormatTextAlignLeft);
			AddCommandWithCheckedState(mcs, 28, DesignerAction.FormatTextAlignCenter);
			AddCommandWithCheckedState(mcs, 29, DesignerAction.FormatTextAlignRight);
			AddCommandWithCheckedState(mcs, 30, DesignerAction.FormatTextAlignJustify);
			AddCommandWithCheckedState(mcs, 31, DesignerAction.FormatRTFBullets);
			AddCommandWithoutCheckedState(mcs, 113, DesignerAction.FormatRTFIndent);
			AddCommandWithoutCheckedState(mcs, 32, DesignerAction.FormatRTFOutdent);
			AddCommandWithoutCheckedState(mcs, 5, DesignerAction.FormatAlignToGrid);
			AddCommandWithoutCheckedState(mcs, 3, DesignerAction.FormatAlignLeft);
			AddCommandWithoutCheckedState(mcs, 4, DesignerAction.FormatAlignRight);
			AddCommandWithoutCheckedState(mcs, 6, DesignerAction.FormatAlignTop);
			AddCommandWithoutCheckedState(mcs, 2, DesignerAction.FormatAlignMiddle);
			AddCommandWithoutCheckedState(mcs, 1811, DesignerAction.FormatAlignCenter);
			AddVsCommand(mcs, 1, DesignerAction.FormatAlignBottom);
			AddCommandWithoutCheckedState(mcs, 37, DesignerAction.FormatSizeSameWidth);
			AddCommandWithoutCheckedState(mcs, 36, DesignerAction.FormatSizeSameHeight);
			AddCommandWithoutCheckedState(mcs, 35, DesignerAction.FormatSizeBoth);
			AddCommandWithoutCheckedState(mcs, 39, DesignerAction.FormatSizeToGrid);
			AddCommandWithoutCheckedState(mcs, 24, DesignerAction.FormatSpaceEquallyHorizontal);
			AddCommandWithoutCheckedState(mcs, 23, DesignerAction.FormatSpaceIncreaseHorizontal);
			AddCommandWithoutCheckedState(mcs, 22, DesignerAction.FormatSpaceDecreaseHorizontal);
			AddCommandWithoutCheckedState(mcs, 21, DesignerAction.FormatSpaceRemoveHorizontal);
			AddVsCommand(mcs, 49, DesignerAction.FormatSpaceEquallyVertical);
			AddVsCommand(mcs, 48, DesignerAction.FormatSpaceIncreaseVertical);
			AddVsCommand(mcs, 47, DesignerAction.FormatSpaceDecreaseVertical);
			AddVsCommand(mcs, 46, DesignerAction.FormatSpaceRemoveVertical);
			AddCommandWithoutCheckedState(mcs, 11, DesignerAction.FormatBringToFront);
			AddCommandWithoutCheckedState(mcs, 33, DesignerAction.FormatSendToBack);
		}

		private void AddVsCommand(OleMenuCommandService mcs, uint commandID, DesignerAction action)
		{
		}

		// Adds a command that runs the action with no value. Its enabled state is queried before
		// each display. Any exception during the query disables the command instead of reaching
		// the shell.
		private void AddCommandWithoutCheckedState(OleMenuCommandService mcs, uint commandID, DesignerAction action)
		{
			var cid121 = new CommandID(Guids.guidARCmdSet, (int)commandID);

			var cmd = new OleMenuCommand((_, _) => { ExecuteAction(action, null); }, cid121);

			cmd.BeforeQueryStatus += (sender, _) =>
			{
				var omc = (OleMenuCommand)sender;

				try
				{
					omc.Enabled = QueryActionEnabled(action);
				}
				catch (Exception)
				{
					omc.Enabled = false;
				}
			};
			cmd.Enabled = false;
			mcs.AddCommand(cmd);
		}

		// Works like AddCommandWithoutCheckedState, but the status handler also sets Checked from
		// QueryActionChecked. A failure in either query clears both flags.
		private void AddCommandWithCheckedState(OleMenuCommandService mcs, uint commandID, DesignerAction action)
		{
			var cid121 = new CommandID(Guids.guidARCmdSet, (int)commandID);

			var cmd = new OleMenuCommand((_, _) => { ExecuteAction(action, null); }, cid121);

			cmd.BeforeQueryStatus += (sender, _) =>
			{
				var omc = (OleMenuCommand)sender;

				try
				{
					omc.Enabled = QueryActionEnabled(action);
					omc.Checked = QueryActionChecked(action);
				}
				catch (Exception)
				{
					omc.Enabled = false;
					omc.Checked = false;
				}
			};
			cmd.Enabled = false;
			mcs.AddCommand(cmd);
		}

		// Refreshes the pane from the current description before showing it, so that a newly
		// created pane already matches the active document. The returned pane is stored for later
		// calls.
		private void OnShowReportExplorerToolWindow(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			UpdateReportExplorer(_activeDocumentDesc);
			_reportExplorerWindowPane = this.ShowToolWindow(_reportExplorerWindowPane);
		}

		private void OnShowLayerListToolWindow(object sender, EventArgs e)
		{
			UpdateLayerList(_activeDocumentDesc);
			_layerListWindowPane = this.ShowToolWindow(_layerListWindowPane);
		}

		private void OnShowGroupEditorToolWindow(object sender, EventArgs e)
		{
			UpdateGroupEditor(_activeDocumentDesc);
			_groupEditorWindowPane = this.ShowToolWindow(_groupEditorWindowPane);
		}

		// Setting NeedReportsLoad lets Update load the library even while the pane is still
		// hidden. A pane that does not exist yet is created by UpdateReportsLibrary, which also
		// runs first for that reason.
		private void OnShowReportsLibraryToolWindow(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_reportsLibraryWindowPane is not null)
				_reportsLibraryWindowPane.NeedReportsLoad = true;
			UpdateReportsLibrary(_activeDocumentDesc);
			_reportsLibraryWindowPane = this.ShowToolWindow(_reportsLibraryWindowPane);
		}

		// The toggle variants do the same refresh, then hide a visible pane or show a hidden one.
		private void OnToogleExplorerToolWindow(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			UpdateReportExplorer(_activeDocumentDesc);
			_reportExplorerWindowPane = this.ToggleToolWindow(_reportExplorerWindowPane);
		}

		private void OnToogleLayerListToolWindow(object sender, EventArgs e)
		{
			UpdateLayerList(_activeDocumentDesc);
			_layerListWindowPane = this.ToggleToolWindow(_layerListWindowPane);
		}

		private void OnToggleGroupEditorToolWindow(object sender, EventArgs e)
		{
			UpdateGroupEditor(_activeDocumentDesc);
			_groupEditorWindowPane = this.ToggleToolWindow(_groupEditorWindowPane);
		}

		private void OnToggleReportsLibraryToolWindow(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_reportsLibraryWindowPane is not null)
				_reportsLibraryWindowPane.NeedReportsLoad = true;
			UpdateReportsLibrary(_activeDocumentDesc);
			_reportsLibraryWindowPane = this.ToggleToolWindow(_reportsLibraryWindowPane);
		}

		// Shows a pane inside a system-aware DPI scope. If the scoped attempt throws for any
		// reason, the pane is shown once more outside the scope.
		private T? ShowToolWindow<T>(T toolWindow) where T : ToolWindowPane
		{
            // We need to record the current DPI before showing the tool window and restore it after showing.
            // This prevents Visual Studio from changing the DPI during the process of pop-up windows.
			try
			{
				return RunInSystemAwareDpiScopeImpl(() => ShowToolWindowImpl(toolWindow));
			}
			catch (Exception)
			{
			}
			// Reached only after the scoped attempt has thrown. An exception from this second
			// attempt propagates.
			return ShowToolWindowImpl(toolWindow);
		}

		// When no pane is passed, FindToolWindow with create set to true makes instance 0, and a
		// null result throws. A failure from Show becomes an exception through ThrowOnFailure.
		private T? ShowToolWindowImpl<T>(T toolWindow) where T : ToolWindowPane
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (toolWindow == null)
			{
				// create a tool window and assigns it to local var
				toolWindow = (T)FindToolWindow(typeof(T), 0, true);
				if (toolWindow == null)
				{
					throw new Exception("Failed to create tool window ");
				}
			}

			ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
			return toolWindow;
		}

		// A pane counts as visible when IsVisible returns S_OK. A null pane, or one that is not
		// visible, goes to ShowToolWindow and may be created there.
		private T? ToggleToolWindow<T>(T toolWindow) where T : ToolWindowPane
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// if the window is showing, hide it
			if ((toolWindow != null) && (((IVsWindowFrame)toolWindow.Frame).IsVisible() == VSConstants.S_OK))
			{
				((IVsWindowFrame)toolWindow.Frame).Hide();
				return toolWindow;
			}

			// otherwise, show it
			return this.ShowToolWindow(toolWindow);
		}

		// Does nothing unless both DTE and the UI service were obtained. The conversion runs as a
		// fire-and-forget joinable task, and its exceptions are written to the activity log, not
		// shown to the user.
		private void OnConvertReport(object sender, EventArgs e)
		{
			if(_dte is null || _uiService is null)
				return;
			ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
			{
				try
				{
					await ConvertReportAsync(_dte, _uiService, this);
				}
				catch (Exception ex)
				{
					ActivityLog.LogError("Conversion failed", ex.ToString());
				}
			}).FileAndForget("activereports/menu/convertreport");
		}

		// Builds the converter from the NuGet installer and uninstaller, a package query service
		// taken from the DI container, and DTE-based adapters, then runs it. Afterwards it returns
		// to the main thread and recomputes the active document description, so commands and tool
		// windows reflect the documents as they are after conversion.
		internal async Task ConvertReportAsync(_DTE dte, IUIService uiService, Microsoft.VisualStudio.Shell.IAsyncServiceProvider asyncServiceProvider)
		{
			var componentModel = await asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as Microsoft.VisualStudio.ComponentModelHost.IComponentModel;

			// Assumes.Present throws when the component model service is missing.
			Assumes.Present(componentModel);

			var installer = componentModel!.GetService<NuGet.VisualStudio.IVsPackageInstaller2>();
			var uninstaller = componentModel.GetService<NuGet.VisualStudio.IVsPackageUninstaller>();
			var queryService = Core.DI.DIContainer.GetService<Core.DI.INugetPackageQueryService>();
			var packageManager = new Converter.PackageManager.NugetPackageManager(new Converter.PackageManager.NuGetPackageService(installer, uninstaller, queryService), null);
			var uiService2 = new ConverterUIServiceAdapter(uiService);
			var solutionAdapter = new Converter.Adapters.DteSolutionAdapter(dte);
			var codeBehindEditorAdapter = new VsLicensesLicxEditorAdapter(dte);
			var taskFactory = new DteConvertProjectTaskFactory(solutionAdapter, packageManager, codeBehindEditorAdapter, queryService);
			var convertableItemFactory = new VsConvertableItemFactory(dte, null);
			var conversionUIFactory = new VsConversionUIFactory(dte);
			var packageUpdater = new VsPackageUpdater(packageManager);
			// The using declaration disposes the converter when the method exits, including when
			// an exception is thrown.
			using var converter = new ArReportConverter(solutionAdapter, uiService2, taskFactory, convertableItemFactory, conversionUIFactory, packageUpdater, new Converter.Infrastructure.WindowsBackupFileSystem(), ProcessingMode.FullUpdate, Converter.RoslynCodeBehindSerializer.Instance, null, new Converter.Infrastructure.VsFileSystemService());
			await converter.RunConverterAsync();
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			UpdateActiveDocumentDescription(dte);
		}

		/// <summary>
		/// Launch Combo Box in Font Toolbar
		/// </summary>
		private void OnFontCombo(object sender, EventArgs e)
		{
			// The shell sets InValue when the user picks a value and OutValue when it needs the
			// text to display, and both may arrive in one call. Example: picking "Arial" while
			// _selectedFontName is "Tahoma" stores "Arial" and runs FormatFontName with it.
			// Picking "Arial" again does nothing.
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			if (eventArgs.InValue != null)
			{
				if (eventArgs.InValue is string newValue && newValue != _selectedFontName)
				{
					_selectedFontName = newValue;
					ExecuteAction(DesignerAction.FormatFontName, _selectedFontName);
				}
			}

			if (eventArgs.OutValue != IntPtr.Zero)
			{
				// The displayed text is always read again from the designer. A null result is
				// stored and marshalled as it is.
				_selectedFontName = (string?)QueryActionValue(DesignerAction.FormatFontName);
				Marshal.GetNativeVariantForObject(_selectedFontName, eventArgs.OutValue);
			}
		}

		// Enabled only while the active designer, or the command processor, reports FormatFontName
		// as enabled.
		private void OnFontComboQueryStatus(object sender, EventArgs e)
		{
			((OleMenuCommand)sender).Enabled = QueryActionEnabled(DesignerAction.FormatFontName);
		}

		// Fills the list from the static FontNames of the integration service. When that list is
		// null, OutValue is left untouched.
		private static void OnFontComboFill(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			var fonts = ReportDesigner.VsPackageIntegrationService.FontNames;
			if (fonts != null)
			{
				Marshal.GetNativeVariantForObject(fonts, eventArgs.OutValue);
			}
		}

		// Same get and set protocol as OnFontCombo, applied to the font size through
		// FormatFontSize.
		private void OnSizeCombo(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			if (eventArgs.InValue != null)
			{
				if (eventArgs.InValue is string newValue && newValue != _selectedFontSize)
				{
					_selectedFontSize = newValue;
					ExecuteAction(DesignerAction.FormatFontSize, _selectedFontSize);
				}
			}

			if (eventArgs.OutValue != IntPtr.Zero)
			{
				_selectedFontSize = (string?)QueryActionValue(DesignerAction.FormatFontSize);
				Marshal.GetNativeVariantForObject(_selectedFontSize, eventArgs.OutValue);
			}
		}

		private void OnSizeComboQueryStatus(object sender, EventArgs e)
		{
			((OleMenuCommand)sender).Enabled = QueryActionEnabled(DesignerAction.FormatFontName);
		}

		// The size list is static on the integration service. Nothing is written when it is null.
		private static void OnSizeComboFill(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			var fonts = ReportDesigner.VsPackageIntegrationService.FontSizeArray;
			if (fonts != null)
			{
				Marshal.GetNativeVariantForObject(fonts, eventArgs.OutValue);
			}
		}

		// Same protocol for the style combo, using FormatStyle.
		private void OnStyleCombo(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			if (eventArgs.InValue != null)
			{
				if (eventArgs.InValue is string newValue && newValue != _selectedStyle)
				{
					_selectedStyle = newValue;
					ExecuteAction(DesignerAction.FormatStyle, _selectedStyle);
				}
			}

			if (eventArgs.OutValue != IntPtr.Zero)
			{
				_selectedStyle = (string?)QueryActionValue(DesignerAction.FormatStyle);
				Marshal.GetNativeVariantForObject(_selectedStyle, eventArgs.OutValue);
			}
		}

		private void OnStyleComboQueryStatus(object sender, EventArgs e)
		{
			((OleMenuCommand)sender).Enabled = QueryActionEnabled(DesignerAction.FormatStyle);
		}

		// Unlike the other fill handlers, this list comes from the active document. Nothing is
		// returned when the document has no package integration object or GetStyleSheets yields no
		// string array.
		private void OnStyleComboFill(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			if (_activeDocumentDesc.PackageIntegrationService == null)
				return;

			var styleSheets = _activeDocumentDesc.GetStyleSheets();
			if (styleSheets != null)
			{
				Marshal.GetNativeVariantForObject(styleSheets, eventArgs.OutValue);
			}
		}

		// Retrieve the list of zoom levels and pass it to the Zoom control.
		private static void OnZoomComboFill(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			var zoom = ReportDesigner.VsPackageIntegrationService.ZoomLevels;
			if (zoom != null)
			{
				Marshal.GetNativeVariantForObject(zoom, eventArgs.OutValue);
			}
		}

		// Handles all event related to zoom change.
		private void OnZoomCombo(object sender, EventArgs e)
		{
			if (e is not OleMenuCmdEventArgs eventArgs)
				return;

			if (eventArgs.InValue != null)
			{
				if (eventArgs.InValue is string newValue && newValue != _selectedZoomLevel)
				{
					_selectedZoomLevel = newValue;
					// The raw string from the combo is passed unchanged to the ZoomValue action.
					ExecuteAction(DesignerAction.ZoomValue, _selectedZoomLevel);
				}
			}

			// the editor wants to get the value to display
			if (eventArgs.OutValue != IntPtr.Zero)
			{
				_selectedZoomLevel = (string?)QueryActionValue(DesignerAction.ZoomValue);
				Marshal.GetNativeVariantForObject(_selectedZoomLevel, eventArgs.OutValue);
			}
		}

		private void OnZoomComboBeforeQueryStatus(object sender, EventArgs e)
		{
			((OleMenuCommand)sender).Enabled = QueryActionEnabled(DesignerAction.ZoomValue);
		}

		// Routes an action to the description's designer service when there is one, otherwise to
		// the command processor wrapper. With neither present, the call does nothing.
		private void ExecuteAction(DesignerAction action, object? value)
		{
			if (_activeDocumentDesc.ARDesignerService != null)
			{
				_activeDocumentDesc.ARDesignerService.ExecuteAction(action, value);
			}
			else
			{
				_commandProcessor?.ProcessMenuCommand(action, value);
			}
		}

		// Same routing for the enabled state. With no designer service and no processor, the
		// result is false.
		private bool QueryActionEnabled(DesignerAction action)
		{
			if (_activeDocumentDesc.ARDesignerService != null)
			{
				return _activeDocumentDesc.ARDesignerService.QueryActionEnabled(action);
			}

			return _commandProcessor?.GetCommandStateEnabled(action) == true;
		}

		// Same routing for the current value. With neither target present, the result is null.
		private object? QueryActionValue(DesignerAction action)
		{
			if (_activeDocumentDesc.ARDesignerService != null)
			{
				return _activeDocumentDesc.ARDesignerService.QueryActionValue(action);
			}

			return _commandProcessor?.GetCommandStateValue(action);
		}

		// Without a designer service, the processor's state value is converted to bool. A null
		// value gives false, and so does a value Convert.ToBoolean cannot cast. Example: a boxed
		// true or a boxed 1 gives true, and a boxed 0 gives false.
		private bool QueryActionChecked(DesignerAction action)
		{
			if (_activeDocumentDesc.ARDesignerService != null)
			{
				return _activeDocumentDesc.ARDesignerService.QueryActionChecked(action);
			}

			var value = _commandProcessor?.GetCommandStateValue(action);
			try
			{
				return value != null && Convert.ToBoolean(value);
			}
			catch (System.InvalidCastException)
			{
				return false;
			}
		}

		// True for names that start with any of a fixed set of case-sensitive prefixes covering
		// framework and vendor assemblies. FindReferencedAssemblies leaves such references out.
		private bool SkipAssembly(string name)
		{
			return name.StartsWith("Microsoft.")
				|| name.StartsWith("System.")
				|| name.StartsWith("GrapeCity.")
				|| name.StartsWith("VELROVEX.")
				|| name.StartsWith("SOLDENIX.")
				|| name.StartsWith("Fennetix.")
				|| name.StartsWith("Windows.");
		}

		// Collects reference info for the first active solution project. This is its own output
		// file, matched by a file name that contains the project name, plus every .dll or .exe
		// under the project folder whose bare name matches a project reference not excluded by
		// SkipAssembly. The first file found for a name wins. Any failure shows a message box and
		// returns what was gathered so far.
		public List<ReferenceInfo> FindReferencedAssemblies()
		{
			var assemblies = new Dictionary<string, ReferenceInfo>();
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				Project? proj = null;
				// ActiveSolutionProjects holds the projects selected in the solution. Only the
				// first entry is used, and an empty selection gives an empty list.
				if (_dte?.ActiveSolutionProjects is Array arr && arr.Length > 0)
				{
					proj = arr.GetValue(0) as Project;
				}

				if (proj == null)
					return assemblies.Values.ToList();

				var allRefs = new HashSet<string>();
				(allRefs as ICollection<string>).AddRange(
					new ProjectContextAdapter(proj)
						.GetReferences()
						.Select(x => x.Name)
						.Where(x => !SkipAssembly(x)));
				// The whole project tree is scanned recursively, so output files in subfolders
				// such as bin and obj are included.
				var projDir = Path.GetDirectoryName(proj.FullName);
				var files = new HashSet<string>();
				(files as ICollection<string>).AddRange(Directory.GetFiles(projDir, "*.dll", SearchOption.AllDirectories));
				(files as ICollection<string>).AddRange(Directory.GetFiles(projDir, "*.exe", SearchOption.AllDirectories));
				var projectName = proj.Name;
				// Any file whose name contains the project name matches. The first one in the
				// set's enumeration order becomes the project's entry, keyed by the project name.
				var projectAssembly = files.Where(x => Path.GetFileName(x).Contains(projectName)).FirstOrDefault();
				if (projectAssembly != null)
				{
					var assembly = AssemblyData.GetAssemblyVersion(projectAssembly);
					assemblies.Add(proj.Name, new ReferenceInfo(proj.Name, projectAssembly, assembly));
				}

				foreach (var file in files)
				{
					// Example: "C:\p\bin\Foo.Data.dll" becomes "Foo.Data", which is then looked up
					// among the reference names.
					var name = Path.GetFileName(file).Replace(".dll", "").Replace(".exe", "");
					if (!allRefs.Contains(name))
						continue;

					// A name that is already present, including the project's own entry, keeps its
					// first file.
					if (assemblies.ContainsKey(name))
						continue;

					var version = AssemblyData.GetAssemblyVersion(file);

					assemblies.Add(name, new ReferenceInfo(name, file, version));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "\r\n\r\n" + ex.StackTrace);
			}
			return assemblies.Values.ToList();
		}

		// Class names from the assembly at the given path, sorted with the default string
		// comparer.
		public IList<string> GetClasses(string assemblyPath)
		{
			var items = AssemblyData.GetClasses(assemblyPath).ToList();
			return items.OrderBy(x => x).ToList();
		}

		// Member names of the given class, read from the assembly file and sorted the same way.
		public IList<string> GetClassProperties(string assemblyPath, string fullClassName)
		{
			var items = AssemblyData.GetClassMemberNames(assemblyPath, fullClassName).ToList();
			return items.OrderBy(x => x).ToList();
		}

		#region IPackageService implementation
		// Null and duplicate hosts are ignored. A newly added host gets serializer injection right
		// away.
		void IPackageService.AddHost(System.ComponentModel.Design.IDesignerHost host)
		{
			if (host == null)
				return;
			if (_designerHosts.Contains(host))
				return;
			_designerHosts.Add(host, null);
			SerializerInjectionService.InjectForHost(host);
		}

		// Removing a null or unknown host does nothing.
		void IPackageService.RemoveHost(System.ComponentModel.Design.IDesignerHost host)
		{
			if (host == null)
				return;

			if (!_designerHosts.Contains(host))
				return;

			_designerHosts.Remove(host);
		}

		// Asks the shell to refresh command status. A true argument requests an immediate update.
		void IPackageService.UpdateCommandUI(bool immediateUpdate)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_vsUiShell?.UpdateCommandUI(immediateUpdate ? 1 : 0);
		}

		// Adds the assembly of the given type to the host's project, then adds each of that
		// assembly's direct dependencies whose simple name is not yet a project reference. It
		// returns quietly when the host has no ProjectItem, the item has no project, or the
		// project is not a VSProject. Each addition tries the full assembly name first and falls
		// back to the local file path.
		void ICodeDomPackageService.AddReference(IDesignerHost host, Type type)
		{
			Assembly assembly = type.Assembly;
			ThreadHelper.ThrowIfNotOnUIThread();
			var projectItem = host.GetService(typeof(ProjectItem)) as ProjectItem;
			if (projectItem == null)
				return;

			if (projectItem.ContainingProject == null)
				return;

			if (!(projectItem.ContainingProject.Object is VSLangProj.VSProject proj))
				return;

			// Captured before the main reference is added. These are the dependencies checked
			// below.
			var assemblyName = assembly.GetReferencedAssemblies();

			// Add the assembly to the project
			try
			{
				// EscapedCodeBase is a file URI, and LocalPath turns it into a file system path.
				// If adding the main reference fails, the failure is ignored and the dependency
				// pass still runs.
				var filePath = new Uri(assembly.EscapedCodeBase).LocalPath;
				if (assembly.GlobalAssemblyCache == true)
				{
					try
					{
						proj.References.Add(assembly.FullName);
					}
					catch
					{
						proj.References.Add(filePath);
					}
				}
				else
				{
					proj.References.Add(filePath);
				}
			}
			catch
			{
			}

			// we need to Add the dependent assemblies
			var coll = new ArrayList();    //List of assemblies that need to be added to the project
			foreach (var assemblyname in assemblyName)
			{
				bool found = false;
				foreach (VSLangProj.Reference projectReference in proj.References)
				{
					// CompareTo compares with the current culture and is case-sensitive.
					if (assemblyname.Name.CompareTo(projectReference.Name) == 0)
					{
						found = true;
						break;
					}
				}

				if (found == false)
					coll.Add(assemblyname);
			}

			// Dependencies that cannot be loaded are skipped. A dependency whose full-name
			// addition fails is added by its file path instead.
			foreach (AssemblyName nameOfAssembly in coll)
			{
				Assembly assemblyToAdd;
				try
				{
					assemblyToAdd = Assembly.Load(nameOfAssembly);
				}
				catch
				{
					continue;
				}

				try
				{
					proj.References.Add(assemblyToAdd.FullName);
				}
				catch
				{
					string filePath = new Uri(assemblyToAdd.EscapedCodeBase).LocalPath;
					proj.References.Add(filePath);
				}
			}
		}

		// Web site detection is delegated to WebProjectHelper, using the host.
		bool ICodeDomPackageService.IsWebProject(IDesignerHost host)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return WebProjectHelper.IsWebSiteProject(host);
		}

		// The designer builds the project before it loads the report's type and reads the
		// project's output folder (the older package class did the same through DTE).
		void ICodeDomPackageService.BuildProject()
		{
			// Building does nothing when DTE was not obtained.
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_dte != null)
				GrapeCity.ActiveReports.Serializer.Internal.DteProjectHelpers.BuildProject(_dte);
		}

		// Null when the host has no ProjectItem service.
		string? ICodeDomPackageService.GetBinPath(IDesignerHost host) =>
			host.GetService(typeof(ProjectItem)) is ProjectItem projectItem ? GrapeCity.ActiveReports.Serializer.Internal.DteProjectHelpers.GetBinPath(projectItem) : null;

		void ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
		{
			// Set inside the lambda just before the action runs. The catch filter reads it, so an
			// exception thrown after the action has started is not caught here, and the action
			// never runs twice.
			bool started = false;
			try
			{
				// When the DPI scope is unavailable or throws before the action starts, the action
				// runs without it. An exception from the action itself propagates.
				RunInSystemAwareDpiScopeImpl(() =>
				{
					started = true;
					action();
					return (object?)null;
				});
			}
			catch when (!started)
			{
				action();
			}
		}

		// An empty string when DTE was not obtained.
		string IPackageService.Version
		{
			get
			{
				if (_dte == null) return string.Empty;
				ThreadHelper.ThrowIfNotOnUIThread();
				return _dte.Version;
			}
		}

		// Writes each error on its own line to the active pane of the Output window. Any
		// exception, including a missing window or a non-string entry, is swallowed.
		void IPackageService.OutputWindow(ArrayList errors)
		{
			try
			{
				if (_dte == null) return;
				ThreadHelper.ThrowIfNotOnUIThread();
				OutputWindowPane? oWindow = null;

				var wnd = _dte.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
				if (wnd != null)
				{
					var win = wnd.Object as OutputWindow;

					if (win != null)
					{
						oWindow = win.ActivePane;

						if (oWindow != null)
						{
							var sb = new StringBuilder();
							foreach (string err in errors)
							{
								sb.Append(err + "\r\n");
							}

							oWindow.OutputString(sb.ToString());
						}
					}
				}
			}
			catch { }
		}

		IThemeManager IPackageService.ThemeManager => ThemeManager.Instance;

		// Removes components whose exact runtime type is in the filter list; derived types are
		// kept. For fixed page layout reports, Body and FixedPage are hidden along with
		// PageReport. Otherwise only PageReport is hidden.
		IComponent[] IPackageService.FilterSelectableComponents(IEnumerable<IComponent> allComponents, bool isFPL)
		{
			var typesToFilter = isFPL
				? new Type[] { typeof(Body), typeof(FixedPage), typeof(PageReport) }
				: new Type[] { typeof(PageReport) };
			return allComponents
				.Where(component => !typesToFilter.Contains(component.GetType()))
				.ToArray();
		}

		// Can be called from any thread. Off the UI thread, JoinableTaskFactory.Run blocks the
		// caller until the work has run on the main thread and returns its result.
		IList<ConnectionStringSettings> IPackageService.GetConnectionStringSettings()
		{
			if (!ThreadHelper.CheckAccess())
			{
				return ThreadHelper.JoinableTaskFactory.Run(async () =>
				{
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					return GetConnectionStringSettings();
				});
			}

			return GetConnectionStringSettings();
		}

		// Reads connection strings from App.*.config and Web.*.config files and from
		// appsettings*.json files in the active projects. Files whose base name ends in Debug or
		// Development are used only when every file of that kind does; otherwise they are dropped
		// and the rest are read. Without DTE the result is an empty array.
		private IList<ConnectionStringSettings> GetConnectionStringSettings()
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if (_dte == null)
				return new ConnectionStringSettings[0];

			var dataSources = new Dictionary<string, XDocument>();
			var appSettingsSources = new Dictionary<string, JsonDocument>();
			// When no project is selected in the solution, the project that owns the active
			// document is used instead.
			var activeProjects = (Array)_dte.ActiveSolutionProjects;

			// Web Applications with config transforms use ActiveSolutionProjects
			// while websites without config use ActiveDocument

			if (activeProjects.Length == 0)
			{
				var project = _dte.ActiveDocument?.ProjectItem?.ContainingProject;
				if (project != null)
					activeProjects = new Project[] { project };
			}

			foreach (Project project in activeProjects)
			{
				var projectItems = project.ProjectItems;
				if (projectItems == null) continue;
				foreach (ProjectItem projectItem in projectItems)
				{
					var name = projectItem.Name;
					if (name.StartsWith("App.", StringComparison.OrdinalIgnoreCase) ||
					    name.StartsWith("Web.", StringComparison.OrdinalIgnoreCase))
					{
						if (name.EndsWith(".config", StringComparison.OrdinalIgnoreCase))
						{
							// Files are keyed by their name without extension, so a later file
							// with the same base name, for example from another project, replaces
							// an earlier one.
							var fileName = projectItem.get_FileNames(0);
							var xDocument = XDocument.Load(fileName);
							dataSources[Path.GetFileNameWithoutExtension(fileName)] = xDocument;
						}
					}

					if (name.StartsWith("appsettings.", StringComparison.OrdinalIgnoreCase) &&
					    name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
					{
						var fileName = projectItem.get_FileNames(0);
						// Comments are skipped and trailing commas accepted, so appsettings files
						// that use either still parse. Other malformed JSON throws out of this
						// method.
						var jDocument = JsonDocument.Parse(File.ReadAllText(fileName), new JsonDocumentOptions
						{
							CommentHandling = JsonCommentHandling.Skip, 
							AllowTrailingCommas = true
						});
						appSettingsSources[Path.GetFileNameWithoutExtension(fileName)] = jDocument;
					}
				}
			}

			var connectionStrings = new List<ConnectionStringSettings>();

			// Example: with "Web" and "Web.Debug" loaded, keys is ["Web.Debug"]. The counts
			// differ, so Web.Debug is removed and only Web is read. With only "App.Debug" loaded,
			// the counts match and it is kept.
			var keys = dataSources.Keys.Where(key =>
					key.EndsWith("Debug", StringComparison.OrdinalIgnoreCase) ||
					key.EndsWith("Development", StringComparison.OrdinalIgnoreCase))
				.ToList();
			if (dataSources.Count > 0 && dataSources.Count != keys.Count)
			{
				foreach (var key in keys)
				{
					dataSources.Remove(key);
				}
			}

			foreach (var dataSource in dataSources)
			{
				// Every add element under any connectionStrings element contributes its name,
				// connection string and provider name. A missing attribute becomes null.
				connectionStrings.AddRange(
					dataSource.Value.Descendants("connectionStrings").Elements("add")
						.Select(add =>
							new ConnectionStringSettings(
								add.Attribute("name")?.Value,
								add.Attribute("connectionString")?.Value,
								add.Attribute("providerName")?.Value)));
			}
			
			keys = appSettingsSources.Keys.Where(key =>
					key.EndsWith("Debug", StringComparison.OrdinalIgnoreCase) ||
					key.EndsWith("Development", StringComparison.OrdinalIgnoreCase))
				.ToList();
			if (appSettingsSources.Count > 0 && appSettingsSources.Count != keys.Count)
			{
				foreach (var key in keys)
				{
					appSettingsSources.Remove(key);
				}
			}

			foreach (var jsonSource in appSettingsSources)
			{
				// Each property of the top-level ConnectionStrings object becomes a setting
				// without a provider. ToString gives the plain value for JSON strings and the raw
				// JSON text for other value kinds.
				if (jsonSource.Value.RootElement.TryGetProperty("ConnectionStrings", out var connectionStringsJsonElement))
				{
					connectionStrings.AddRange(connectionStringsJsonElement.EnumerateObject()
						.Select(cs => new ConnectionStringSettings(cs.Name, cs.Value.ToString())));
				}
			} 

			return connectionStrings;
		}

        #endregion

        // Closes the active document, prompting to save, and sets _reopenLastDocument. The next
        // idle update then runs Solution Explorer's default action on its selection, which opens
        // the selected item again.
        void IPackageService.ReloadActiveDocument()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var activeDocument = _dte?.ActiveDocument;
            activeDocument?.Close(vsSaveChanges.vsSaveChangesPrompt);
            _reopenLastDocument = true;
        }

        // Looks up the register-data-provider service globally. If it is found, the extension is
        // added asynchronously without waiting. Nothing happens when the service is missing.
        void IPackageService.RegisterDataProvider(object project, string name, string displayName, string type)
        {
	        if (GetGlobalService(typeof(ReportDesigner.SRegisterDataProviderService)) is ReportDesigner.IRegisterDataProviderService service)
	        {
	            ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
	            {
		            await service.AddExtensionAsync(project, name, displayName, type);
	            }).FileAndForget("activereports/packageservice/registerdataprovider");
	        }
        }

		#region IVsInstalledProduct implementation

		// Resource IDs and strings that the shell reads for the product listing and about box.
		public int IdBmpSplash(out uint pIdBmp)
		{
			pIdBmp = 402;
			return VSConstants.S_OK;
		}

		public int ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = Resources.ProductDetails;
			return VSConstants.S_OK;
		}

		public int IdIcoLogoForAboutbox(out uint pIdIco)
		{
			pIdIco = 400;
			return VSConstants.S_OK;
		}

		public int ProductID(out string pbstrPID)
		{
			pbstrPID = VersionInfo.Version;
			return VSConstants.S_OK;
		}

		public int OfficialName(out string pbstrName)
		{
			pbstrName = string.Format(Resources.OfficialName, AssemblyInfo.MajorVersion);
			return VSConstants.S_OK;
		}
		#endregion
		#region IVsDebuggerEvents implementation

		// Maps the debugger mode to DebugMode, defaulting to Design for any other value, and
		// notifies every registered host that offers IVsPackageIntegration. Tool windows are
		// enabled only in Design mode. The flag is stored, so panes created later by the Update
		// methods start in the same state.
		int IVsDebuggerEvents.OnModeChange(DBGMODE dbgmodeNew)
		{
			var debugState = DebugMode.Design;
			switch (dbgmodeNew)
			{
				case DBGMODE.DBGMODE_Design:
					debugState = DebugMode.Design;
					break;

				case DBGMODE.DBGMODE_Break:
					debugState = DebugMode.Break;
					break;

				case DBGMODE.DBGMODE_Run:
					debugState = DebugMode.Run;
					break;
			}

			foreach (var host in _designerHosts.Keys)
			{
				if (((IDesignerHost)host).GetService(typeof(IVsPackageIntegration)) is IVsPackageIntegration integration)
				{
					integration.OnDebugModeChanged(debugState);
				}
			}

            _toolWindowEnableDefault = (debugState == DebugMode.Design);

            if (_reportExplorerWindowPane is not null)
				_reportExplorerWindowPane.Enabled = (debugState == DebugMode.Design);
			if (_layerListWindowPane is not null)
				_layerListWindowPane.Enabled = (debugState == DebugMode.Design);
			if (_groupEditorWindowPane is not null)
				_groupEditorWindowPane.Enabled = (debugState == DebugMode.Design);
			if (_reportsLibraryWindowPane is not null)
				_reportsLibraryWindowPane.Enabled = (debugState == DebugMode.Design);

			return VSConstants.S_OK;
		}

		#endregion

		#region IVsUpdateSolutionEvents implementation

		int IVsUpdateSolutionEvents.OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy) => VSConstants.S_OK;

		// Notifies every registered host that offers IVsPackageIntegration that a build is
		// starting. It never cancels the build.
		int IVsUpdateSolutionEvents.UpdateSolution_Begin(ref int pfCancelUpdate)
		{
			foreach (var host in _designerHosts.Keys)
			{
				if (((IDesignerHost)host).GetService(typeof(IVsPackageIntegration)) is IVsPackageIntegration integration)
				{
					integration.OnSolutionBuilding();
				}
			}
			return VSConstants.S_OK;
		}

		int IVsUpdateSolutionEvents.UpdateSolution_Cancel() => VSConstants.S_OK;
		int IVsUpdateSolutionEvents.UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand) => VSConstants.S_OK;
		int IVsUpdateSolutionEvents.UpdateSolution_StartUpdate(ref int pfCancelUpdate) => VSConstants.S_OK;

		#endregion

		#region Initialization of the package; this section is only needed when the package is exported

		/// <summary>
		/// Initialization of the package.
		/// </summary>
		protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
		{
			// All service lookups and registrations below run on the main thread.
			await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

#pragma warning disable CA1416
			// Tries _DTE first, then DTE. Without either, the package marks itself as having
			// nothing to dispose and skips all remaining setup, including commands and tool
			// windows.
			var service = await GetServiceAsync(typeof(_DTE));
			_dte = service as _DTE;
			if (_dte is null)
			{
				service = await GetServiceAsync(typeof(DTE));
				_dte = service as _DTE;
			}
			if (_dte is null)
			{
				_nothingToDispose = true;
				return;
			}

			service = await GetServiceAsync(typeof(IMenuCommandService));
			_mcs = service as OleMenuCommandService;

			service = await GetServiceAsync(typeof(IVsDebugger));
			_debugger = service as IVsDebugger;

			service = await GetServiceAsync(typeof(IVsSolutionBuildManager));
			_solutionBuildManager = service as IVsSolutionBuildManager;

			service = await GetServiceAsync(typeof(SVsUIShell));
			_vsUiShell = service as IVsUIShell;
			// The UI shell is required: Assumes.Present throws when it is missing. The other
			// services may stay null.
			Assumes.Present(_vsUiShell);

			service = await GetServiceAsync(typeof(IUIService));
			_uiService = service as IUIService;

			service = await GetServiceAsync(typeof(SComponentModel));
			_componentModel = service as Microsoft.VisualStudio.ComponentModelHost.IComponentModel;
#pragma warning restore CA1416

			// Order: the DI container is configured first, then the code-based services, then the
			// WinForms editor factory. RegisterCodeBased uses _dte, which is known to be non-null
			// at this point.
			Core.DI.DIContainer.ConfigureServices(this);
			RegisterCodeBased(this);
			RegisterCodeBasedNetframework();

			// Confirms main-thread execution again after the preceding awaits.
			await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
			// Hooks designers created from now on and handles those already open. Every existing
			// host is hooked on LoadComplete for XML designers, and a host whose root component is
			// already set gets injection immediately. Removing the handler before adding it keeps
			// at most one subscription per host.
			if (await GetServiceAsync(typeof(IDesignerEventService)) is IDesignerEventService des)
			{
				des.DesignerCreated += OnDesignerCreated;
				if (des.Designers != null)
				{
					foreach (IDesignerHost host in des.Designers)
					{
						host.LoadComplete -= OnDesignerLoadComplete;
						host.LoadComplete += OnDesignerLoadComplete; // xml file designer

						if (host.RootComponent != null) // code file designer
						{
							SerializerInjectionService.InjectForHost(host);
						}
					}
				}
			}

			// Second stage: it yields, returns to the main thread, and then adds commands, the
			// editor factory, the interceptor, event sinks and idle monitoring.
			await InitializeImplAsync(this);

			// Async service factories, promoted to the global container. Each service is created
			// and initialised on its first request.
			AddService(typeof(Converter.SReportConverterService), CreateReportConverterServiceAsync, true);
			AddService(typeof(ReportDesigner.SRegisterDataProviderService), CreateRegisterDataProviderServiceAsync, true);
			AddService(typeof(ReportDesigner.SNugetInstallerService), CreateNugetInstallerServiceAsync, true);
		}

		// Subscribes at most once per host. The handler removes itself after the first load.
		private void OnDesignerCreated(object sender, DesignerEventArgs e)
		{
			if (e.Designer != null)
			{
				e.Designer.LoadComplete -= OnDesignerLoadComplete;
				e.Designer.LoadComplete += OnDesignerLoadComplete;
			}
		}

		// One-shot handler. Unsubscribing before injection means a later reload of the host does
		// not inject again through this handler.
		private void OnDesignerLoadComplete(object? sender, EventArgs e)
		{
			if (sender is IDesignerHost host)
			{
				host.LoadComplete -= OnDesignerLoadComplete;
				SerializerInjectionService.InjectForHost(host);
			}
		}

		// Static, so the package is passed in explicitly. After yielding, the work runs in
		// BackgroundThreadInitialization on the main thread.
		private static async Task InitializeImplAsync(ArVsPackage20 package)
		{
			//yield all events on the UI thread, otherwise synchronous listeners can deadlock when invoked from the background thread after the async subscribe
			await Task.Yield();
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			package.BackgroundThreadInitialization();
		}

		private void BackgroundThreadInitialization()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// Without a menu command service none of this stage runs, so there are no commands, no
			// editor factory, no interceptor, no event subscriptions and no idle monitoring.
			if (_mcs == null) return;
			((IServiceContainer)this).AddService(typeof(IPackageService), this, true); // this replaces the existing service instance with the same type. In other words this intentionally overrides the service provided by ActiveReports package 
			// Also registers the package in the global service registry, replacing any previous
			// IPackageService entry there.
			GlobalServices.Instance.ReplaceOrAddService(typeof(IPackageService), this);

			AddCommands(_mcs);

			_editorFactory = new EditorFactory(this);
			// The XML report editor factory is registered here, after the code-based factory
			// registered in InitializeAsync.
			RegisterEditorFactory(_editorFactory);

			RegisterCommandInterceptor();

			SubscribeToVisualStudioEvents();

			StartMonitoringActiveDocumentChange();
		}

		// Registers the RebuildInterceptor at priority 0 with the priority command target service.
		// The cookie is kept for UnregisterCommandInterceptor.
		private void RegisterCommandInterceptor()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var registerPriorityCommandTarget = GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
			// Assumes.Present throws when the priority command target service is missing.
			Assumes.Present(registerPriorityCommandTarget);
			//create interceptor and advise the rebuild command with high-priority
			//IOW, our interceptor will intercept and handle rebuild command before VS Project Designer gets the command
			_interceptor = new RebuildInterceptor(this);
			registerPriorityCommandTarget.RegisterPriorityCommandTarget(0, _interceptor, out _cookie);
		}

		// Can be called more than once: the cookie is zeroed after unregistration, and a missing
		// service skips the call.
		private void UnregisterCommandInterceptor()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_cookie != 0)
			{
				(GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget)?.UnregisterPriorityCommandTarget(_cookie);
				_cookie = 0;
			}
		}

		// Factory for the converter service. The service receives the component model fetched
		// during initialisation, which may be null, and is initialised before it is returned.
		public async Task<object?> CreateReportConverterServiceAsync(
			IAsyncServiceContainer container,
			CancellationToken cancellationToken,
			Type serviceType)
		{
			var service = new Converter.ReportConverterService(_componentModel, this);
			await service.InitializeAsync(cancellationToken);
			return service;
		}

		// Factory for the data provider registration service, initialised before it is returned.
		public async Task<object?> CreateRegisterDataProviderServiceAsync(
			IAsyncServiceContainer container,
			CancellationToken cancellationToken,
			Type serviceType)
		{
			var service = new RegisterDataProviderService(this);
			await service.InitializeAsync(cancellationToken);
			return service;
		}

		// Factory for the NuGet installer service, initialised before it is returned.
		public async Task<object?> CreateNugetInstallerServiceAsync(
			IAsyncServiceContainer container,
			CancellationToken cancellationToken,
			Type serviceType)
		{
			var service = new NugetInstallerService(this);
			await service.InitializeAsync(cancellationToken);
			return service;
		}

		#endregion

        /// <summary>
        /// Keep an eye on which document is activate so I can update the commands
        /// I need to monitor this by looking at an idling message, because it
        /// is the only way to be notified of when the active document has
        /// actually changed.
        /// </summary>
        private void StartMonitoringActiveDocumentChange()
        {
            // The handler runs on every Idle event for the rest of the package's lifetime and is
            // never removed. Any exception from the update is swallowed, so idle processing
            // continues.
            Application.Idle += (a, b) =>
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                try
                {
                    UpdateActiveDocumentDescription(_dte);
                }
				catch (Exception)
				{
				}
			};
		}

		// Set by ReloadActiveDocument and cleared by the next idle update, once DTE turns out to
		// be a DTE2.
		bool _reopenLastDocument = false;

		/// <summary>
		/// Assigns _activeDocument, transferring from editor plugin to package.
		/// Also notifies IDE that document selection changed.
		/// </summary>
		private void UpdateActiveDocumentDescription(_DTE? dte)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// If VS is shutting down, sometimes the services are already null; the best thing is just to silently abort

			if (dte == null) return;

			// Reopen request: it runs Solution Explorer's default action on the current selection
			// and clears the flag. The flag stays set when DTE is not a DTE2.
			if (_reopenLastDocument)
			{
				if (dte is DTE2 vs)
				{
					vs.ToolWindows?.SolutionExplorer?.DoDefaultAction();
					_reopenLastDocument = false;
				}
			}

			EnvDTE.Document? activeDocument;
			try
			{
				activeDocument = dte.ActiveDocument;
			}
			catch (ArgumentException)
			{
				// Bug in VS when current editor window has failed to attach to document
				activeDocument = null;
			}

			// A new description is built on each pass. Equals compares its references with the
			// stored one, so an unchanged document returns early without touching the commands or
			// the tool windows.
			var description = new ActiveDocumentDescription(this, activeDocument);

			//description has not changed => no need to proceed
			if (_activeDocumentDesc.Equals(description))
			{
				return;
			}

			_activeDocumentDesc = description;
			// The wrapper is rebuilt on every change, from the designer's CommandProcessor
			// property read by name. The value is null when the description has no component
			// designer.
			_commandProcessor = new CommandProcessorWrapper(_activeDocumentDesc.ComponentDesigner?.GetProperty("CommandProcessor"));

			// The toolbox is updated first, then each tool window is refreshed from the new
			// description.
			UpdateToolbox();
			UpdateLayerList(_activeDocumentDesc);
			UpdateReportExplorer(_activeDocumentDesc);
			UpdateGroupEditor(_activeDocumentDesc);
			UpdateReportsLibrary(_activeDocumentDesc);
		}

		// Removes the package's toolbox tabs when the active document's toolbox service is a
		// ToolBoxServiceVS. The designer service or the report designer then fills the toolbox
		// again. When neither exists, the tabs simply stay removed.
		private void UpdateToolbox()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_activeDocumentDesc.GetService<IToolboxService>() is ToolBoxServiceVS toolbox)
			{
				foreach (var category in ToolboxCategories)
				{
					toolbox.RemoveCategory(category);
				}
			}

			_activeDocumentDesc.ARDesignerService?.InitToolbox();
			_activeDocumentDesc.ArReportDesigner?.InitializeToolbox(true);
		}

		// Creates the pane on first use and applies the design-mode enabled state before passing
		// the description on. A pane that cannot be created is silently ignored until a later
		// call.
		private void UpdateReportExplorer(ActiveDocumentDescription? activeDocumentDescription)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_reportExplorerWindowPane == null)
			{
				_reportExplorerWindowPane = this.CreateToolWindow<ReportExplorerWindowPane>();
			}

			if (_reportExplorerWindowPane == null)
			{
				return;
			}
            _reportExplorerWindowPane.Enabled = this._toolWindowEnableDefault;
            if (activeDocumentDescription == null)
				return;

			_reportExplorerWindowPane.Update(activeDocumentDescription);
		}

		// Same create, enable and update sequence as UpdateReportExplorer, for the layer list.
		private void UpdateLayerList(ActiveDocumentDescription activeDocumentDescription)
		{
			if (_layerListWindowPane == null)
			{
				_layerListWindowPane = this.CreateToolWindow<LayerListWindowPane>();
			}

			if (_layerListWindowPane == null)
			{
				return;
			}

            _layerListWindowPane.Enabled = this._toolWindowEnableDefault;
            if (activeDocumentDescription == null)
				return;

			_layerListWindowPane.Update(activeDocumentDescription);
		}

		// Same sequence for the group editor.
		private void UpdateGroupEditor(ActiveDocumentDescription activeDocumentDescription)
		{
			if (_groupEditorWindowPane == null)
			{
				_groupEditorWindowPane = this.CreateToolWindow<GroupEditorWindowPane>();
			}

			if (_groupEditorWindowPane == null)
			{
				return;
			}

            _groupEditorWindowPane.Enabled = this._toolWindowEnableDefault;
            if (activeDocumentDescription == null)
				return;

			_groupEditorWindowPane.Update(activeDocumentDescription);
		}

		// Same sequence for the reports library. When the pane is visible, NeedReportsLoad is set
		// so that Update may load reports; loading still happens at most once per pane.
		private void UpdateReportsLibrary(ActiveDocumentDescription? activeDocumentDescription)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_reportsLibraryWindowPane == null)
			{
				_reportsLibraryWindowPane = this.CreateToolWindow<ReportsLibraryWindowPane>();
			}

			if (_reportsLibraryWindowPane == null)
			{
				return;
			}

            _reportsLibraryWindowPane.Enabled = this._toolWindowEnableDefault;
            if (activeDocumentDescription == null)
				return;

			// if report library visible - need to update reports
			if (_reportsLibraryWindowPane.IsVisible)
				_reportsLibraryWindowPane.NeedReportsLoad = true;

			_reportsLibraryWindowPane.Update(activeDocumentDescription);
		}

		// Subscribes to debugger events and immediately applies the current mode, so the tool
		// windows start in the right enabled state. If GetMode fails, the array keeps its default
		// element, which OnModeChange maps like any other value. Build events are subscribed when
		// the build manager exists.
		private void SubscribeToVisualStudioEvents()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_debugger != null)
			{
				_debugger.AdviseDebuggerEvents(this, out _debuggerEventsCookie);
				var dbgmodeWhy = new DBGMODE[1];
				try
				{
					ErrorHandler.ThrowOnFailure(_debugger.GetMode(dbgmodeWhy));
				}
				catch (Exception)
				{ }

				((IVsDebuggerEvents)this).OnModeChange(dbgmodeWhy[0]);
			}

			if (_solutionBuildManager != null)
			{
				_solutionBuildManager.AdviseUpdateSolutionEvents(this, out _solutionEventsCookie);
			}
		}

		// Passes back the stored cookies. Called only from Dispose.
		private void UnsubscribeFromVisualStudioEvents()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_debugger != null)
			{
				_debugger.UnadviseDebuggerEvents(_debuggerEventsCookie);
			}

			if (_solutionBuildManager != null)
			{
				_solutionBuildManager.UnadviseUpdateSolutionEvents(_solutionEventsCookie);
			}
		}

		// Skipped entirely when initialisation stopped early. Otherwise it removes the tool strip
		// from theming, disposes the panes and editor factory, stops the refresher, unsubscribes
		// events, unregisters the interceptor and resets the description. The base Dispose is
		// always called.
		protected override void Dispose(bool disposing)
		{
			if (disposing && !_nothingToDispose)
			{
				ThreadHelper.ThrowIfNotOnUIThread();

				ThemeManager.Instance?.RemoveControl(ColorableToolStrip.Instance);

				if (_reportExplorerWindowPane != null)
				{
					_reportExplorerWindowPane.Dispose();
					_reportExplorerWindowPane = null;
				}

				if (_layerListWindowPane != null)
				{
					_layerListWindowPane.Dispose();
					_layerListWindowPane = null;
				}

				if (_groupEditorWindowPane != null)
				{
					_groupEditorWindowPane.Dispose();
					_groupEditorWindowPane = null;
				}

				if (_reportsLibraryWindowPane != null)
				{
					_reportsLibraryWindowPane.Dispose();
					_reportsLibraryWindowPane = null;
				}

				if (_editorFactory != null)
				{
					_editorFactory.Dispose();
					_editorFactory = null;
				}

				_winFormsEditorFactoryRefresher?.Dispose();
				_winFormsEditorFactoryRefresher = null;

				UnsubscribeFromVisualStudioEvents();
				UnregisterCommandInterceptor();

				_activeDocumentDesc = ActiveDocumentDescription.Empty;
			}

			base.Dispose(disposing);
		}

		// Returns null without a UI shell. It tries creation inside a system-aware DPI scope, then
		// once without the scope. If both attempts throw, it returns null instead of propagating,
		// and callers treat null as not available yet.
		private T? CreateToolWindow<T>() where T : ToolWindowPane
		{
			if (_vsUiShell == null)
			{
				return null;
			}

			// Exceptions such as "The visual object hosting the Visual has been disposed" or
			// "Failed to create UV/DBG Tools window provider!" can occur while creating the tool window
			// inside the system-aware DPI scope.
			try
			{
				return RunInSystemAwareDpiScopeImpl(CreateToolWindowImpl<T>);
			}
			catch (Exception)
			{
				try
				{
					// Because we need be sure that we can always show tool windows, we try to invoke CreateToolWindowImpl() without additional scope.
					return CreateToolWindowImpl<T>();
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		// Reuses instance 0 if it already exists. Otherwise creation waits until the shell has a
		// dialog owner window. A zero handle returns null, so a later update can try again. A new
		// pane gets a service provider built on DTE.
		private T? CreateToolWindowImpl<T>() where T : ToolWindowPane
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			T toolWindow = (T)FindToolWindow(typeof(T), 0, false);
			if (toolWindow != null)
			{
				return toolWindow;
			}

			_vsUiShell!.GetDialogOwnerHwnd(out var owner);
			if (owner == IntPtr.Zero)
			{
				return null;
			}

#pragma warning disable CA1416
			toolWindow = (T)CreateToolWindow(typeof(T), 0, new Microsoft.VisualStudio.Shell.ServiceProvider(_dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
#pragma warning restore CA1416
			return toolWindow;
		}

		// Runs the function inside a system-aware DPI awareness scope, which is exited when the
		// function returns or throws. Exceptions from entering the scope or from the function
		// propagate to the caller, which chooses the fallback.
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static T? RunInSystemAwareDpiScopeImpl<T>(Func<T?> action)
        {
            using (Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(Microsoft.VisualStudio.Utilities.DpiAwarenessContext.SystemAware))
            {
                return action();
            }
        }

        #region ToolWindowPane's

        // Tool window hosting the report explorer control in a WindowsFormsHost. Update binds the
        // explorer to the active document according to its kind. Explorer selection changes are
        // reported to the shell's selection tracking through a SelectionContainer, which drives
        // the Properties window.
        [Guid("BD37599E-E017-47B8-B2C4-33BBADC7F930")]
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		private sealed class ReportExplorerWindowPane : ToolWindowPane
		{
			private readonly ReportExplorer _reportExplorer;
			private IPackageService? _packageService;
			private ITrackSelection? _trackSelection;

			/// <summary>
			/// The shell creates panes through this parameterless constructor, which delegates with
			/// a null service provider.
			/// </summary>
			public ReportExplorerWindowPane()
				: this(null)
			{ }

			public override void OnToolWindowCreated()
			{
				base.OnToolWindowCreated();
				// The owning package is the outer class, which implements IPackageService.
				// GetFilteredComponents relies on this being set.
				_packageService = (IPackageService)this.Package;
				this.Caption = string.Format(Resources.ReportExplorerCaption, AssemblyInfo.MajorVersion);
			}

			protected override void OnClose()
			{
				// Detaches the selection handler when the window closes.
				_reportExplorer.SelectionChanged -= OnExplorerSelectionChanged;
				base.OnClose();
			}

			/// <summary>
			/// Description last passed to Update. Selection handling reads it to find the host and
			/// the document kind.
			/// </summary>
			private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

			public ReportExplorerWindowPane(IServiceProvider? serviceProvider)
				: base(serviceProvider)
			{
				_reportExplorer = new ReportExplorer
				{
					Dock = DockStyle.Fill,
					Location = new Point(0, 0),
					Name = "_reportExplorer",
					ReportDesigner = null,
					Size = new Size(1125, 728),
					TabIndex = 0,
				};
				_reportExplorer.SelectionChanged += OnExplorerSelectionChanged;
				ThemeManager.Instance.AddControl(_reportExplorer);
				_reportExplorer.Dock = DockStyle.Fill;
				this.Content = new WindowsFormsHost { Child = _reportExplorer };
			}

			public override IWin32Window Window => _reportExplorer;

			public bool Enabled
			{
				get => _reportExplorer.Enabled;
				set => _reportExplorer.Enabled = value;
			}

			public void Update(ActiveDocumentDescription activeDocumentDescription)
			{
				_activeDocumentDesc = activeDocumentDescription;
				ThreadHelper.ThrowIfNotOnUIThread();
				// Section and page XML documents bind the editor's designer. Section code
				// documents bind the root component, after making sure the host's container holds
				// a DI container. Any unknown kind throws.
				switch (activeDocumentDescription.Kind)
				{
					case ActiveDocumentKind.NotOurs:
						_reportExplorer.ReportDesigner = null;
						_reportExplorer.Report = null;
						break;

					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.PageXml:
						_reportExplorer.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;
						break;

					case ActiveDocumentKind.SectionCode:
						// Without a service container on the host, the explorer is left as it was.
						if (!(activeDocumentDescription.DesignerHost.GetService(typeof(IServiceContainer)) is IServiceContainer mainServiceContainer))
							return;
						if (mainServiceContainer.GetService(typeof(IDIContainer)) == null)
						{
							mainServiceContainer.AddService(typeof(IDIContainer), new DIContainer());
						}
						// The explorer takes the host's container (and the DI container in it) from the
						// report's site when the report is set.
						_reportExplorer.Report = activeDocumentDescription.Component;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// Rebuilds the selectable and selected object lists from the host's components and the
			/// selection service, both filtered by document kind, and reports the change to
			/// ITrackSelection. When called from another thread, the notification is marshalled to
			/// the control's thread.
			/// </summary>
			private void OnExplorerSelectionChanged()
			{
				ThreadHelper.ThrowIfNotOnUIThread();

				var selectionService = _activeDocumentDesc.GetService<ISelectionService>();
				var editorDocumentComponents = GetFilteredComponents(_activeDocumentDesc.DesignerHost?.Container?.Components?.Cast<IComponent>()?.ToArray());
				var currentComponents = GetFilteredComponents(selectionService?.GetSelectedComponents()?.Cast<IComponent>()?.ToArray());
				var selectionContainer = SelectionContainer;
				if (selectionContainer != null)
				{
					selectionContainer.SelectableObjects = editorDocumentComponents;
					selectionContainer.SelectedObjects = currentComponents;
				}

				// ITrackSelection is looked up lazily and cached. Without it, the change is not
				// reported.
				if (_trackSelection == null)
				{
					_trackSelection = this.GetService(typeof(ITrackSelection)) as ITrackSelection;
					if (_trackSelection == null)
						return;
				}

				if (_reportExplorer != null && _reportExplorer.InvokeRequired)
				{
					_reportExplorer.BeginInvoke(new MethodInvoker(() =>
					{
						ThreadHelper.ThrowIfNotOnUIThread();
						_trackSelection.OnSelectChange(selectionContainer);
					}));
				}
				else
				{
					_trackSelection.OnSelectChange(selectionContainer);
				}
			}
			/// <summary>
			/// For an XML editor pane, the editor's own container is used, so its lists are updated
			/// in place. Otherwise a new empty container is returned on every access.
			/// </summary>
			private SelectionContainer? SelectionContainer
			{
				get
				{
					if (_activeDocumentDesc.XmlBasedReportDesigner is not EditorPane editor)
						return new SelectionContainer(false, false);
					return editor.SelectionContainer;
				}
			}

			/// <summary>
			/// Null input gives an empty array. Page XML documents drop report-level components
			/// through IPackageService.FilterSelectableComponents, passing whether the report uses
			/// a fixed page layout.
			/// </summary>
			private IComponent[] GetFilteredComponents(IComponent[]? originalComponents)
			{
				if (originalComponents == null)
				{
					return new IComponent[0];
				}

				switch (_activeDocumentDesc.Kind)
				{
					case ActiveDocumentKind.NotOurs:
						return new IComponent[0];

					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.SectionCode:
						return originalComponents;

					case ActiveDocumentKind.PageXml:
						var isFpl = IsFplReport((PageReport)_activeDocumentDesc.Component!);
						return _packageService!.FilterSelectableComponents(originalComponents, isFpl);

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// A null page report is never treated as fixed page layout.
			/// </summary>
			private static bool IsFplReport(PageReport pageReport) => pageReport != null && IsFplReport(pageReport.Report);

			private static bool IsFplReport(Report report) => GetFixedPageDefinition(report) != null;

			/// <summary>
			/// A report counts as fixed page layout when it has exactly one section whose body
			/// holds exactly one report item, and that item is a FixedPage. Example: one section
			/// with a single FixedPage item returns it, while two sections or two body items return
			/// null.
			/// </summary>
			private static FixedPage? GetFixedPageDefinition(Report? report)
			{
				ReportItemCollection? reportItems = null;
				if (report?.ReportSections.Count == 1)
				{
					reportItems = report?.ReportSections[0].Body?.ReportItems;
				}

				if (reportItems?.Count != 1)
				{
					return null;
				}

				return reportItems[0] as FixedPage;
			}

			protected override void Dispose(bool disposing)
			{
				if(!disposing && _reportExplorer != null)
				{
					ThemeManager.Instance?.RemoveControl(_reportExplorer);
				}
				base.Dispose(disposing);
			}
		}

		// Tool window for the layer list of page reports. Only PageXml documents bind a designer;
		// every other kind clears it. Layer selection changes notify ITrackSelection with a
		// container that is created once and then reused.
		[Guid("8B324859-B55B-4867-A926-3214E32D1C9B")]
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		private sealed class LayerListWindowPane : ToolWindowPane
		{
			private readonly LayerList _layerList;
			private IPackageService? _packageService;
			private SelectionContainer? _selectionContainer;
			private ITrackSelection? _trackSelection;
			private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

			public LayerListWindowPane()
				: this(null)
			{ }

			public LayerListWindowPane(IServiceProvider? serviceProvider)
				: base(serviceProvider)
			{
				_layerList = new LayerList(ThemeManager.Instance)
				{
					Name = "_layerList",
					Size = new Size(1125, 728),
					ReportDesigner = null,
					Dock = DockStyle.Fill,
					Location = new Point(0, 0),
					TabIndex = 0,
				};
				// The grid is sized once after construction and again on every client size change.
				_layerList.UpdateSizeOfDataGrid();
				_layerList.SelectionChanged += OnLayerListSelectionChanged;
				_layerList.ClientSizeChanged += OnLayerListClientSizeChanged;
				ThemeManager.Instance.AddControl(_layerList);
				_layerList.Dock = DockStyle.Fill;

				this.Content = new WindowsFormsHost { Child = _layerList };
			}

			private void OnLayerListClientSizeChanged(object? sender, EventArgs eventArgs)
			{
				_layerList.UpdateSizeOfDataGrid();
			}

			public override IWin32Window Window => _layerList;

			public override void OnToolWindowCreated()
			{
				base.OnToolWindowCreated();
				_packageService = (IPackageService)this.Package;
				this.Caption = string.Format(Resources.LayerListCaption, AssemblyInfo.MajorVersion);
			}

			protected override void OnClose()
			{
				_layerList.SelectionChanged -= OnLayerListSelectionChanged;
				_layerList.ClientSizeChanged -= OnLayerListClientSizeChanged;
				base.OnClose();
			}

			public bool Enabled
			{
				get => _layerList.Enabled;
				set => _layerList.Enabled = value;
			}

			public void Update(ActiveDocumentDescription activeDocumentDescription)
			{
				_activeDocumentDesc = activeDocumentDescription;
				switch (activeDocumentDescription.Kind)
				{
					case ActiveDocumentKind.NotOurs:
					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.SectionCode:
						_layerList.ReportDesigner = null;
						break;

					case ActiveDocumentKind.PageXml:
						_layerList.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// Reports the cached container to ITrackSelection, which is looked up lazily. If it is
			/// unavailable, nothing happens.
			/// </summary>
			private void OnLayerListSelectionChanged(LayerSelectionChangedEventArgs e)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				var selectionContainer = SelectionContainer;
				if (_trackSelection == null)
				{
					_trackSelection = this.GetService(typeof(ITrackSelection)) as ITrackSelection;
					if (_trackSelection == null)
						return;
				}

				_trackSelection.OnSelectChange(selectionContainer);
			}

			private SelectionContainer SelectionContainer
			{
				get
				{
					return _selectionContainer ??= new SelectionContainer(false, false);
				}
			}

			private IComponent[] GetFilteredComponents(ActiveDocumentDescription description)
			{
				switch (description.Kind)
				{
					case ActiveDocumentKind.NotOurs:
						return new IComponent[0];

					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.SectionCode:
						return new IComponent[0];

					case ActiveDocumentKind.PageXml:
						if (!(description.ComponentDesigner is ReportDefinitionDesigner compDesigner))
							return new IComponent[0];
						return compDesigner.Layers.ToArray();

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			protected override void Dispose(bool disposing)
			{
				if(!disposing && _layerList != null)
				{
					ThemeManager.Instance?.RemoveControl(_layerList);
				}
				base.Dispose(disposing);
			}
		}

		// Tool window for the group editor of page reports. It binds a designer only when the
		// active document is PageXml; every other kind clears it.
		[Guid("5E9A7010-B09F-43D4-BD99-282DC6E0B977")]
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		private sealed class GroupEditorWindowPane : ToolWindowPane
		{
			private readonly GroupEditor _groupEditor;
			private IPackageService? _packageService;
			private SelectionContainer? _selectionContainer;
			private ITrackSelection? _trackSelection;
			private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

			public GroupEditorWindowPane()
				: this(null)
			{ }

			public GroupEditorWindowPane(IServiceProvider? serviceProvider)
				: base(serviceProvider)
			{
				_groupEditor = new GroupEditor
				{
					Name = "_groupEditor",
					ReportDesigner = null,
					Dock = DockStyle.Fill,
					Location = new Point(0, 0),
					Size = new Size(800, 200),
					TabIndex = 0,
				};
				// Scales the fixed initial size to the current DPI before the control is hosted.
				_groupEditor.ScaleToCurrentDpi();
				_groupEditor.SelectionChanged += OnSelectionChanged;
				ThemeManager.Instance.AddControl(_groupEditor);
				_groupEditor.Dock = DockStyle.Fill;

				this.Content = new WindowsFormsHost { Child = _groupEditor };
			}

			public override IWin32Window Window => _groupEditor;

			public override void OnToolWindowCreated()
			{
				base.OnToolWindowCreated();
				_packageService = (IPackageService)this.Package;
				this.Caption = string.Format(Resources.GroupEditorCaption, AssemblyInfo.MajorVersion);
			}

			protected override void OnClose()
			{
				_groupEditor.SelectionChanged -= OnSelectionChanged;
				base.OnClose();
			}

			public bool Enabled
			{
				get => _groupEditor.Enabled;
				set => _groupEditor.Enabled = value;
			}

			public void Update(ActiveDocumentDescription activeDocumentDescription)
			{
				_activeDocumentDesc = activeDocumentDescription;
				switch (activeDocumentDescription.Kind)
				{
					case ActiveDocumentKind.NotOurs:
					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.SectionCode:
						_groupEditor.ReportDesigner = null;
						break;

					case ActiveDocumentKind.PageXml:
						_groupEditor.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			private void OnSelectionChanged(GenericGroupEditor.GroupSelectionChangedEventArgs e)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				var selectionContainer = SelectionContainer;

				_trackSelection?.OnSelectChange(selectionContainer);
			}

			private SelectionContainer SelectionContainer
			{
				get
				{
					return _selectionContainer ??= new SelectionContainer(false, false);
				}
			}

			private IComponent[] GetFilteredComponents(ActiveDocumentDescription description)
			{
				switch (description.Kind)
				{
					case ActiveDocumentKind.NotOurs:
					case ActiveDocumentKind.SectionXml:
					case ActiveDocumentKind.SectionCode:
						return new IComponent[0];

					case ActiveDocumentKind.PageXml:
						return _groupEditor == null ? new IComponent[0] : _groupEditor.SelectableComponents;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			protected override void Dispose(bool disposing)
			{
				if(!disposing && _groupEditor != null)
				{
					ThemeManager.Instance?.RemoveControl(_groupEditor);
				}
				base.Dispose(disposing);
			}
		}

		// Tool window listing report parts from a folder. Reports are loaded at most once per
		// pane: on the first Update for one of our documents while the pane is visible, or after
		// NeedReportsLoad was set. The control is shown only for page XML documents.
		[Guid("E258D514-F8AE-4384-B45C-39C737CD8FAD")]
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		private sealed class ReportsLibraryWindowPane : ToolWindowPane
		{
			private IReportsLibraryService? _reportsLibraryService = new ReportsLibraryService();
			private readonly ReportsLibrary _reportsLibraryControl;
			private bool _reportsLoaded;

			public ReportsLibraryWindowPane()
				: this(null)
			{ }

			public ReportsLibraryWindowPane(IServiceProvider? serviceProvider)
				: base(serviceProvider)
			{
				_reportsLibraryControl = new ReportsLibrary()
				{
					Name = "_reportsLibrary",
					ReportDesigner = null,
					Dock = DockStyle.Fill,
					Location = new Point(0, 0),
					Size = new Size(800, 200),
					TabIndex = 0,
				};
				_reportsLibraryControl.ReportDesigner = null;
				_reportsLibraryControl.ReportsLibraryService = _reportsLibraryService;
				ThemeManager.Instance.AddControl(_reportsLibraryControl);
				_reportsLibraryControl.Dock = DockStyle.Fill;

				this.Content = new WindowsFormsHost { Child = _reportsLibraryControl };
			}

			public override IWin32Window Window => _reportsLibraryControl;

			public override void OnToolWindowCreated()
			{
				base.OnToolWindowCreated();
				this.Caption = string.Format(Resources.ReportsLibraryCaption, AssemblyInfo.MajorVersion);
			}

			/// <summary>
			/// Set by the show and toggle commands, and by UpdateReportsLibrary when the pane is
			/// visible. Cleared after a load.
			/// </summary>
			internal bool NeedReportsLoad { get; set; } = false;

			public bool Enabled
			{
				get => _reportsLibraryControl.Enabled;
				set => _reportsLibraryControl.Enabled = value;
			}

			public void Update(ActiveDocumentDescription activeDocumentDescription)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				// Example: a hidden pane with nothing loaded and NeedReportsLoad false does not
				// load. The same pane after a show command has set NeedReportsLoad loads and
				// clears the flag. Once _reportsLoaded is true, neither branch loads again.
				if ((IsVisible && !_reportsLoaded && activeDocumentDescription.Kind != ActiveDocumentKind.NotOurs) ||
					(!IsVisible && !_reportsLoaded && NeedReportsLoad && activeDocumentDescription.Kind != ActiveDocumentKind.NotOurs))
				{
					LoadReports();
					NeedReportsLoad = false;
				}

				// A service container over the document's designer host, handed to the control for
				// section and page XML documents.
				var serviceProvider = new GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer(activeDocumentDescription.DesignerHost);

				switch (activeDocumentDescription.Kind)
				{
					case ActiveDocumentKind.NotOurs:
						_reportsLibraryControl.ReportDesigner = null;
						break;

					case ActiveDocumentKind.SectionCode:
						_reportsLibraryControl.Visible = false;
						break;

					case ActiveDocumentKind.SectionXml:
						_reportsLibraryControl.Visible = false;
						_reportsLibraryControl.ServiceProvider = serviceProvider;
						break;

					case ActiveDocumentKind.PageXml:
						_reportsLibraryControl.Visible = true;
						_reportsLibraryControl.ServiceProvider = serviceProvider;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			internal bool IsVisible
			{
				get
				{
					ThreadHelper.ThrowIfNotOnUIThread();
					// IVsWindowFrame.IsVisible returns S_OK, which is 0, when the frame is
					// visible. A pane without a frame counts as hidden.
					return Frame is IVsWindowFrame frame && frame.IsVisible() == 0;
				}
			}

			/// <summary>
			/// The folder comes from the Designer.Controls.ReportPartsDirectory setting, then from
			/// ReportPartsDirectory, then from the service's default path. The list is cleared on
			/// this thread and refilled on a thread-pool thread, and the pane is marked loaded
			/// without waiting for that work.
			/// </summary>
			private void LoadReports()
			{
				var cfg = new ReportingConfiguration(new DefaultConfigurationProvider());
				var path = !string.IsNullOrEmpty(cfg.Settings["Designer.Controls.ReportPartsDirectory"]) ? cfg.Settings["Designer.Controls.ReportPartsDirectory"] :
					(!string.IsNullOrEmpty(cfg.Settings["ReportPartsDirectory"]) ? cfg.Settings["ReportPartsDirectory"] : ReportsLibraryService.DefaultReportsPath);

				_reportsLibraryService?.Clear();
				ThreadPool.QueueUserWorkItem(state => _reportsLibraryService?.LoadFromFolder((string?)state), path);
				_reportsLoaded = true;
			}

			protected override void Dispose(bool disposing)
			{
				if (!disposing && _reportsLibraryControl != null)
				{
					ThemeManager.Instance?.RemoveControl(_reportsLibraryControl);
				}

				_reportsLibraryService = null;
				base.Dispose(disposing);
			}
		}

		#endregion

		#region ActiveDocumentDescription
		// Immutable snapshot of what the active document is and which designer objects belong to
		// it. The constructor classifies the document as section XML, page XML, section code or
		// NotOurs, and gathers its host, root component, designers and services. Equality over
		// these references lets the idle handler detect real changes.
		private class ActiveDocumentDescription
		{
			/// <summary>
			/// Built with no document, so every field stays null and Kind is NotOurs. The null
			/// package is never read on that path.
			/// </summary>
			public static readonly ActiveDocumentDescription Empty = new ActiveDocumentDescription(null!, null);

			public readonly EnvDTE.Document? Document;

			public readonly IComponent? Component;

			public readonly object? PackageIntegrationService;

			public readonly IARDesignerService? ARDesignerService;

			public readonly IDesignerHost? DesignerHost;

			public readonly ReportDesigner.ReportDesigner? ArReportDesigner;

			public readonly IDesigner? ComponentDesigner;

			public readonly ActiveDocumentKind Kind;

			/// <summary>
			/// Acquired from editor plugin using IARDesignerService and IDesignerHost interfaces 
			/// This is valid when the active document is either Section xml, Page xml, or Section code
			/// Null otherwise;
			/// </summary>
			public readonly Designer? XmlBasedReportDesigner;

			private readonly ArVsPackage20? _package;

			/// <summary>
			/// A null document stops after Kind and Document are set. Otherwise a null package
			/// throws.
			/// </summary>
			public ActiveDocumentDescription(ArVsPackage20 package, EnvDTE.Document? document)
			{
				Kind = ActiveDocumentKind.NotOurs;
				Document = document;
				if (document == null)
				{
					return;
				}

				ThreadHelper.ThrowIfNotOnUIThread();
				_package = package ?? throw new ArgumentException("package can't be null");

				// The designer view is taken from the document's open designer window frame, if it
				// has one.
				var designerDocumentView = GetDesignerDocumentView(document);

				XmlBasedReportDesigner = designerDocumentView as Designer;

				DesignerHost = GetReportDesignerHost(designerDocumentView);
				Component = DesignerHost?.RootComponent;
				ArReportDesigner = DesignerHost?.RootComponent is { } comp
					? DesignerHost?.GetDesigner(comp) as ReportDesigner.ReportDesigner
					: null;

				// is it section xml or rpx
				if (designerDocumentView is EditorPane)
				{
					if (Component is PageReport)
					{
						Kind = ActiveDocumentKind.PageXml;
					}
					else if (Component is SectionReport)
					{
						Kind = ActiveDocumentKind.SectionXml;
					}
				}
				else if (designerDocumentView is IVsWindowPane &&
						 designerDocumentView is IServiceProvider &&
						 Component != null &&
						 InheritsFrom(Component.GetType(), typeof(SectionReport).Name))
				{
					// is it section .vb or .cs with WYSIWYG designer
					Kind = ActiveDocumentKind.SectionCode;
				}

				// is it an interested type? i.e. IARDesignerService
				if (Component != null && Kind != ActiveDocumentKind.NotOurs)
				{
					// Services are collected only for documents of our kinds. The integration
					// object comes from the host's IVsPackageIntegration service or, failing that,
					// from a designer property of that name.
					ARDesignerService = GetService<IARDesignerService>(DesignerHost);
					ComponentDesigner = DesignerHost?.GetDesigner(Component);
					PackageIntegrationService = GetService<IVsPackageIntegration>(DesignerHost) ?? ComponentDesigner?.GetProperty(nameof(IVsPackageIntegration));
				}
			}

			/// <summary>
			/// Calls the integration object's explicitly implemented GetStyleSheets by its fully
			/// qualified interface method name, built with nameof. The result is used only when it
			/// is a string array.
			/// </summary>
			internal string[]? GetStyleSheets()
			{
				return PackageIntegrationService?.CallMethod<object?>($"{nameof(GrapeCity)}.{nameof(ActiveReports)}.{nameof(Design)}.{nameof(IVsPackageIntegration)}.{nameof(GetStyleSheets)}") as string[];
			}

			/// <summary>
			/// Walks the base type chain comparing simple names only, so any class deriving from a
			/// type named SectionReport matches. Example: MyReport deriving from SectionReport
			/// matches at the second step; object ends the walk with false.
			/// </summary>
			private static bool InheritsFrom(Type type, string baseType)
			{
				for (var t = type; t != null; t = t.BaseType!)
				{
					if (t.Name == baseType)
					{
						return true;
					}
				}
				return false;
			}

			public T? GetService<T>() where T : class => GetService<T>(DesignerHost);

			private static T? GetService<T>(IDesignerHost? designHost) where T : class
			{
				if (designHost == null)
				{
					return null;
				}

				return designHost.GetService(typeof(T)) as T;
			}

			/// <summary>
			/// Looks for the document opened in the Designer logical view. Errors from that lookup
			/// count as not open and give null. Otherwise the frame's DocView property is returned.
			/// </summary>
			private object? GetDesignerDocumentView(EnvDTE.Document? document)
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				if (document == null || string.IsNullOrEmpty(document.FullName))
				{
					return null;
				}

				IVsWindowFrame? windowFrame;
				try
				{
#pragma warning disable CA1416
					VsShellUtilities.IsDocumentOpen(_package, document.FullName, VSConstants.LOGVIEWID_Designer, out _, out _, out windowFrame);
#pragma warning restore CA1416
				}
				catch
				{
					windowFrame = null;
				}

				if (windowFrame != null)
				{
					windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out var view);
					return view;
				}

				return null;
			}

			/// <summary>
			/// An XML editor exposes its host through IARDesignerService. A code designer window
			/// pane exposes it as a service. Anything else has no host.
			/// </summary>
			private static IDesignerHost? GetReportDesignerHost(object? docView)
			{
				ThreadHelper.ThrowIfNotOnUIThread();

				if (docView is IARDesignerService designerService)
				{
					return designerService.DesignerHost;
				}

				if (docView is IVsWindowPane && docView is IServiceProvider serviceProvider)
				{
					return serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}

				return null;
			}

			/// <summary>
			/// True for the same instance or when all compared references match. ArReportDesigner
			/// is not part of the comparison.
			/// </summary>
			public override bool Equals(object? obj)
			{
				return base.Equals(obj) || (obj is ActiveDocumentDescription description && InnerEquals(this, description));
			}

			/// <summary>
			/// A constant hash stays consistent with Equals whatever the fields hold.
			/// </summary>
			public override int GetHashCode()
			{
				return 0;
			}

			private static bool InnerEquals(ActiveDocumentDescription desc1, ActiveDocumentDescription desc2)
			{
				return (desc1.Document == desc2.Document)
					&& (desc1.Kind == desc2.Kind)
					&& (desc1.ARDesignerService == desc2.ARDesignerService)
					&& (desc1.Component == desc2.Component)
					&& (desc1.ComponentDesigner == desc2.ComponentDesigner)
					&& (desc1.DesignerHost == desc2.DesignerHost)
					&& (desc1.PackageIntegrationService == desc2.PackageIntegrationService)
					&& (desc1.XmlBasedReportDesigner == desc2.XmlBasedReportDesigner);
			}
		}

		// Kinds assigned by the ActiveDocumentDescription constructor. NotOurs is the default for
		// any document that is not one of the report designers.
		internal enum ActiveDocumentKind
		{
			NotOurs = 0,
			SectionXml = 1,
			SectionCode = 2,
			PageXml = 3
		}

        #endregion
	}
}
