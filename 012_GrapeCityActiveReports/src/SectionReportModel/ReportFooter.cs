using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;


using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Footer of the report
	/// </summary>
	[Internal.DescriptionKey("Desc_ReportFooter")]
	public class ReportFooter : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportFooter"/> class.
		/// </summary>
		public ReportFooter():
			base(Document.Section.SectionType.ReportFooter)
		{
			// Goes through the Height setter, so any handling the base setter does also runs for
			// the initial value.
			Height = SectionCollection.DEFAULT_REPORTHF_HEIGHT;
		}

		/// <summary>
		/// Gets or sets a value indicating how the report starts a new page with respect to this section.
		/// </summary>
		/// <value></value>
		[ System.ComponentModel.DefaultValue(NewPage.None), 
		Internal.DescriptionKey("Desc_ReportFooter_NewPage"),
		System.ComponentModel.Category("Data") ]
		public NewPage NewPage
		{
			get { return m_newPage; }
			set { m_newPage = value; }
		}
	
		/// <summary>
		/// Specifies whether this section prints at the bottom of the page
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_ReportFooter_PrintAtBottom"),
		System.ComponentModel.Category("Behavior") ]
		public bool PrintAtBottom
		{
			// Stored on the section only; this class does not read it when laying out.
			get { return m_bPrintAtBottom ; }
			set { m_bPrintAtBottom = value; }
		}
	
		/// <summary>
		/// Specifies whether to print this section with the detail section
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_ReportFooter_KeepTogether"),
		System.ComponentModel.Category("Behavior") ]
		public bool KeepTogether
		{
			// Stored on the section only; this class does not read it when laying out.
			get { return m_bKeepTogether; }
			set { m_bKeepTogether = value; }
		}

		/// <summary>
		/// gets or sets the height of this section
		/// </summary>
		[Internal.DescriptionKey("Desc_Section_Height")]
		[Category("Layout")]
		[Internal.LocalizedDefaultValue("DefaultReportHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			// Hides the base property only to give the designer a localized header/footer default;
			// storage stays in the base.
			get => base.Height;
			set => base.Height = value;
		}
	}
}
