/*
 * Creates report designer panes when the shell opens a report file. CreateEditorInstance checks
 * the creation flags and resolves the project item. It then wraps a text provider in an
 * XmlReportProvider and builds a licensed EditorPane, returning the pane as the document view and
 * the provider's doc data. SetSite must come before CreateEditorInstance and GetVSService, because
 * both use the service provider it stores; Close and Dispose release it.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using GrapeCity.ActiveReports.VisualStudio;
    using GrapeCity.ActiveReports.VisualStudio.Tools;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using IOLEServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

    /// <summary>
    /// Fixed COM identity by which the shell refers to this factory.
    /// </summary>
    [Guid("AC039F85-67CB-4DE5-9272-56998CE77F24")]
    public sealed class EditorFactory : IVsEditorFactory, IDisposable
    {
        private ArVsPackage20 _vsPackage;
        /// <summary>
        /// Set by SetSite and cleared on Close or Dispose.
        /// </summary>
        private ServiceProvider _vsServiceProvider;

        public EditorFactory(ArVsPackage20 package)
        {
            _vsPackage = package;
        }

        [EnvironmentPermission(SecurityAction.Demand, Unrestricted = true)]
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView,
            IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption,
            out Guid pguidCmdUI, out int pgrfCDW)
        {
            // Every out parameter is assigned before any return, so early exits hand back zero
            // pointers and a null caption.
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = GuidList.guidEditorFactory;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Requests that set neither CEF_OPENFILE nor CEF_SILENT are refused; a request
            // carrying only CEF_CLONEFILE, for example, gets E_INVALIDARG.
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }

            ThreadHelper.ThrowIfNotOnUIThread();
            // A missing project item still returns S_OK, but with null view and data pointers, so
            // no editor opens.
            var projectItem = pvHier.GetProjectItem(itemid);
            if (projectItem == null)
            {
                return VSConstants.S_OK;
            }

            // Passes the existing document data, the item's content type and its first file name;
            // the text provider depends on SetSite having run.
            var tp = TextProvider.Create(punkDocDataExisting, _vsServiceProvider, projectItem.GetContentType(), projectItem.get_FileNames(0));
            tp.SubscribeOnTextChanged();
            var reportProvider = new XmlReportProvider(tp);
            var newEditor = CreateDesignerView(pszMkDocument, reportProvider);
            if (newEditor == null)
            {
                return VSConstants.S_OK;
            }

            // Marshal.GetIUnknownForObject adds a COM reference that the shell owns from here on.
            ppunkDocView = Marshal.GetIUnknownForObject(newEditor);
            ppunkDocData = reportProvider.GetDocData();
            pbstrEditorCaption = Resources.EditorCaption;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns null for an unlicensed pane after disposing it, which CreateEditorInstance turns
        /// into a successful call with no view.
        /// </summary>
        EditorPane CreateDesignerView(string pszMkDocument, IReportProvider reportProvider)
        {
            var editor = new EditorPane(pszMkDocument, _vsPackage);
            if (!editor.IsLicensedCheck)
            {
                editor.Dispose();
                return null;
            }
            editor.Initialize(reportProvider);
            (_vsPackage as GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)?.ThemeManager?.AddControl(editor);
            // Ties the report provider's lifetime to the pane: when the pane is disposed, the
            // provider is disposed and the pane is removed from theming.
            editor.Disposed += (a, b) =>
            {
                reportProvider.Dispose();
                (_vsPackage as GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)?.ThemeManager?.RemoveControl(editor);
                editor = null;
            };
            return editor;
        }

        public int SetSite(IOLEServiceProvider psp)
        {
            _vsServiceProvider = new ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        public int Close()
        {
            Dispose(true);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Both the designer and the primary logical view map to the default physical view, which
        /// is null. Any other logical view gets E_NOTIMPL.
        /// </summary>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;
            var returnCode = VSConstants.E_NOTIMPL;

            if (VSConstants.LOGVIEWID_Designer == rguidLogicalView
                || VSConstants.LOGVIEWID_Primary == rguidLogicalView)
            {
                // Primary view uses NULL as pbstrPhysicalView
                pbstrPhysicalView = null;
                returnCode = VSConstants.S_OK;
            }
            return returnCode;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The field is cleared after disposal, so repeated Close or Dispose calls do nothing
        /// further.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_vsServiceProvider != null)
                {
                    _vsServiceProvider.Dispose();
                    _vsServiceProvider = null;
                }
            }
        }

        /// <summary>
        /// Needs SetSite to have run, and must not follow Close, since it dereferences the stored
        /// provider.
        /// </summary>
        public object GetVSService(Type serviceType)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return this._vsServiceProvider.GetService(serviceType);
        }
    }
}
