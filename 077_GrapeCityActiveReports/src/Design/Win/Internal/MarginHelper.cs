/*
 * Maps between margin presets, their localized display names and fixed margin values.
 * GetMarginNames supplies the list of names, GetMarginType turns a chosen name back into a preset,
 * and GetMarginValue turns that preset into a Margin. An unknown preset or name falls back to
 * Normal, so a round trip through these methods never fails.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class MarginHelper
    {
        public static string GetMarginName(MarginType type)
        {
            switch (type)
            {
                case MarginType.Normal:
                    return DataBindingWizardResources.NormalMarginType;
                case MarginType.Narrow:
                    return DataBindingWizardResources.NarrowMarginType;
                case MarginType.Moderate:
                    return DataBindingWizardResources.ModerateMarginType;
                case MarginType.Wide:
                    return DataBindingWizardResources.WideMarginType;
                default:
                    return DataBindingWizardResources.NormalMarginType;
            }
        }

        /// <summary>
        /// Compares the name by exact string equality with each resource string, so the name must
        /// come unchanged from GetMarginNames or GetMarginName.
        /// </summary>
        public static MarginType GetMarginType(string name)
        {
            if (name == DataBindingWizardResources.NormalMarginType)
            {
                return MarginType.Normal;
            }
            if (name == DataBindingWizardResources.NarrowMarginType)
            {
                return MarginType.Narrow;
            }
            if (name == DataBindingWizardResources.ModerateMarginType)
            {
                return MarginType.Moderate;
            }
            if (name == DataBindingWizardResources.WideMarginType)
            {
                return MarginType.Wide;
            }

            return MarginType.Normal;

        }

        /// <summary>
        /// A list built from this array shows the presets in this order: Normal, Narrow, Moderate,
        /// Wide.
        /// </summary>
        public static string[] GetMarginNames()
        {
            return new[]
            {
                DataBindingWizardResources.NormalMarginType,
                DataBindingWizardResources.NarrowMarginType,
                DataBindingWizardResources.ModerateMarginType,
                DataBindingWizardResources.WideMarginType,
            };
        }

        /// <summary>
        /// Each preset gives four fixed values. Narrow uses 0.5 for all four and Normal uses 1 for
        /// all four, while Moderate and Wide use different values for the first two than for the
        /// last two.
        /// </summary>
        public static Margin GetMarginValue(MarginType selectMarginType)
        {
            switch (selectMarginType)
            {
                case MarginType.Narrow:
                    return new Margin(.5f, .5f, .5f, .5f);
                case MarginType.Moderate:
                    return new Margin(.75f, .75f, 1f, 1f);
                case MarginType.Wide:
                    return new Margin(2f, 2f, 1f, 1f);
                case MarginType.Normal:
                default:
                    return new Margin(1f, 1f, 1f, 1f);
            }
        }

    }
}
