/*
 * Document view that exposes its filtered pages as a sequence, along with a page count.
 */
#nullable disable
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters;

public interface IFilteredDocument
{
	IEnumerable<IFilteredPage> Pages { get; }

	int PagesCount { get; }
}
