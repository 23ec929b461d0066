/*
 * Exposes a settable function resolving a string to a Stream; Obsolete, and CLSCompliant(false)
 * exempts it from CLS checks.
 */
using System;
using System.IO;
namespace GrapeCity.BI.Data.DataProviders {
	[Obsolete("This interface is obsolete and should not be used in new code.")]
	[CLSCompliant(false)]
	public interface IResourceLocatorEnabled {
		Func<string, Stream> ResourceLocator { get; set; }
	}
}
