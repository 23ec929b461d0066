/*
 * Exports a page report to RDF. The RDF rendering extension renders into memory, the result is
 * reloaded as a SectionDocument, and that document is saved with the RdfFormat and SaveOptions
 * chosen in the options. If the extension cannot be loaded, the export is disabled.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class PageToRdfExport : RdfExport
	{
		/// <summary>
		/// Page to RDF export options.
		/// </summary>
		private class PageRdfOptions : RdfOptions
		{
			#region CTOR
			public PageRdfOptions()
			{
				Pagination = true;
			}
			#endregion

			#region Properties
			/// <summary>
			/// Hidden from the property grid; DoExport sends it to the extension as a string such
			/// as "True".
			/// </summary>
			[DefaultValue(true), Browsable(false)]
			public bool Pagination { get; set; }
			#endregion
		}
		private readonly IRenderingExtension _export;

		public PageToRdfExport()
			: base(new PageRdfOptions())
		{
			try
			{
				// Any load or type failure is caught and leaves the export disabled.
				Type type = Assembly.Load(AssemblyNameProvider.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf")).GetType("GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension", true, true);
				_export = Activator.CreateInstance(type) as IRenderingExtension;
				Enabled = _export != null;
			}
			catch
			{
				Enabled = false;
			}
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// The render output is kept in memory because it must be reloaded before the final
			// save.
			MemoryStream outputStream = new MemoryStream();

			NameValueCollection settings = new NameValueCollection();
			settings.Add("Pagination", ((PageRdfOptions)ExportOptions).Pagination.ToString());
			viewer.Render(_export, new SingleStreamStreamProvider(outputStream), settings);
			using (var doc = new SectionDocument())
			{
				// Rewinds the stream after rendering, so Load reads from the start.
				outputStream.Position = 0;
				doc.Load(outputStream);
				doc.Save(fileName, RdfFormat, SaveOptions);
			}
		}
	}
}
