namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	using System;
	using GrapeCity.ActiveReports.Rendering.Components;

	/// <summary>
	/// Describes information that is per report item.
	/// </summary>
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface IReportItemRenderInfo
	{
		/// <summary>
		/// Gets a unique value to identify the report item
		/// </summary>
		ReportItemKey Key { get; }

		/// <summary>
		/// Gets a boolean value indicating if this report item or any of its sub-report items have any render-time expressions.
		/// </summary>
		bool HasRenderTimeExpressions { get; }
	}
}
