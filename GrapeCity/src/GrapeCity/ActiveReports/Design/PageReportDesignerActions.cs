using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates the page actions available in a page report designer.
	/// </summary>
	[Flags]
	public enum PageReportDesignerActions
	{
		/// <summary>
		/// No actions.
		/// </summary>
		None = 0,
		/// <summary>
		/// All actions.
		/// </summary>
		All = AddPage | DeletePage | DuplicatePage | InsertPage | RearrangePage,
		/// <summary>
		/// Adding a page.
		/// </summary>
		AddPage = 0x0001,
		/// <summary>
		/// Deleting a page.
		/// </summary>
		DeletePage = 0x0002,
		/// <summary>
		/// Duplicating a page.
		/// </summary>
		DuplicatePage = 0x0004,
		/// <summary>
		/// Inserting a page.
		/// </summary>
		InsertPage = 0x0008,
		/// <summary>
		/// Rearranging pages.
		/// </summary>
		RearrangePage = 0x0010
	}
}
