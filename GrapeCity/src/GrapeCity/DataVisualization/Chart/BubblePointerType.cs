/*
 * Four pointer sides with explicit int values: Bottom 0, Top 1, Left 2, Right 3.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public enum BubblePointerType : int
	{
		Bottom = 0,
		Top = 1,
		Left = 2,
		Right = 3
	}
}
