using System;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Which parts of a written package the transitional patchers rewrite from the strict Open XML
    /// namespaces to the transitional ones.
    /// </summary>
    [Flags]
    internal enum OpenXmlTransitionalPatchSettings
    {
        None = 0,
        PatchRelationships = 1,
        PatchContentType = 2,
        PatchWorkbook = 4,
        All = PatchRelationships | PatchContentType | PatchWorkbook
    }
}
