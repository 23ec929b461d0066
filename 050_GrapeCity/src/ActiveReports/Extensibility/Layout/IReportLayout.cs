/*
 * Disposable page source; unlike Pages, PagesLimited takes a limit, and metadata and an evaluation
 * message are exposed too.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IReportLayout : IDisposable
	{
		IEnumerable<ILayoutPage> Pages { get; }

		IEnumerable<ILayoutPage> PagesLimited(int limit);

		IMetadataDictionary MetadataDictionary { get; }

		string EvaluationMessage { get; }
	}
}
