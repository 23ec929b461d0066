namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.IO;
	using System.Windows.Forms;
	using ActiveReports.Document;
	using GrapeCity.ActiveReports.Export;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

	/// <summary>
	/// Export operations for a viewer; CanExport should be checked before Document is used.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IExportViewer
	{
		/// <summary>
		/// Exports the report to a file.
		/// </summary>
		/// <param name="export">Export instance.</param>
		/// <param name="file"><see cref="FileInfo"/> that will be used to export to.</param>
		void Export(IDocumentExport export, FileInfo file);

		/// <summary>
		/// Exports the report to a <see cref="FileStream"/>.
		/// </summary>
		/// <param name="export">Export instance.</param>
		/// <param name="stream"><see cref="FileStream"/> that will be used to export to.</param>
		void Export(IDocumentExport export, FileStream stream);

		/// <summary>
		/// Render document using <see cref="IRenderingExtension"/> and single <see cref="FileStreamProvider"/> .
		/// </summary>
		/// <param name="export">Rendering instance.</param>
		/// <param name="streamProvider">IO provide output.</param>
		/// <param name="settings">The settings.</param>
		void Render(IRenderingExtension export, StreamProvider streamProvider, NameValueCollection settings);

		/// <summary>
		/// Gets the document to export.
		/// </summary>
		SectionDocument Document { get; }

		/// <summary>
		/// Gets a value that determines whether the viewer is able 
		/// to provide a document to be exported.
		/// </summary>
		bool CanExport { get; }

		/// <summary>
		/// Gets a window to use as a modal dialog owner for a dialog window that the export uses.
		/// </summary>
		IWin32Window Owner { get; }

		/// <summary>
		/// Handles errors that occured during export.
		/// </summary>
		/// <param name="exception">An exception that represents the error.</param>
		void HandleError(Exception exception);
	}
}
