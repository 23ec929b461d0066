// Stand-in for Visual Studio's project system API (see the project file): the contracts through which a part customizes
// how Solution Explorer shows a node (its icon). Visual Studio calls the providers and draws the result.
using System;
using Microsoft.VisualStudio.Imaging.Interop;

namespace Microsoft.VisualStudio.ProjectSystem
{
    public interface IProjectTreePropertiesProvider
    {
        void CalculatePropertyValues(IProjectTreeCustomizablePropertyContext propertyContext, IProjectTreeCustomizablePropertyValues propertyValues);
    }

    public interface IProjectTreeCustomizablePropertyContext
    {
        // The file name of the node's item.
        string ItemName { get; }
    }

    public interface IProjectTreeCustomizablePropertyValues
    {
        ProjectTreeFlags Flags { get; }

        ProjectImageMoniker Icon { get; set; }
    }

    // An image of an image catalog, as the project system holds it.
    public sealed class ProjectImageMoniker
    {
        public ProjectImageMoniker(Guid guid, int id)
        {
            Guid = guid;
            Id = id;
        }

        public Guid Guid { get; }

        public int Id { get; }
    }

    public static class ProjectImageMonikerExtensions
    {
        public static ProjectImageMoniker ToProjectSystemType(this ImageMoniker moniker) => new ProjectImageMoniker(moniker.Guid, moniker.Id);
    }
}
