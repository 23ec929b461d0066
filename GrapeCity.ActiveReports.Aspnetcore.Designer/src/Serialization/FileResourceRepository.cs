using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Web.Designer;
using PathValidationResult = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.PathValidator.ValidationResult;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;

/// <summary>
/// Serves designer resources from files under one root folder, with "data:" names resolved by the
/// default locator first.
/// </summary>
internal class FileResourceRepository : IResourceRepositoryProvider
{
    /// <summary>
    /// The root directory of this repository.
    /// </summary>
    private readonly DirectoryInfo _rootDirectory;

    /// <summary>
    /// Whether to enumerate only the top directory.
    /// </summary>
    private readonly bool _topDirOnly;

    private DefaultResourceLocator _locator = new();

    private const string EmbeddedDataPrefix = "data:";

    /// <summary>
    /// Initializes a new instance of the <see cref="FileResourceRepository"/> class.
    /// </summary>
    /// <param name="rootDirectory">The root directory to use for the repository.</param>
    /// <param name="topDirOnly">Specify true to enumerate only the top directory. Specify false to include subdirectories.</param>
    public FileResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly)
    {
        _rootDirectory = rootDirectory;
        _topDirOnly = topDirOnly;
    }

    /// <summary>
    /// Encodes slashes to ensure the resource name is compatible
    /// with how Designer uses resource names.
    /// </summary>
    /// <param name="name">The name of the resource.</param>
    /// <returns>The modified resource name.</returns>
    protected string EncodeResourceName(string name)
    {
        return name.Replace("/", "%2F");
    }

    /// <summary>
    /// Decodes the resource name that was sent from designer when the repository
    /// also lists subdirectories.  When Designer sends the
    /// encoded resource name to the repository, we need to convert the %2F to /
    /// so that we don't lose the intended directory path.
    /// </summary>
    /// <param name="name">The name of the resource.</param>
    /// <returns>The resource name with decoded slashes when the repository
    /// includes subdirectories.</returns>
    protected string DecodeResourceName(string name)
    {
        // With only the top directory listed there are no subfolders, so "%2F" is left as part of
        // a literal file name.
        if (_topDirOnly)
        {
            return name;
        }
        return name.Replace("%2F", "/");
    }

    /// <summary>
    /// Gets a enumerable list of files based on the predicate (using <c>bool Where(TSource)</c>.
    /// </summary>
    /// <param name="predicate">Predicate to use for match on the list of files.</param>
    /// <returns>An enumerable list of the files.</returns>
    protected IEnumerable<FileInfo> GetFiles(System.Func<FileInfo, bool> predicate)
    {   
        // A missing root yields an empty list rather than an exception from EnumerateFiles.
        if (!_rootDirectory.Exists)
        {
            return Enumerable.Empty<FileInfo>();
        }
        return _rootDirectory
            .EnumerateFiles("*.*", _topDirOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories)
            .Where(predicate);
    }

    /// <summary>
    /// Calculates the relative name of a file path.
    /// </summary>
    /// <param name="fileInfo">The file to calculate the name for.</param>
    /// <returns>The resource name with directory separators replaced with slashes.</returns>
    protected string EncodeFilePath(FileInfo fileInfo)
    {
        // Only files under the root have a relative name; anything else is rejected with
        // ArgumentException.
        if (fileInfo.FullName.StartsWith(_rootDirectory.FullName))
        {
            // Skips the separator after the root; for root "C:\res" and file "C:\res\img\a.png"
            // the start index is 7, giving "img\a.png", then "img/a.png".
            int startIndex = _rootDirectory.FullName.Last() == Path.DirectorySeparatorChar ?
                _rootDirectory.FullName.Length :
                _rootDirectory.FullName.Length + 1;

            string resourceName = fileInfo.FullName.Substring(startIndex);
            return resourceName.Replace('\\', '/');
        }
        throw new System.ArgumentException($"The file is not within the specified root directory.", nameof(fileInfo));
    }

    /// <summary>
    /// Gets the specified resource as byte array.
    /// </summary>
    /// <param name="resource">The name of the resource.</param>
    /// <returns>
    /// Returns the resource as a byte array from the specified path.
    /// The method will return null if the resource does not exist.
    /// </returns>
    public virtual Stream? GetResource(ResourceInfo resource)
    {
        // Embedded data names are tried with the locator; if it returns nothing the name still
        // falls through to the file lookup.
        if (resource.Name.StartsWith(EmbeddedDataPrefix))
        {
            var locatorRes = _locator.GetResource(resource);
            if (locatorRes.Value != null)
            {
                return locatorRes.Value;
            }
        }

        // A null FileInfo means the name failed path validation, and is reported the same as a
        // missing file.
        var fileInfo = GetFileInfo(resource);
        if (fileInfo == null)
        {
            return null;
        }
        if (!fileInfo.Exists)
        {
            return null;
        }

        // The caller owns the returned stream and must dispose it.
        return fileInfo.OpenRead();
    }

    /// <summary>
    /// Provides the resource paths in the repository for the specified type (i.e. image).
    /// </summary>
    /// <param name="resourceType">The type of resource to request.</param>
    /// <returns>An array of ResourceDescriptor</returns>
    public virtual GrapeCity.ActiveReports.Web.Designer.ResourceDescriptor[] ListResources(ResourceType resourceType)
    {
        // if you do not support this API, retun an empty array
        return Enumerable.Empty<GrapeCity.ActiveReports.Web.Designer.ResourceDescriptor>().ToArray();
    }

    /// <summary>
    /// Describes the resources requested by Designer. This API is used when
    /// there are resources in the ActiveReports Rdlx file that the application
    /// does not recognize. For instance, the web app server is running in
    /// one user session, and designer is running in another user session
    /// using a private cookie ID, and a report is saved that contains
    /// an image from the first user session. The resource name will only be
    /// relative to that user session and the application will be unaware of
    /// it because the app server session ID didn't save the resource name.
    /// Designer will contact the DescribeResources API to ask the file repository
    /// for information about these resources. Repositories typically
    /// use a database to store this information, but a repository for the file-system
    /// may also do this as well.
    /// </summary>
    /// <param name="resources">The resources to describe. If you do not
    /// support this method, return empty data.</param>
    /// <returns>Array of Resource Description</returns>
    public virtual GrapeCity.ActiveReports.Web.Designer.ResourceDescriptor[] DescribeResources(ResourceInfo[] resources)
    {
        // if your application does not support this method, return empty data
        return Enumerable.Empty<GrapeCity.ActiveReports.Web.Designer.ResourceDescriptor>().ToArray();
    }

    /// <summary>
    /// Every file path is checked by PathValidator against the root before use, so a decoded name
    /// cannot reach a file outside it; any other result than Success returns null.
    /// </summary>
    protected FileInfo GetFileInfo(ResourceInfo resource)
    {
        string path;

        // Decoding happens before validation, so "a%2F..%2Fb" is checked in its decoded form.
        if (PathValidator.ValidatePath(_rootDirectory.FullName, DecodeResourceName(resource.Name), out path) != PathValidationResult.Success)
        {
            return null;
        }

        return new FileInfo(path);
    }
}
