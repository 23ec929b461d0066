/*
 * Percentage converter that accepts values down to -100 percent.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class OverlapConverter : PercentageConverter
	{
		protected override int MinValue { get; } = -100;
	}
}
