/*
 * Adapts one caller-supplied delegate to IReportResourceProvider; if that delegate is null,
 * GetResource returns null instead of throwing.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class DelegateResourceProvider : IReportResourceProvider
    {
        private readonly GetResourceFn getResource;

        public DelegateResourceProvider(GetResourceFn getResource)
        {
            this.getResource = getResource;
        }

        public Stream GetResource(ResourceInfo resource)
        {
            return getResource?.Invoke(resource);
        }
    }
}
