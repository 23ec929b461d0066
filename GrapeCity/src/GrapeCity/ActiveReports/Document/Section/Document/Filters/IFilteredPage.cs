#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters;

/// <summary>
/// Read-only view of one page: canvas items, fonts, bookmarks, margins, dimensions and evaluation
/// data. Every member is get-only.
/// </summary>
public interface IFilteredPage
{
	Guid PageIdentifier { get; }

	IList<CanvasItem> CanvasItems { get; }

	GrapeCity.ActiveReports.Core.Document.FontsCollection Fonts { get; }

	RectangleF EvaluationBounds { get; }

	string[] EvaluationMessage { get; }

	bool IsEval { get; }

	/// <summary>
	/// Non-generic IList, so entries come back as object.
	/// </summary>
	IList Bookmarks { get; }

	Margins Margins { get; }

	float Width { get; }

	float Height { get; }

	Units Units { get; }

	PageOrientation Orientation { get; }

	SizeF Size { get; }

	/// <summary>
	/// Draws the page's canvas items through the renderer (the web viewer's page export).
	/// </summary>
	void Render(CanvasItemRenderer canvasItemRenderer);

	/// <summary>
	/// The object that rendering of this page locks on (the page itself).
	/// </summary>
	object SyncObj { get; }
}
