using System.Collections.Generic;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>Walks a page's canvas items and can look at the next one without moving.</summary>
	internal interface IPeekableCanvasItemEnumerator : IEnumerator<CanvasItem>
	{
		/// <summary>The item after the current one, or null at the end.</summary>
		CanvasItem Peek();
	}
}
