using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;

using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Header of the report
	/// </summary>
	[Internal.DescriptionKey("Desc_ReportHeader")]
	public class ReportHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportHeader"/> class.
		/// </summary>
		public ReportHeader():
			base(Document.Section.SectionType.ReportHeader)
		{
			// Sets the height through the property so the base setter applies, unlike group
			// sections, which write the field directly.
			Height = SectionCollection.DEFAULT_REPORTHF_HEIGHT;
		}

		/// <summary>
		/// Gets or sets a value indicating how the report starts a new page with respect to this section.
		/// </summary>
		/// <value></value>
		[ System.ComponentModel.DefaultValue(NewPage.None), 
		Internal.DescriptionKey("Desc_ReportHeader_NewPage"),
		System.ComponentModel.Category("Data") ]
		public NewPage NewPage{get => m_newPage;
	set => m_newPage = value;}

		/// <summary>
		/// gets or sets the height of this section
		/// </summary>
		[Internal.DescriptionKey("Desc_Section_Height")]
		[Category("Layout")]
		[Internal.LocalizedDefaultValue("DefaultReportHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			// Hides the base property only to attach the designer category and a localized
			// default; reads and writes still go to the base.
			get => base.Height;
			set => base.Height = value;
		}
	}
}
