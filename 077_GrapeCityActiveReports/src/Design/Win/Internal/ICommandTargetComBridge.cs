/*
 * Imports a COM command target that queries status and executes commands, each keyed by a command
 * group GUID and a command id.
 */
#nullable disable
using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
  [
  ComImport,
  Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
  ComVisible(true)
  ]
  internal interface ICommandTargetComBridge
  {
    /// <summary>
    /// PreserveSig with an I4 return hands the HRESULT back as an int, so callers must check it
    /// themselves instead of catching exceptions.
    /// </summary>
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    int QueryStatus(ref Guid cmdGroup, int cCmds, [In, Out] jm prgCmds, [In, Out] IntPtr pCmdText);
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    int Exec(ref Guid cmdGroup, int nCmdId, int nCmdexecopt, [In, MarshalAs(UnmanagedType.LPArray)] object[] pVaIn, IntPtr pVaOut);
  }
}
