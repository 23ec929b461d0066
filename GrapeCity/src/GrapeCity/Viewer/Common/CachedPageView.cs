/*
 * An abstract page view that must be disposed, optionally passing a device kind to its base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Viewer.Common
{
  public abstract class CachedPageView : PageView, IDisposable
  {
    public abstract void Dispose();

    protected CachedPageView()
    {
    }

    protected CachedPageView(DeviceKind device) : base(device)
    {
    }
  }
}
