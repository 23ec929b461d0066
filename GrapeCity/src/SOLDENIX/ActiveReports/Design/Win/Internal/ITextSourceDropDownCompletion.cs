/*
 * Contracts for a drop-down completion list built from columns. The list carries a hint window and
 * an inline edit, optional tabs, filtering by a filter string, sorting and a drop-down count. Each
 * column has a name, font style, color and visibility, and each of these except the name has a
 * reset call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ICompletionList : ICompletionWindow, IControlSurface
	{
		void ClearColumns();
		ICompletionColumn AddColumn();
		ICompletionColumn InsertColumn(int index);
		void RemoveColumnAt(int index);
		void ResetDropDownCount();
		ICompletionHint CompletionHint { get; }
		ICompletionEdit CompletionEdit { get; }
		/// <summary>
		/// An array cannot grow, so columns are added and removed through ClearColumns, AddColumn,
		/// InsertColumn and RemoveColumnAt.
		/// </summary>
		ICompletionColumn[] Columns { get; }

		bool ShowTabs { get; set; }
		int DropDownCount { get; set; }
		bool Filtered { get; set; }
		string Filter { get; set; }
		bool Sorted { get; set; }
		event EventHandler SelectionChanged;
	}

	internal interface ICompletionColumn
	{
		void ResetFontStyle();
		void ResetForeColor();
		void ResetVisible();
		string Name { get; set; }
		FontStyle FontStyle { get; set; }
		Color ForeColor { get; set; }
		bool Visible { get; set; }
	}
}
