/*
 * Declares what export code needs from a viewer: the SectionDocument, whether exporting is
 * allowed, an owner window and error handling. It also offers two export paths.
 */
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	public interface IExportViewer
	{
		void Export( IDocumentExport export, FileInfo file);
		void Export ( IDocumentExport export, FileStream stream );
		/// <summary>
		/// Unlike Export, this path takes a rendering extension, writes through a StreamProvider
		/// and reads options from a name-value collection.
		/// </summary>
		void Render ( IRenderingExtension export, StreamProvider streamProvider, NameValueCollection settings );
		SectionDocument Document { get; }
		bool CanExport { get; }
		IWin32Window Owner { get; }
		void HandleError ( System.Exception exception );
	}
}
