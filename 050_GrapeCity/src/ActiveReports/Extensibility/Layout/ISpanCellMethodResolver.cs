/*
 * Exposes a span-cell resolve method; marked obsolete, like that enum.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface ISpanCellMethodResolver
	{
		SpanCellResolveMethod SpanResolveMethod { get; }
	}
}
