/*
 * COM import of the structured-storage interface. It creates, opens, copies, moves, renames and
 * deletes child streams and storages, enumerates elements, commits or reverts changes, and reports
 * its STATSTG. No method uses PreserveSig, so a failing HRESULT surfaces as an exception, and the
 * member order must match the COM vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ComImport]
	[Guid("0000000b-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleStorage
	{
		/// <summary>
		/// mode carries the access and sharing flags, and the reserved arguments must be zero under
		/// the COM contract.
		/// </summary>
		void CreateStream(string name, uint mode, uint reserved1, uint reserved2, out IOleStream stream);

		void OpenStream(string name, IntPtr reserved1, uint mode, uint reserved2, out IOleStream stream);

		void CreateStorage(string name, uint mode, uint reserved1, uint reserved2, out IOleStorage storage);

		void OpenStorage(string name, IOleStorage priority, uint mode, IntPtr exclude, uint reserved, out IOleStorage storage);

		void CopyTo(uint excludeCount, Guid excludeIid, IntPtr excludeNames, IOleStorage destination);

		void MoveElementTo(string name, IOleStorage destination, string newName, uint flags);

		void Commit(uint commitFlags);

		void Revert();

		/// <summary>
		/// Hands back an IEnumStatStg over this storage's child elements.
		/// </summary>
		void EnumElements(uint reserved1, IntPtr reserved2, uint reserved3, out IEnumStatStg enumerator);

		void DestroyElement(string name);

		void RenameElement(string oldName, string newName);

		void SetElementTimes(string name, FILETIME creationTime, FILETIME accessTime, FILETIME modificationTime);

		void SetClass(Guid classId);

		void SetStateBits(uint stateBits, uint mask);

		void Stat(out STATSTG statistics, uint statFlag);
	}
}
