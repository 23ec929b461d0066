/*
 * Immutable description of an assembly reference by name and version, with an optional public key
 * token that defaults to null.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core
{
    public class ReferenceInfo
    {
        public string Name { get; }
        public string Version { get; }
        public string? PublicKeyToken { get; }

        public ReferenceInfo(string name, string version, string? publicKeyToken = null)
        {
            Name = name;
            Version = version;
            PublicKeyToken = publicKeyToken;
        }
    }
}
