/*
 * Contract for objects that take a settable delegate that maps a string to a Stream.
 */
using System;
using System.IO;

namespace GrapeCity.BI.Data.DataProviders
{
  [Obsolete("This interface is obsolete and should not be used in new code.")]
  [CLSCompliant(false)]
  public interface IResourceLocatorEnabled
  {
    Func<string, Stream> ResourceLocator { get; set; }
  }
}
