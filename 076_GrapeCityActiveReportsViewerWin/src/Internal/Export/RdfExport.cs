using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Document.Section;
using Microsoft.Win32;
namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	/// Common base class for RDF exports.
	/// </summary>
	internal abstract class RdfExport : Export
	{
		private readonly RdfOptions _options;

		protected RdfExport(RdfOptions options)
			: base(ExportType.Rdf)
		{
			// Always enabled here; a derived class can turn this off when its renderer fails to
			// load.
			Enabled = true;
			DisplayName = ExportResources.SectionArDisplayName;
			_options = options;
		}

		/// <summary>
		/// RDF always writes a single file, at the path chosen in the dialog.
		/// </summary>
		public override bool IsOneFileExport
		{
			get { return true; }
		}

		/// <summary>
		/// Null means no option properties are hidden.
		/// </summary>
		public override IList<string> FilteredProperties
		{
			get { return null; }
		}

		public override string Filter
		{
			get { return ExportResources.RdfFilter; }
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
		/// RdfFormat and SaveOptions are read from the same options object shown to the user, so
		/// edits in the options grid reach the save call.
		/// </summary>
		protected RdfFormat RdfFormat
		{
			get { return _options.RdfFormat; }
		}

		protected SaveOptions SaveOptions
		{
			get { return _options.SaveOptions; }
		}

		/// <summary>
		/// Specifies options for RDF-file saving
		/// </summary>
		protected class RdfOptions
		{
			/// <summary>
			/// Constructor for RdfOptions class
			/// </summary>
			/// <remarks>Initialize the RdfFormat with ARNet</remarks>
			public RdfOptions()
			{
				// The constructor sets ARNet to match the DefaultValue attribute, so
				// the grid shows the starting value as the default rather than as a change.
				RdfFormat = RdfFormat.ARNet;
			}

			/// <summary>
			/// Gets or sets the format of the output RDF.
			/// See also <see cref="RdfFormat">Rdf Format Enumeration</see>
			/// </summary>
			[LocalizedDescription("RdfFormat_Desc")]
			[DefaultValue(RdfFormat.ARNet)]
			public RdfFormat RdfFormat { get; set; }

			/// <summary>
			/// Gets or sets document save options.
			/// See also <see cref="SaveOptions">Save Options Enumeration</see>
			/// </summary>
			[LocalizedDescription("SaveOptions_Desc")]
			[ExportDisplayNameRes("SaveOptions_Name")]
			[DefaultValue(SaveOptions.Normal)]
			public SaveOptions SaveOptions { get; set; }
		}
	}
}
