/*
 * Shared base for RDF exports. It fixes a single ".rdf" output, the display name and the filter,
 * and holds an options object. That object is shown to the user as ExportOptions, and subclasses
 * read its RdfFormat and SaveOptions when they save.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal abstract class RdfExport : Export
	{
		/// <summary>
		/// Options start with RdfFormat ARNet; the DefaultValue attributes keep the property grid's
		/// defaults in line with this.
		/// </summary>
		protected class RdfOptions
		{
			public RdfOptions()
			{
				RdfFormat = RdfFormat.ARNet;
			}

			[ExportDescriptionRes("RdfFormat_Desc"), DefaultValue(RdfFormat.ARNet)]
			public RdfFormat RdfFormat { get; set; }

			[ExportDescriptionRes("SaveOptions_Desc"), ExportDisplayNameRes("SaveOptions_Name"), DefaultValue(SaveOptions.Normal)]
			public SaveOptions SaveOptions { get; set; }
		}

		private readonly RdfOptions _options;

		protected RdfExport(RdfOptions options)
			: base(ExportType.Rdf)
		{
			// Always enabled here; a subclass may clear Enabled afterwards, for example when its
			// extension cannot be loaded.
			Enabled = true;
			DisplayName = ExportResources.GetResource("SectionArDisplayName");
			_options = options;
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

		/// <summary>
		/// Used by subclasses to pass the user's choices to Save.
		/// </summary>
		protected RdfFormat RdfFormat
		{
			get
			{
				return _options.RdfFormat;
			}
		}

		protected SaveOptions SaveOptions
		{
			get
			{
				return _options.SaveOptions;
			}
		}
	}
}
