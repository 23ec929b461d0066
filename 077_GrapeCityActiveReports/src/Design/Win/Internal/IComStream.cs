/*
 * Imports a COM byte stream with read, write, seek, resize, copy, region locking, commit and clone
 * operations.
 */
#nullable disable
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
  [ComImport, Guid("0000000c-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IComStream
  {
    /// <summary>
    /// SizeParamIndex=1 tells the marshaller that count sets how many buffer bytes cross over. The
    /// read and written values report the bytes actually moved, which can be fewer.
    /// </summary>
    void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] buffer, uint count, out uint read);
    void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] buffer, uint count, out uint written);
    /// <summary>
    /// origin is passed as a raw uint, and newPosition receives the resulting absolute position.
    /// </summary>
    void Seek(long offset, uint origin, out long newPosition);
    void SetSize(long newSize);
    void CopyTo(IComStream target, long count, out long read, out long written);
    void Commit(uint commitFlags);
    void Revert();
    void LockRegion(long offset, long count, uint lockType);
    void UnlockRegion(long offset, long count, uint lockType);
    void Stat(out STATSTG statStg, uint statFlag);
    void Clone(out IComStream stream);
  }
}
