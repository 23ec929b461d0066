/*
 * Imports a COM enumerator that hands out STATSTG records in batches and can be skipped, reset or
 * cloned.
 */
#nullable disable
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
  [ComImport, Guid("0000000d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IComElementEnumerator
  {
    /// <summary>
    /// PreserveSig returns the raw HRESULT instead of throwing, so fetched, not the array length,
    /// tells how many entries were filled.
    /// </summary>
    [PreserveSig]
    uint Next(uint count, [Out, MarshalAs(UnmanagedType.LPArray)] STATSTG[] elements, out uint fetched);
    void Skip(uint count);
    void Reset();
    [return: MarshalAs(UnmanagedType.Interface)]
    IComElementEnumerator Clone();
  }
}
