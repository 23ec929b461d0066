/*
 * Percentage converter whose highest accepted value is 99 percent.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class InnerRadiusConverter : PercentageConverter
	{
		protected override int MaxValue { get; } = 99;
	}
}
