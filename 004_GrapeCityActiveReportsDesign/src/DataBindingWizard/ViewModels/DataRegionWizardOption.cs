/*
 * Value type describing one data region choice in the wizard: the region type offered, whether it
 * can be picked (true by default) and an optional hint, absent by default.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal struct DataRegionWizardOption
    {
        public DataRegionType RegionType;
        public bool Enabled;
        public WizardButtonHint? Hint;

        public DataRegionWizardOption(DataRegionType regionType, bool enabled = true, WizardButtonHint? hint = null)
        {
            RegionType = regionType;
            Enabled = enabled;
            Hint = hint;
        }
    }
}
