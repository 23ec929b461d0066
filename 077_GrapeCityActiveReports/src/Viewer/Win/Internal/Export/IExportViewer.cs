using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	/// Public, but hidden from IntelliSense by EditorBrowsable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IExportViewer
	{
		/// <summary>
		/// One overload targets a file given by FileInfo, the other an already open FileStream.
		/// </summary>
		void Export(IDocumentExport export, FileInfo file);
		void Export(IDocumentExport export, FileStream stream);
		/// <summary>
		/// Unlike Export, takes a rendering extension, a StreamProvider and name-value settings.
		/// </summary>
		void Render(IRenderingExtension export, StreamProvider streamProvider, NameValueCollection settings);
		SectionDocument Document { get; }
		bool CanExport { get; }
		IWin32Window Owner { get; }
		void HandleError(Exception exception);
	}
}
