/*
 * A lightweight parameter descriptor. When no display text is given, it is built by putting the
 * name into the substitution service's UI pattern, and a bare string converts to one implicitly.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal record ParameterInfo(string Name, string DisplayValue = null)
    {
        public string DisplayValue { get; } = DisplayValue ?? string.Format(ParameterSubstitutionService.UIRepresentationParameterPattern, Name);

        public static implicit operator ParameterInfo(string name)
            => new(name, null);
    }
}
