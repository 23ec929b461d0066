/*
 * Connects a report designer to Visual Studio for C# and Visual Basic source files. SetSite wraps
 * the shell's OLE service provider, and every later service lookup in this class goes through it.
 * ChooseEditorFactory picks a logical view. MapLogicalView turns that view into the physical name
 * "Design" or "Code", and CreateEditorInstance dispatches on that name. The "Design" path builds a
 * design surface with a code-DOM loader, serialization, undo, assembly-loader and toolbox
 * services, and returns a CodeBasedEditorPane. The "Code" path wraps the document's text buffer in
 * a standard code window. Close and Dispose set the provider to null, so later calls need SetSite
 * again.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.VisualStudio.Editor;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
	/// <summary>
    /// Provides support for the code-based editor.
    /// </summary>
    [Guid("D06D32E4-2913-4AD8-80C9-CB0F6C862C80")]
    public class CodeBasedEditorFactory :
        IVsEditorFactory, IDisposable,
        IVsEditorFactoryChooser
    {
        #region Fields

        /// <summary>
        /// Set by SetSite and cleared by Dispose; CreateInstance, CreateCodeView,
        /// ChooseEditorFactory and CreateDesignerView all read it without a null check, so SetSite
        /// must run before any of them.
        /// </summary>
        private ServiceProvider _serviceProvider;
        
        /// <summary>
        /// The Physical view corresponding to the code.
        /// </summary>
        private const string CodePhysicalView = "Code";

		/// <summary>
		/// The Physical "open using the designer" view.
		/// </summary>
		private const string DesignerPhysicalView = "Design";
		
		#endregion

        #region IVsEditorFactory Members

        /// <summary>
        /// Create a new code based editor instance
        /// </summary>
        /// <param name="grfCreateDoc">grfCreateDoc</param>
        /// <param name="pszMkDocument">pszMkDocument</param>
        /// <param name="pszPhysicalView">pszPhysicalView</param>
        /// <param name="pvHier">pvHier</param>
        /// <param name="itemid">itemid</param>
        /// <param name="punkDocDataExisting">punkDocDataExisting</param>
        /// <param name="ppunkDocView">ppunkDocView</param>
        /// <param name="ppunkDocData">ppunkDocData</param>
        /// <param name="pbstrEditorCaption">pbstrEditorCaption</param>
        /// <param name="pguidCmdUi">pguidCmdUi</param>
        /// <param name="pgrfCdw">pgrfCdw</param>
        /// <returns>HResult</returns>
        [EnvironmentPermission(SecurityAction.Demand, Unrestricted = true)]
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView,
			                            IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
			                            out IntPtr ppunkDocView, out IntPtr ppunkDocData,
			                            out string pbstrEditorCaption, out Guid pguidCmdUi, out int pgrfCdw)
        {
            // C# requires every out parameter to be assigned before any return, so they are set up
            // front; on the E_INVALIDARG path the shell gets zero pointers, a null caption and
            // this factory's command UI guid.
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUi = GuidList.guidCodeBasedEditorFactory;
            pgrfCdw = 0;
            pbstrEditorCaption = null;
            
            // Editor creation works with COM objects of the shell, so a call from another thread
            // throws here before anything is created.
            ThreadHelper.ThrowIfNotOnUIThread();

            // At least one of the open-file or silent flags must be present; a grfCreateDoc with
            // neither bit set returns E_INVALIDARG without creating anything.
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }

            // Physical view names come from MapLogicalView, and the comparison is exact and
            // case-sensitive.
            if (pszPhysicalView == DesignerPhysicalView)
            {
                return CreateDesignerView(pszMkDocument, pvHier, itemid, punkDocDataExisting, out ppunkDocView, out ppunkDocData, out pbstrEditorCaption);
            }

            if (pszPhysicalView == CodePhysicalView)
            {
                return CreateCodeView(punkDocDataExisting, out ppunkDocView, out ppunkDocData, out pbstrEditorCaption, out pguidCmdUi);
            }
            // Any other physical view name returns S_OK with both view and data pointers still
            // zero, so no editor window is produced.
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Asks the shell's local registry to create the COM class in-process and returns the raw
        /// pointer for the interface riid. The pointer carries a reference that the caller must
        /// release. Throws if the registry service is missing.
        /// </summary>
        private IntPtr CreateInstance(ref Guid clsid, ref Guid riid)
        {
            var svc = _serviceProvider.GetService(typeof(ILocalRegistry)) as ILocalRegistry;
            if (svc == null) throw new InvalidOperationException("The interface '" + typeof(ILocalRegistry).FullName + "' is not implemented");
            // If creation fails, instance is left as IntPtr.Zero, and the typed overload below
            // handles that case.
            svc.CreateInstance(clsid, null, ref riid, (uint)CLSCTX.CLSCTX_INPROC_SERVER, out IntPtr instance);
            return instance;
        }
        /// <summary>
        /// Turns the raw pointer into a managed object of the given type. The creation reference is
        /// released in finally, whether or not wrapping succeeds. When the registry yields no
        /// pointer, a managed instance of type is created directly with Activator instead.
        /// </summary>
        private object CreateInstance(ref Guid clsid, ref Guid iid, Type type)
        {
            var pUnkInstance = CreateInstance(ref clsid, ref iid);
            object instance;
            if (pUnkInstance != IntPtr.Zero)
            {
                try
                {
                    instance = Marshal.GetTypedObjectForIUnknown(pUnkInstance, type);
                }
                finally
                {
                    Marshal.Release(pUnkInstance);
                }
            }
            else
                instance = Activator.CreateInstance(type);
            return instance;
        }
        /// <summary>
        /// Builds the plain text-editor view. It gets the text buffer for the existing document
        /// data and creates a code window through the local registry. It then attaches the buffer,
        /// reads the caption and returns the window and buffer as IUnknown pointers. The command UI
        /// is set to the text editor's guid so the standard editor commands apply to this view.
        /// </summary>
        private int CreateCodeView(IntPtr punkDocDataExisting, out IntPtr ppunkDocView,
            out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid cmdUi)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            var buffer1 = VsHelper.GetTextBuffer(punkDocDataExisting, _serviceProvider);
            
            var svsCodeWindowType = typeof(IVsCodeWindow);                
            var iIDVSCodeWindowGuid = svsCodeWindowType.GUID;
            var cLSIDVsSccesswindow = typeof(VsCodeWindowClass).GUID;
            var vsSccesswindow = (IVsCodeWindow) CreateInstance(ref cLSIDVsSccesswindow, ref iIDVSCodeWindowGuid, svsCodeWindowType);

            // Each call goes through ThrowOnFailure, so a failing HRESULT becomes an exception
            // instead of an error code returned to the shell.
            ErrorHandler.ThrowOnFailure(vsSccesswindow.SetBuffer(buffer1));
            ErrorHandler.ThrowOnFailure(vsSccesswindow.SetBaseEditorCaption(null));
            ErrorHandler.ThrowOnFailure(vsSccesswindow.GetEditorCaption(READONLYSTATUS.ROSTATUS_Unknown, out pbstrEditorCaption));
            cmdUi = VSConstants.GUID_TextEditorFactory;
            // GetIUnknownForObject returns pointers that each hold an added reference, which pass
            // to the shell as view and document data.
            ppunkDocView = Marshal.GetIUnknownForObject(vsSccesswindow);
            ppunkDocData = Marshal.GetIUnknownForObject(buffer1);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Maps the file's read-only attribute to 1 and anything else to 0; CreateDesignerView
        /// passes this number to the designer loader when asking for the editor caption.
        /// File.GetAttributes throws if the path does not exist.
        /// </summary>
        private static int GetFileStatus(string fileName)
        {
            return File.GetAttributes(fileName).HasFlag(FileAttributes.ReadOnly) ? 1 : 0;
        }

        /// <summary>
        /// SetSite
        /// </summary>
        /// <param name="psp">psp</param>
        /// <returns>HResult</returns>
        public int SetSite(IOleServiceProvider psp)
        {
            // Wraps the OLE provider in a managed ServiceProvider; every later GetService call in
            // this class resolves through this wrapper.
            _serviceProvider = new ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <returns>HResult</returns>
        public int Close()
        {
            // Close shares Dispose's path, so _serviceProvider is null afterwards.
            Dispose(true);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// MapLogicalView
        /// </summary>
        /// <param name="rguidLogicalView">rguidLogicalView</param>
        /// <param name="pbstrPhysicalView">pbstrPhysicalView</param>
        /// <returns>HResult</returns>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;               // initialize out params

            // The designer logical view and one further fixed guid both map to "Design". Every
            // other logical view, including primary and code, maps to "Code".
            if(rguidLogicalView == VSConstants.LOGVIEWID_Designer || rguidLogicalView == new Guid("2ca3cd5b-4bd1-4e1e-b838-910cbf98e902"))
            {
                pbstrPhysicalView = DesignerPhysicalView;
            }
            else
            {
                pbstrPhysicalView = CodePhysicalView;
            }

            return VSConstants.S_OK;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Implementation of the IDisposable::Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method dispose the service provider.
        /// </summary>
        /// <param name="disposing">true if need dispose</param>
        private void Dispose(bool disposing)
        {
            // A second call finds _serviceProvider already null and does nothing.
            if(disposing)
            {
                if(_serviceProvider != null)
                {
                    _serviceProvider.Dispose();
                    _serviceProvider = null;
                }
            }
        }

        #endregion

        #region IVsEditorFactoryChooser Members

        /// <summary>
        /// Decides which logical view should open a document. Files not ending in .cs or .vb,
        /// compared case-insensitively, get E_NOTIMPL, and without the report window state service
        /// the result is E_FAIL. For a primary-view request, existing document data or an already
        /// open report window selects the code view; otherwise the designer view is chosen. Other
        /// requested views pass through unchanged. Example: Report1.cs opened fresh with no open
        /// window yields LOGVIEWID_Designer, which MapLogicalView turns into "Design".
        /// </summary>
        public int ChooseEditorFactory(string pszMkDocument, IVsHierarchy pHier, uint itemid, 
			IntPtr punkDocDataExisting, ref Guid rguidLogicalView, out Guid pguidEditorTypeActual, 
			out Guid pguidLogicalViewActual)
        {
            // Outputs are preset, so every return path, including the error ones, reports this
            // factory and the requested view.
            pguidEditorTypeActual = GuidList.guidCodeBasedEditorFactory;
            pguidLogicalViewActual = rguidLogicalView;

            if(!pszMkDocument.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)
               && !pszMkDocument.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
            {
				return VSConstants.E_NOTIMPL;
            }

            if (!(_serviceProvider.GetService(typeof(IReportWindowStateService)) is IReportWindowStateService collectionStateService))
            {
                return VSConstants.E_FAIL;
            }

            if (rguidLogicalView == VSConstants.LOGVIEWID_Primary)
            {
                // When document data already exists, the code view is chosen without consulting
                // the window state service.
                if (punkDocDataExisting != IntPtr.Zero)
                {
                    pguidLogicalViewActual = VSConstants.LOGVIEWID_Code;
                }
                else
                {
                    pguidLogicalViewActual = collectionStateService.IsAlreadyOpen(pszMkDocument)
                        ? VSConstants.LOGVIEWID_Code
                        : VSConstants.LOGVIEWID_Designer;
                }

                return VSConstants.S_OK;
            }
            return VSConstants.S_OK;
        }
        #endregion
        
        #region CreateDesignerView
        
        /// <summary>
        /// Builds the designer view for a report source file. It creates a report component
        /// provider for the project item and wraps it in a code-DOM designer loader. It then
        /// initializes the loader through its aggregated designer-loader interface and creates a
        /// design surface whose host gets extra services. It returns a CodeBasedEditorPane as the
        /// view and the provider's doc data as document data. The surface is not loaded here; the
        /// pane starts loading once its container control has a window handle.
        /// </summary>
        private int CreateDesignerView(string pszMkDocument, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
            out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption)
        {
            ppunkDocView= IntPtr.Zero;
            ppunkDocData= IntPtr.Zero;
            pbstrEditorCaption = null;

            ThreadHelper.ThrowIfNotOnUIThread();

            // A hierarchy item with no project item returns S_OK with zero view and data pointers,
            // so no editor opens.
            var projectItem = pvHier.GetProjectItem(itemid);
            if (projectItem == null)
            {
                return VSConstants.S_OK;
            }

            var provider = ArCodeComponentProviderFactory.CreateReportProvider(projectItem, punkDocDataExisting, _serviceProvider, itemid, pvHier);
            if (provider == null)
            {
                return VSConstants.E_FAIL;
            }
            
            if (!(_serviceProvider.GetService(typeof(DesignSurfaceManager)) is DesignSurfaceManager manager))
            {
                return VSConstants.E_FAIL;
            }

            // Document data comes from the provider only when it implements IComponentWithDocData;
            // otherwise IntPtr.Zero goes back to the shell as document data.
            var docDataPointer = provider is IComponentWithDocData componentWithDocData ? componentWithDocData.GetDocData() : IntPtr.Zero;

            var loader = ArCodeDomDesignerLoaderFactory.Create(
                new VsComponentProviderFactory(provider, projectItem.FileNames[0]));

            // The loader is aggregated so it can be queried as IVSMDDesignerLoader. If that cast
            // yields null, Initialize is skipped and the caption below falls back to the resource
            // format.
            var loader2 = WrapperPolicy.CreateAggregatedObject(loader) as IVSMDDesignerLoader;
            if (loader2 != null)
            {
                // unchecked lets item ids above int.MaxValue convert without an overflow check;
                // for example, 0xFFFFFFFE becomes -2.
                loader2.Initialize(_serviceProvider, pvHier, unchecked((int)itemid), docDataPointer);
            }

            var surface = manager.CreateDesignSurface(_serviceProvider);
            if (surface.GetService(typeof(IDesignerHost)) is IDesignerHost host)
            {
                // The serialization service is registered before any undo engine is created,
                // because the UndoEngine constructor looks up ComponentSerializationService from
                // the host.
                var serializationService = new DomainComponentSerializationService(host);
                ((IServiceContainer)host).AddService(typeof(ComponentSerializationService),
                    serializationService);
                
                // An undo engine is created only when the host has no OleUndoEngine yet. The new
                // one also gets an UndoEngineManager that disables it when the solution or a
                // project closes.
                if (!(host.GetService(typeof(UndoEngine)) is OleUndoEngine undoEng))
                {
                    undoEng = new OleUndoEngine(host);
                    ((IServiceContainer)host).AddService(typeof(UndoEngine), undoEng);
                    // The manager is not stored. It stays reachable through its solution event
                    // subscription and the surface Disposed handler it registers.
                    new UndoEngineManager(_serviceProvider, undoEng, surface);
                }

                // Undo stays off while the loader fills the surface, so loading records no undo
                // units; the LoadComplete handler below turns it back on.
                undoEng.Enabled = false;

                var type = typeof(IAssemblyLoaderProvider);
                object service = host.GetService(type);
                // Any other assembly-loader provider on the host is replaced with
                // VsAssemblyLoaderProvider; the true argument also promotes the registration to
                // parent service containers.
                if (!(service is VsAssemblyLoaderProvider))
                {
                    if (service != null)
                        ((IServiceContainer)host).RemoveService(type, true);
                    ((IServiceContainer)host).AddService(type, new VsAssemblyLoaderProvider(), true);
                }

                // After loading completes, the host's undo engine is enabled and
                // SerializerInjectionService.InjectForHost runs for that host.
                host.LoadComplete += (s, e) =>
                {
                    if (s is IDesignerHost idh)
                    {
                        if (idh.GetService(typeof(UndoEngine)) is UndoEngine engine)
                        {
                            engine.Enabled = true;
                        }

                        SerializerInjectionService.InjectForHost(idh);
                    }
                };
            }

            // The design surface itself is the service provider here, so the toolbox service lands
            // in the surface's own service container.
            InitializeToolbox(surface);

            manager.ActiveDesignSurface = surface;
            var designerPane = new CodeBasedEditorPane(surface, loader);
            ppunkDocView = Marshal.GetIUnknownForObject(designerPane);
            ppunkDocData = docDataPointer;

            // The loader's caption wins; it receives 1 for a read-only file and 0 otherwise. When
            // loader2 is null or returns null, the caption is built from the resource format and
            // the culture display name of the provider's language, with an empty string if that
            // name is null.
            var caption = loader2?.GetEditorCaption(GetFileStatus(pszMkDocument)) 
                ?? string.Format(Resources.EditorCaptionWithLanguage, ReportLocalizationHelper.GetCultureDisplayName(provider.Language) ?? "");

            pbstrEditorCaption = caption;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes any toolbox service from the provider's IServiceContainer and registers a new
        /// ToolBoxServiceVS in its place.
        /// </summary>
        [SuppressMessage("Usage", "VSTHRD010:Invoke single-threaded types on Main thread", Justification = "")]
        [SuppressMessage("Usage", "VSTHRD103:Call async methods when in an async method", Justification = "")]
        private void InitializeToolbox(IServiceProvider serviceProvider)
        {
            var toolbox = new ToolBoxServiceVS(serviceProvider, null);
            if (serviceProvider.GetService(typeof(IServiceContainer)) is IServiceContainer container)
            {
                container.RemoveService(typeof(IToolboxService));
                container.AddService(typeof(IToolboxService), toolbox);
            }
        }

        #endregion
    }
}
