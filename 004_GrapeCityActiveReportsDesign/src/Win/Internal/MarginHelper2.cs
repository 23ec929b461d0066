/*
 * Converts between the four margin kinds, their localized display names and concrete margin
 * values. A name picked from the list can be mapped back to a kind and then to margins.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class MarginHelper2
	{
		/// <summary>
		/// Any unlisted value falls back to the Normal name.
		/// </summary>
		public static string GetMarginName(MarginType marginType)
		{
			switch (marginType)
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
		/// The name is compared against the resource strings. An unmatched name returns false but
		/// still leaves marginType as Normal, so a caller that ignores the result gets Normal.
		/// </summary>
		public static bool TryGetMarginType(string marginTypeName, out MarginType marginType)
		{
			marginType = MarginType.Normal;
			if (marginTypeName == DataBindingWizardResources.NormalMarginType)return true;
			if (marginTypeName == DataBindingWizardResources.NarrowMarginType)
			{
				marginType = MarginType.Narrow;
				return true;
			}
			if (marginTypeName == DataBindingWizardResources.ModerateMarginType)
			{
				marginType = MarginType.Moderate;
				return true;
			}
			if (marginTypeName == DataBindingWizardResources.WideMarginType)
			{
				marginType = MarginType.Wide;
				return true;
			}
			return false;
		}

		public static string[] GetMarginNames()
		{
			// The names come in the order Normal, Narrow, Moderate, Wide, matching the enum cases
			// handled above.
			return new[]
			{
				DataBindingWizardResources.NormalMarginType, 
				DataBindingWizardResources.NarrowMarginType,
				DataBindingWizardResources.ModerateMarginType, 
				DataBindingWizardResources.WideMarginType,
			};
		}

		/// <summary>
		/// Normal and any unlisted kind give 1 for all four values. Narrow gives 0.5 throughout,
		/// and Moderate and Wide differ only in their first two values.
		/// </summary>
		public static Margin GetMarginValue(MarginType marginType)
		{
			switch (marginType)
			{
				case MarginType.Narrow:
					return new Margin(0.5f, 0.5f, 0.5f, 0.5f);
				case MarginType.Moderate:
					return new Margin(0.75f, 0.75f, 1f, 1f);
				case MarginType.Wide:
					return new Margin(2f, 2f, 1f, 1f);
				case MarginType.Normal:
				default:
					return new Margin(1f, 1f, 1f, 1f);
			}
		}
	}
}
