/*
 * Disposable set of laid-out pages, both enumerable and indexed with a page count, plus metadata,
 * the master report and an evaluation message.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutTree : IDisposable
	{
		IEnumerable<ILayoutPage> Pages { get; }

		IMetadataDictionary MetadataDictionary { get; }

		IReport MasterReport { get; }

		ILayoutPage this[int index] { get; }

		int PageCount { get; }

		string EvaluationMessage { get; }
	}
}
