/*
 * Declares managed views of two IUnknown-based COM interfaces, the enumerator over STATSTG entries
 * and the OLE client site. The order of the members fixes their vtable slots, so members must not
 * be reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace CalroRenamics.ActiveReports.Interop
{
	[ComImportAttribute()]
	[GuidAttribute("0000000D-0000-0000-C000-000000000046")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IEnumSTATSTG
	{
		/// <summary>
		/// PreserveSig returns the raw HRESULT instead of throwing. S_FALSE means fewer than celt
		/// entries were fetched, and pceltFetched gives the count.
		/// </summary>
		[PreserveSig]
		UInt32 Next(UInt32 celt, [MarshalAs(UnmanagedType.LPArray), Out] STATSTG[] rgelt, out UInt32 pceltFetched);

		void Skip(UInt32 celt);

		void Reset();

		[return: MarshalAs(UnmanagedType.Interface)]
		IEnumSTATSTG Clone();

	}

	#region OleClientSite interop

	[ComImport]
	[Guid("00000118-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleClientSite
	{
		void SaveObject();
		void GetMoniker(UInt32 dwAssign, UInt32 dwWhichMoniker, ref object ppmk);
		void GetContainer(ref object ppContainer);
		void ShowObject();
		void OnShowWindow(Boolean fShow);
		void RequestNewObjectLayout();
	}
	#endregion

}
