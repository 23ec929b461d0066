/*
 * Picks the reference provider for a project. The gac provider is used when context.IsAr13OrLower
 * is true; otherwise the nuget provider is used. Both providers are passed in through the
 * constructor.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public class ArReferenceProviderSelector : IArReferenceProviderSelector
    {
        private readonly IArReferenceProvider _gac;
        private readonly IArReferenceProvider _nuget;
        public ArReferenceProviderSelector(IArReferenceProvider gac, IArReferenceProvider nuget)
        {
            _gac = gac;
            _nuget = nuget;
        }

        public IArReferenceProvider Select(IProjectContext context)
        {
            return context.IsAr13OrLower ? _gac : _nuget;
        }
    }
}
