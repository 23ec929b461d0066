/*
 * Gets a Visual Studio text buffer for document data. It either wraps a COM pointer that is passed
 * in or creates a new buffer through the local registry and sites it on the caller's service
 * provider. Both helpers must run on the UI thread.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

internal static class VsHelper
{
	public static IVsTextLines CreateBuffer(System.IServiceProvider serviceProvider)
	{
		ThreadHelper.ThrowIfNotOnUIThread("CreateBuffer");

		var lrt = (ILocalRegistry)serviceProvider?.GetService(typeof(SLocalRegistry));
		var iidTextLines = typeof(IVsTextLines).GUID;
		var clsidVsTextBuffer = typeof(VsTextBufferClass).GUID;

		// CreateInstance hands back an owned IUnknown reference, and a failing HRESULT throws
		// before any wrapping happens.
		if (ErrorHandler.Failed(lrt.CreateInstance(
				    clsidVsTextBuffer, 
					null!, 
					ref iidTextLines, 
					(uint)CLSCTX.CLSCTX_INPROC_SERVER, 
					out var punkBuf)))
		{
			throw new Exception("Buffer cannot be created");
		}

		try
		{
			var bufferLines = Marshal.GetObjectForIUnknown(punkBuf) as IVsTextLines;
			var objWithSite = (IObjectWithSite)bufferLines;
			if (objWithSite != null)
			{
				var siteArv = serviceProvider?.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
				objWithSite.SetSite(siteArv);
			}
			return bufferLines;
		}
		finally
		{
			// The runtime wrapper keeps its own reference, so releasing the raw pointer here
			// balances CreateInstance without freeing the returned buffer.
			Marshal.Release(punkBuf);
		}
	}

	public static IVsTextLines? GetTextBuffer(IntPtr punkDocDataExisting, System.IServiceProvider serviceProvider)
	{
		ThreadHelper.ThrowIfNotOnUIThread("GetTextBuffer");
		IVsTextLines? textLines;
		if (punkDocDataExisting == IntPtr.Zero)
			textLines = CreateBuffer(serviceProvider);
		else
			textLines = Marshal.GetObjectForIUnknown(punkDocDataExisting) as IVsTextLines;
		return textLines;
	}
}
