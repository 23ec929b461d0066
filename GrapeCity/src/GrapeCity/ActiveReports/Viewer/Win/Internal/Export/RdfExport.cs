/*
 * Shared base for RDF exports. It reports one .rdf output file, the RDF filter and no filtered
 * properties, and holds an options object that subclasses read through RdfFormat and SaveOptions
 * when saving. ExportOptions returns that same object, so values edited through it are the ones
 * used at save time.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
#pragma warning disable 1591
	internal abstract class RdfExport : Export
	{
		readonly RdfOptions _options;

		protected RdfExport(RdfOptions settings) : base(ExportType.Rdf)
		{
			Enabled = true;
			DisplayName = ExportResources.GetResource("SectionArDisplayName");
			// Subclasses may pass a derived options type, as the page export does to add
			// Pagination.
			_options = settings;
		}

		public override bool IsOneFileExport
		{
			get { return true; }
		}

		public override IList<string> FilteredProperties
		{
			get { return null; }
		}

		public override string Filter
		{
			get { return ExportResources.GetResource("RdfFilter"); }
		}

		public override string Extension
		{
			get { return ".rdf"; }
		}

		public override object ExportOptions
		{
			get { return _options; }
		}

		protected RdfFormat RdfFormat
		{
			get { return _options.RdfFormat; }
		}

		protected SaveOptions SaveOptions
		{
			get { return _options.SaveOptions; }
		}

		protected class RdfOptions
		{
			public RdfOptions()
			{
				// RdfFormat starts as ARNet, matching its DefaultValue attribute.
				RdfFormat = RdfFormat.ARNet;
			}

			[ExportDescriptionRes("RdfFormat_Desc"), DefaultValue(RdfFormat.ARNet)]
			public RdfFormat RdfFormat { get; set; }

			[DefaultValue(SaveOptions.Normal)]
			public SaveOptions SaveOptions { get; set; }
		}
	}
#pragma warning restore 1591
}
