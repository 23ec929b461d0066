/*
 * Imports a COM site interface through which an embedded object asks its container to save or show
 * it, supply monikers or the container, and redo its layout.
 */
#nullable disable
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
  [ComImport, Guid("00000118-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IHostSiteCallbacks
  {
    void SaveObject();
    /// <summary>
    /// The ref object parameters let the implementation hand a COM object back in place.
    /// </summary>
    void GetMoniker(uint assign, uint whichMoniker, ref object moniker);
    void GetContainer(ref object container);
    void ShowObject();
    void OnShowWindow(bool show);
    void RequestNewObjectLayout();
  }
}
