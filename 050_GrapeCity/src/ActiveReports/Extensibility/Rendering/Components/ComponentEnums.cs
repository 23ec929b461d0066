using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Type of an action.
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// No action.
		/// </summary>
		None = 0,
		/// <summary>
		/// Navigates to a hyperlink.
		/// </summary>
		HyperLink = 1,
		/// <summary>
		/// Drills through to another report.
		/// </summary>
		DrillThrough = 2,
		/// <summary>
		/// Navigates to a bookmark.
		/// </summary>
		BookmarkLink = 3,
		/// <summary>
		/// Slices the data.
		/// </summary>
		Slice = 4,
		/// <summary>
		/// Applies parameter values.
		/// </summary>
		ApplyParameters = 5,
	}

	/// <summary>
	/// Anti-aliasing mode.
	/// </summary>
	public enum AntiAliasing
	{
		/// <summary>
		/// Anti-aliasing for text and graphics.
		/// </summary>
		All = 0,
		/// <summary>
		/// No anti-aliasing.
		/// </summary>
		None = 1,
		/// <summary>
		/// Anti-aliasing for text only.
		/// </summary>
		Text = 2,
		/// <summary>
		/// Anti-aliasing for graphics only.
		/// </summary>
		Graphics = 3,
	}

	/// <summary>
	/// Type of a parameter application.
	/// </summary>
	public enum ApplyParameterType
	{
		/// <summary>
		/// Sets the value.
		/// </summary>
		Set = 0,
		/// <summary>
		/// Toggles the value.
		/// </summary>
		Toggle = 1,
		/// <summary>
		/// Resets the value.
		/// </summary>
		Reset = 2,
	}

	/// <summary>
	/// Type of change caused by an interaction.
	/// </summary>
	public enum ChangeType
	{
		/// <summary>
		/// No change.
		/// </summary>
		None = 0,
		/// <summary>
		/// Repaint is required.
		/// </summary>
		Repaint = 1,
		/// <summary>
		/// Relayout is required.
		/// </summary>
		Relayout = 2,
		/// <summary>
		/// Reprocessing is required.
		/// </summary>
		Reprocess = 3,
		/// <summary>
		/// An action is to be performed.
		/// </summary>
		Action = 4,
	}

	/// <summary>
	/// Meta characteristics of a report item.
	/// </summary>
	[Flags]
	public enum Characteristics
	{
		/// <summary>
		/// No characteristics.
		/// </summary>
		None = 0,
		/// <summary>
		/// The item has delayed content.
		/// </summary>
		HasDelayedContent = 1,
		/// <summary>
		/// The item is cumulative.
		/// </summary>
		IsCumulative = 2,
		/// <summary>
		/// The item has delayed visibility.
		/// </summary>
		HasDelayedVisibility = 4,
		/// <summary>
		/// The item has a document map path.
		/// </summary>
		HasDocumentMapPath = 8,
	}

	/// <summary>
	/// Output properties of a report item.
	/// </summary>
	public enum DataElementOutput
	{
		/// <summary>
		/// The item is output.
		/// </summary>
		Output = 0,
		/// <summary>
		/// The item is not output.
		/// </summary>
		NoOutput = 1,
		/// <summary>
		/// Only the contents of the item are output.
		/// </summary>
		ContentsOnly = 2,
		/// <summary>
		/// The XML export's attribute pass: items are written as attributes.
		/// </summary>
		Attribute = 3,
		/// <summary>
		/// The XML export's element pass: items are written as elements.
		/// </summary>
		ElementOnly = 4,
	}

	/// <summary>
	/// User interface type of an interactive filter.
	/// </summary>
	public enum InteractiveFilterUiType
	{
		/// <summary>
		/// Filter by value.
		/// </summary>
		ByValue = 0,
		/// <summary>
		/// Filter by condition.
		/// </summary>
		ByCondition = 1,
		/// <summary>
		/// Filter by value and condition.
		/// </summary>
		ByValueAndCondition = 2,
	}

	/// <summary>
	/// Value type of an interactive filter.
	/// </summary>
	public enum InteractiveFilterValueType
	{
		/// <summary>
		/// Integer value.
		/// </summary>
		Integer = 0,
		/// <summary>
		/// Floating point value.
		/// </summary>
		FloatingPoint = 1,
		/// <summary>
		/// String value.
		/// </summary>
		String = 2,
		/// <summary>
		/// Date and time value.
		/// </summary>
		DateTime = 3,
		/// <summary>
		/// Boolean value.
		/// </summary>
		Boolean = 4,
		/// <summary>
		/// Decimal value.
		/// </summary>
		Decimal = 5,
	}

	/// <summary>
	/// Region type of an interactive node.
	/// </summary>
	public enum InteractiveNodeRegionType
	{
		/// <summary>
		/// Unknown region.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Dataset.
		/// </summary>
		DataSet = 1,
		/// <summary>
		/// List.
		/// </summary>
		List = 2,
		/// <summary>
		/// Table.
		/// </summary>
		Table = 3,
		/// <summary>
		/// Tablix.
		/// </summary>
		Tablix = 4,
		/// <summary>
		/// Custom report item.
		/// </summary>
		CustomReportItem = 5,
		/// <summary>
		/// Banded list.
		/// </summary>
		BandedList = 6,
		/// <summary>
		/// Chart.
		/// </summary>
		Chart = 7,
		/// <summary>
		/// Group.
		/// </summary>
		Group = 8,
		/// <summary>
		/// Table group.
		/// </summary>
		TableGroup = 9,
		/// <summary>
		/// Row hierarchy.
		/// </summary>
		RowHierarchy = 10,
		/// <summary>
		/// Column hierarchy.
		/// </summary>
		ColumnHierarchy = 11,
		/// <summary>
		/// Subreport.
		/// </summary>
		Subreport = 12,
		/// <summary>
		/// Fixed page.
		/// </summary>
		FixedPage = 13,
		/// <summary>
		/// Sparkline.
		/// </summary>
		Sparkline = 14,
	}

	/// <summary>
	/// Specifies with which group an item is kept.
	/// </summary>
	public enum KeepWithGroup
	{
		/// <summary>
		/// Not kept with a group.
		/// </summary>
		None = 0,
		/// <summary>
		/// Kept with the group before.
		/// </summary>
		Before = 1,
		/// <summary>
		/// Kept with the group after.
		/// </summary>
		After = 2,
	}

	/// <summary>
	/// Mouse button.
	/// </summary>
	public enum MouseButton
	{
		/// <summary>
		/// Left button.
		/// </summary>
		Left = 1,
		/// <summary>
		/// Right button.
		/// </summary>
		Right = 2,
		/// <summary>
		/// Center button.
		/// </summary>
		Center = 3,
	}

	/// <summary>
	/// Location of a page break.
	/// </summary>
	public enum PageBreakLocation
	{
		/// <summary>
		/// No page break.
		/// </summary>
		None = 0,
		/// <summary>
		/// Page break at start.
		/// </summary>
		Start = 1,
		/// <summary>
		/// Page break at end.
		/// </summary>
		End = 2,
		/// <summary>
		/// Page break at start and end.
		/// </summary>
		StartAndEnd = 3,
		/// <summary>
		/// Page break between instances.
		/// </summary>
		Between = 4,
	}

	/// <summary>
	/// Position of an element.
	/// </summary>
	public enum Position : byte
	{
		/// <summary>
		/// Automatic position.
		/// </summary>
		Auto = 0,
		/// <summary>
		/// Top.
		/// </summary>
		Top = 1,
		/// <summary>
		/// Top left.
		/// </summary>
		TopLeft = 2,
		/// <summary>
		/// Top right.
		/// </summary>
		TopRight = 3,
		/// <summary>
		/// Left.
		/// </summary>
		Left = 4,
		/// <summary>
		/// Center.
		/// </summary>
		Center = 5,
		/// <summary>
		/// Right.
		/// </summary>
		Right = 6,
		/// <summary>
		/// Bottom left.
		/// </summary>
		BottomLeft = 7,
		/// <summary>
		/// Bottom.
		/// </summary>
		Bottom = 8,
		/// <summary>
		/// Bottom right.
		/// </summary>
		BottomRight = 9,
	}

	/// <summary>
	/// Type of a slice action.
	/// </summary>
	public enum SliceActionType
	{
		/// <summary>
		/// Sets the slice.
		/// </summary>
		Set = 0,
		/// <summary>
		/// Toggles the slice.
		/// </summary>
		Toggle = 1,
		/// <summary>
		/// Resets the slice.
		/// </summary>
		Reset = 2,
	}

	/// <summary>
	/// Sorting state.
	/// </summary>
	public enum SortState
	{
		/// <summary>
		/// Not sorted.
		/// </summary>
		None = 0,
		/// <summary>
		/// Ascending order.
		/// </summary>
		Ascending = 1,
		/// <summary>
		/// Descending order.
		/// </summary>
		Descending = 2,
	}

	/// <summary>
	/// Type of a tab stop.
	/// </summary>
	public enum TabType
	{
		/// <summary>
		/// Left aligned.
		/// </summary>
		Left = 0,
		/// <summary>
		/// Center aligned.
		/// </summary>
		Center = 1,
		/// <summary>
		/// Right aligned.
		/// </summary>
		Right = 2,
	}

	/// <summary>
	/// Quality of text anti-aliasing.
	/// </summary>
	public enum TextAntiAliasingQuality
	{
		/// <summary>
		/// High quality.
		/// </summary>
		High = 0,
		/// <summary>
		/// Normal quality.
		/// </summary>
		Normal = 1,
		/// <summary>
		/// System default.
		/// </summary>
		SystemDefault = 2,
	}
}
