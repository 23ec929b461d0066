using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;


using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Header for every page of the report
	/// </summary>
	[Internal.DescriptionKey("Desc_PageHeader")]
	public class PageHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageHeader"/> class.
		/// </summary>
		public PageHeader():
			base(Document.Section.SectionType.PageHeader)
		{
			// Goes through the Height setter so the base setter handles the initial value.
			Height = SectionCollection.DEFAULT_PAGEHF_HEIGHT;
		}

		/// <summary>
		/// gets or sets the height of this section
		/// </summary>
		[Internal.DescriptionKey("Desc_Section_Height")]
		[Category("Layout")]
		[Internal.LocalizedDefaultValue("DefaultPageHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			// Hides the base property only to give the designer the page header/footer localized
			// default.
			get => base.Height;
			set => base.Height = value;
		}
	}
}
