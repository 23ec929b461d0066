/*
 * Declares a COM interface, bound to its native counterpart by the GUID below, through which a
 * WinForms editor is created for one item of a Visual Studio hierarchy.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.WinForms.Interfaces
{
    [ComImport, Guid("9e98cfeb-114d-4854-8cf9-bc313ccd2a78")]
    public interface IWinFormsEditorFactory
    {
        /// <summary>
        /// The new view comes back as a raw IntPtr, with the editor caption and command UI GUID as
        /// further out parameters.
        /// </summary>
        int CreateEditorInstance(
            [In] IVsHierarchy vsHierarchy,
            [In] uint itemid,
            [In, MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider,
            [In, MarshalAs(UnmanagedType.Interface)] IVsTextBuffer textBuffer,
            [In] READONLYSTATUS readOnlyStatus,
            [Out] out IntPtr ppunkDocView,
            [Out] out string pbstrEditorCaption,
            [Out] out Guid pguidCmdUI);
    }
}
