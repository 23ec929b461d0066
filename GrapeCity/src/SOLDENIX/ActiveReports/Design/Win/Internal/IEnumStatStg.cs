/*
 * COM import of an enumerator over STATSTG entries with an IUnknown-based layout, so the member
 * order must match the COM vtable.
 */
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ComImport]
	[Guid("0000000d-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IEnumStatStg
	{
		/// <summary>
		/// PreserveSig returns the raw HRESULT as a uint, so a short batch comes back as a status
		/// code and is not thrown.
		/// </summary>
		[PreserveSig]
		uint Next(uint count, [Out, MarshalAs(UnmanagedType.LPArray)] STATSTG[] elements, out uint fetched);

		void Skip(uint count);

		void Reset();

		[return: MarshalAs(UnmanagedType.Interface)]
		IEnumStatStg Clone();
	}
}
