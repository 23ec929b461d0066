/*
 * Holds settings for one matrix grouping, namely a Length, a static flag, a total flag and a
 * toggle item name, stored in readonly fields that the constructor sets.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	public class MatrixGroupingDefinition
	{
		public readonly string ToggleItem;
		public readonly Length Length;
		public readonly bool IsStatic;
		public readonly bool HasTotal;

		public MatrixGroupingDefinition(Length length, bool isStatic, bool hasTotal, string toggleItem)
		{
			this.Length = length;
			this.IsStatic = isStatic;
			this.HasTotal = hasTotal;
			this.ToggleItem = toggleItem;
		}
	}
}
