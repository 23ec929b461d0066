/*
 * Exports a page report to RDF in two steps: it renders through an RDF rendering extension into
 * memory, then loads that result as a section document. It saves that document with the format and
 * save options held by the base class. The extension is loaded once in the constructor, and any
 * failure there leaves Enabled false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
#pragma warning disable 1591
	internal class PageToRdfExport : RdfExport
	{
		readonly GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension _export;

		public PageToRdfExport()
			: base(new PageRdfOptions())
		{
			try
			{
				// Tries a partial-name load first, then the full name from AssemblyNames2; GetType
				// with throwOnError true sends a missing type to the catch.
				Assembly assembly = Assembly.LoadWithPartialName("SOLDENIX.ActiveReports.Export.Rdf");
				if (assembly == null)
					assembly = Assembly.Load(GrapeCity.ActiveReports.Viewer.Win.Internal.AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf"));

				Type renderingExtensionType = assembly.GetType("GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension", true, true);
				_export = (GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(renderingExtensionType);

				Enabled = _export != null;
			}
			catch
			{
				Enabled = false;
			}
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			var ms = new MemoryStream();
			var settings = new System.Collections.Specialized.NameValueCollection();
			// Only the Pagination option is passed to the renderer, as its bool text.
			settings.Add("Pagination", ((PageRdfOptions)ExportOptions).Pagination.ToString());
			viewer.Render(_export, new SingleStreamStreamProvider(ms), settings);

			using (var exportDocument = new SectionDocument())
			{
				// Rewinds the buffer the renderer just filled, so Load reads from its start.
				ms.Position = 0;
				exportDocument.Load(ms);
				exportDocument.Save(fileName, RdfFormat, SaveOptions);
			}
		}

		private class PageRdfOptions : RdfOptions
		{
			public PageRdfOptions()
			{
				// Pagination starts true and is hidden from property grids by Browsable(false).
				Pagination = true;
			}

			[DefaultValue(true), Browsable(false)]
			public bool Pagination { get; set; }
		}
	}
#pragma warning restore 1591
}
