using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	/// <summary>
	/// One of matrix grouping definition. 
	/// Consists of the same properties, as MatrixGrouping. But properties names can be changed.
	/// </summary>
	public class MatrixGroupingDefinition 
	{
		/// <summary>
		/// Initialize MatrixGroupingDefinition
		/// </summary>
		/// <param name="length">Length property.</param>
		/// <param name="isStatic">IsStatic property.</param>
		/// <param name="hasTotal">HasTotal property</param>	
		/// <param name="toggleItem">ToggleItem property.</param>
		public MatrixGroupingDefinition(Length length, bool isStatic, bool hasTotal, string toggleItem)
		{
			// Stores arguments as given; a null toggleItem is kept, and the fields are readonly
			// afterwards.
			Length = length;
			IsStatic = isStatic;
			HasTotal = hasTotal;
			ToggleItem = toggleItem;
		}
		/// <summary>Toggle id of item which is visibilities toggled by this row (true) group</summary>
		public readonly string ToggleItem;
		/// <summary>Length of rows/columns group</summary>
		public readonly Length Length;
		/// <summary>Static is true is group static, false is group dynamics</summary>
		public readonly bool IsStatic;
		/// <summary>True if group has total cell</summary>
		public readonly bool HasTotal;
	}
}
