/*
 * Imports a COM storage container of named streams and sub-storages, which can be created, opened,
 * copied, moved, renamed, destroyed, enumerated, committed or reverted.
 */
#nullable disable
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
  /// <summary>
  /// No method uses PreserveSig, so a failing HRESULT becomes an exception. The declaration order
  /// sets the vtable slots, so members must not be reordered or inserted.
  /// </summary>
  [ComImport, Guid("0000000b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IComStorage
  {
    void CreateStream(string name, uint mode, uint reserved1, uint reserved2, out IComStream stream);
    void OpenStream(string name, IntPtr reserved1, uint mode, uint reserved2, out IComStream stream);
    void CreateStorage(string name, uint mode, uint reserved1, uint reserved2, out IComStorage storage);
    void OpenStorage(string name, IComStorage priority, uint mode, IntPtr exclude, uint reserved, out IComStorage storage);
    void CopyTo(uint excludeCount, Guid excludeIids, IntPtr snbExclude, IComStorage destination);
    void MoveElementTo(string name, IComStorage destination, string newName, uint flags);
    /// <summary>
    /// Commit and Revert either keep or discard the changes made since the last commit.
    /// </summary>
    void Commit(uint commitFlags);
    void Revert();
    /// <summary>
    /// The enumerator returned here yields one STATSTG per element of this storage.
    /// </summary>
    void EnumElements(uint reserved1, IntPtr reserved2, uint reserved3, out IComElementEnumerator enumerator);
    void DestroyElement(string name);
    void RenameElement(string oldName, string newName);
    void SetElementTimes(string name, FILETIME creationTime, FILETIME accessTime, FILETIME modificationTime);
    void SetClass(Guid classId);
    void SetStateBits(uint stateBits, uint mask);
    void Stat(out STATSTG statStg, uint statFlag);
  }
}
