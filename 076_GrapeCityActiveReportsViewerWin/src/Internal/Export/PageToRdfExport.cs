/*
 * Exports a page report to RDF. It first renders with the RDF rendering extension into memory,
 * then loads that output as a section document and saves it with the RDF format and save options
 * held by the base class.
 */
using System.ComponentModel;
using System.Reflection;
using System;
using System.Collections.Specialized;
using System.IO;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	/// Page report export to RDF.
	/// </summary>
	internal class PageToRdfExport : RdfExport
	{
		private readonly IRenderingExtension _export;

		public PageToRdfExport()
			: base(new PageRdfOptions())
		{
			try
			{
				// Any failure to load the assembly or create the type disables the export instead
				// of throwing.
				Type t = Assembly.Load(AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf")).GetType("GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension", true, true);
				_export = (IRenderingExtension)Activator.CreateInstance(t);
				Enabled = _export != null;
			}
			catch
			{
				Enabled = false;
			}
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			MemoryStream ms = new MemoryStream();
			NameValueCollection settings = new NameValueCollection();
			// Pagination is the only setting passed to the renderer.
			settings.Add("Pagination", ((PageRdfOptions)ExportOptions).Pagination.ToString());
			viewer.Render(_export, new SingleStreamStreamProvider(ms), settings);
			using (var doc = new GrapeCity.ActiveReports.Document.SectionDocument())
			{
				// The stream is rewound so that Load reads the rendered output from its start.
				ms.Position = 0;
				doc.Load(ms);
				doc.Save(fileName, RdfFormat, SaveOptions);
			}
		}

		private class PageRdfOptions : RdfOptions
		{
			public PageRdfOptions()
			{
				Pagination = true;
			}

			/// <summary>
			/// Browsable(false) hides Pagination from the options grid, so the constructor's value
			/// of true is what DoExport sends.
			/// </summary>
			[DefaultValue(true)]
			[Browsable(false)]
			public bool Pagination { get; set; }
		}
	}
}
