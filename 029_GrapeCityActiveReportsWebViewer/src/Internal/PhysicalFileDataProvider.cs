/*
 * Serves files from one directory. Each name is resolved through PathValidator against the
 * directory's full path, and the file system is touched only when validation reports Ok. The
 * extension method adds fallback names for RDL document resources.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class DirectoryResourceProvider : IFileStore
    {
        private readonly DirectoryInfo directory;

        public DirectoryResourceProvider(DirectoryInfo directoryInfo)
        {
            directory = directoryInfo;
        }

        public Stream GetFileData(string fileName)
        {
            if (PathValidator.ValidatePath(directory.FullName, fileName, out var fullPath) == PathValidator.ValidationResult.Ok)
            {
                // A name that validates but has no file on disk makes File.OpenRead throw
                // FileNotFoundException, while a name that fails validation returns null.
                return File.OpenRead(fullPath);
            }
            return null;
        }

        public bool FileExists(string fileName)
        {
            return PathValidator.ValidatePath(
                       directory.FullName, fileName, out var fullPath) == PathValidator.ValidationResult.Ok && File.Exists(fullPath);
        }
    }

    internal static class ResourceProviderExtensions
    {
        public static Stream GetFileData(
            this DirectoryResourceProvider provider, ResourceInfo info)
        {
            // RDL document names are tried as given, then with .rdlx, then with .rdl, so "Sub"
            // finds "Sub.rdlx" if it exists. If none of them exist, or the resource is another
            // type, the plain name is used.
            if (info.Type == ResourceType.RdlDocument)
            {
                if (provider.FileExists(info.Name))
                    return provider.GetFileData(info.Name);
                if (provider.FileExists(info.Name+".rdlx"))
                    return provider.GetFileData(info.Name + ".rdlx");
                if (provider.FileExists(info.Name + ".rdl"))
                    return provider.GetFileData(info.Name + ".rdl");
            }
            return provider.GetFileData(info.Name);
        }
    }
}
