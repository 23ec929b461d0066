using System;
using System.Collections.Specialized;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Renders a processed report into the streams of a stream provider (the export and viewer extensions implement it;
	/// PageDocument.Render hands it the report). Written from its callers and implementers.
	/// </summary>
	public interface IRenderingExtension
	{
		void Render(IReport report, StreamProvider streams);

		void Render(IReport report, StreamProvider streams, NameValueCollection settings);

		void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel);
	}

	/// <summary>
	/// A rendering extension that reports each page it has rendered (PageDocument.Render passes its progress on).
	/// </summary>
	public interface ITrackableRenderingExtension : IRenderingExtension
	{
		void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel, IProgress<GrapeCity.ActiveReports.Rendering.Export.ProgressInfo> progress);
	}
}
