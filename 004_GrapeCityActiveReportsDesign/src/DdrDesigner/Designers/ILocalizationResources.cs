/*
 * Exposes a settable flag that locks localization resources.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface ILocalizationResources
	{
		bool LockResources { get; set; }
	}
}
