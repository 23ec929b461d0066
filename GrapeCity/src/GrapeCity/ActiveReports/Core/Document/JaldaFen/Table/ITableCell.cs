/*
 * Disposable table cell contract exposing attributes, tag name, read-only bounds, visibility,
 * property-change notification and cloning.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ITableCell : IDisposable
	{
		TableCellAttributes Attributes { get; set; }

		string TagName { get; }

		[Browsable(false)]
		event PropertyChangedEventHandler PropertyChanged;

		RectangleF Bounds { get; }
		bool Visible { get; set; }

		ITableCell Clone();
	}
}
