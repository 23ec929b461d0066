/*
 * Translates between the MarginType enum, its localized display names from the wizard resources,
 * and the Margin values applied to a report. GetMarginNames supplies the list a picker shows.
 * TryGetMarginType turns the chosen name back into an enum. GetMarginValue turns that enum into
 * four margin numbers.
 */
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal static class MarginTypeMapper
    {
        /// <summary>
        /// Any value outside the four named cases gets the Normal display name, so a name is always
        /// returned.
        /// </summary>
        public static string GetMarginName(MarginType marginType)
        {
            switch (marginType)
            {
                case MarginType.Normal: { return DataBindingWizardResources.NormalMarginType; }
                case MarginType.Narrow: { return DataBindingWizardResources.NarrowMarginType; }
                case MarginType.Moderate: { return DataBindingWizardResources.ModerateMarginType; }
                case MarginType.Wide: { return DataBindingWizardResources.WideMarginType; }
                default: { return DataBindingWizardResources.NormalMarginType; }
            }
        }

        /// <summary>
        /// Matching is exact string equality against the resource strings; a null or unmatched name
        /// returns false.
        /// </summary>
        public static bool TryGetMarginType(string marginTypeName, out MarginType marginType)
        {
            // Preset to Normal so the out value is set on every path. The Normal branch just
            // returns true, and a failed lookup also leaves Normal, which is what
            // PageSettingsViewModel.MarginType ends up with for an unknown name.
            marginType = MarginType.Normal;

            if (marginTypeName == DataBindingWizardResources.NormalMarginType)
                return true;
            else if (marginTypeName == DataBindingWizardResources.NarrowMarginType)
            {
                marginType = MarginType.Narrow;
                return true;
            }

            else if (marginTypeName == DataBindingWizardResources.ModerateMarginType)
            {
                marginType = MarginType.Moderate;
                return true;
            }
            
            else if (marginTypeName == DataBindingWizardResources.WideMarginType)
            {
                marginType = MarginType.Wide;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The order here is the order a picker lists them: Normal, Narrow, Moderate, Wide. Each
        /// entry round-trips through TryGetMarginType.
        /// </summary>
        public static string[] GetMarginNames()
        {
            return new string[] {
                DataBindingWizardResources.NormalMarginType, DataBindingWizardResources.NarrowMarginType,
                DataBindingWizardResources.ModerateMarginType, DataBindingWizardResources.WideMarginType };
        }

        /// <summary>
        /// Gets values of marginTypeName for report 
        /// </summary>
        /// <param name="marginType">Selected margin type</param>
        /// <returns>Values of marginTypeName for report</returns>
        public static Margin GetMarginValue(MarginType marginType)
        {
            // The four numbers go to the Margin constructor in its parameter order. For example,
            // Wide yields 2.0, 2.0, 1.0, 1.0, so only its first two values differ from Normal.
            switch (marginType)
            {
                case MarginType.Narrow: return new Margin(0.5F, 0.5F, 0.5F, 0.5F);
                case MarginType.Moderate: return new Margin(0.75F, 0.75F, 1.0F, 1.0F);
                case MarginType.Wide: return new Margin(2.0F, 2.0F, 1.0F, 1.0F);
                // Normal and any unlisted value share a margin of 1.0 on all four sides.
                case MarginType.Normal: default: return new Margin(1.0F, 1.0F, 1.0F, 1.0F);
            }
        }
    }
}
