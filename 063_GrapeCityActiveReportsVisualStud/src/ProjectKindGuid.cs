/*
 * GUID string constants compared against project kind, project item kind and language identifiers.
 */
namespace GrapeCity.ActiveReports.VisualStudio
{
    public static class ProjectKindGuid
    {
        public const string VisualBasic = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
        public const string CSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        public const string StrProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
        /// <summary>
        /// Unlike the others, this value is written in lowercase, so comparisons against it must
        /// ignore case, as WebUtils does with InvariantCultureIgnoreCase for the web site kind.
        /// </summary>
        public const string StrProjectKindWebApplication = "{349c5851-65df-11da-9384-00065b846f21}";
        public const string vsProjectItemKindPhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
        public const string vsProjectItemKindPhysicalFolder = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        public const string vsProjectItemKindVirtualFolder = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
    }

    /// <summary>
    /// Language GUIDs; the two values differ only in their first group.
    /// </summary>
    public static class ProjectLanguage
    {
        public const string VB = "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}";
        public const string CSharp = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
    }
}
