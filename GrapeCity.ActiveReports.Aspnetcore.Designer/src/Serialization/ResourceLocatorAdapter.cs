/*
 * Lets code that expects a ResourceLocator read through an IResourceProvider: a found stream is
 * wrapped with its name as a relative or absolute Uri, while a null provider or missing stream
 * gives the default Resource.
 */
using System;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ResourceLocatorAdapter : ResourceLocator
    {
        private readonly IResourceProvider _resourceProvider;

        public ResourceLocatorAdapter(IResourceProvider resourceProvider)
        {
            _resourceProvider = resourceProvider;
        }

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            var stream = _resourceProvider?.GetResource(resourceInfo);
            if (stream != null)
                return new Resource(stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
            return default(Resource);
        }
    }
}
