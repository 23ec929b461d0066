/*
 * COM import of the OLE client-site interface, through which an embedded object asks its container
 * to save it, show it, track its window visibility or redo its layout. The member order must match
 * the COM vtable.
 */
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ComImport]
	[Guid("00000118-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleClientSite
	{
		void SaveObject();

		void GetMoniker(uint assign, uint whichMoniker, ref object moniker);

		void GetContainer(ref object container);

		void ShowObject();

		void OnShowWindow(bool show);

		void RequestNewObjectLayout();
	}
}
