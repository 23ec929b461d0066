/*
 * Chart value kinds; Range is zero, so Range, not Default, is the default value.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal enum ChartValueType
	{
		Range,
		Default
	}
}
