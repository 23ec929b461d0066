using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;


using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a group footer in the report 
	/// </summary>
	public class GroupFooter : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupFooter"/> class.
		/// </summary>
		public GroupFooter():
			base(Document.Section.SectionType.GroupFooter)
		{
			// Writes the field directly, bypassing the base Height setter, like GroupHeader.
			m_height = SectionCollection.DEFAULT_GROUPHF_HEIGHT;
		}

		/// <summary>
		/// Gets or sets a value indicating how the group footer starts a new page with respect to the section.
		/// </summary>
		/// <value></value>
		[ System.ComponentModel.DefaultValue(NewPage.None), 
		Internal.DescriptionKey("Desc_GroupFooter_NewPage"),
		System.ComponentModel.Category("Behavior") ]
		public NewPage NewPage
		{
			// Listed under Behavior in the designer, while the same option on GroupHeader and
			// Detail is under Data.
			get { return m_newPage; }
			set { m_newPage = value; }
		}
	
		/// <summary>
		/// Specifies how the report starts a new column with respect to this section
		/// </summary>
		[ System.ComponentModel.DefaultValue(NewColumn.None), 
		Internal.DescriptionKey("Desc_GroupFooter_NewColumn"),
		System.ComponentModel.Category("Behavior") ]
		public NewColumn NewColumn
		{
			// Listed under Behavior in the designer, while the same option on GroupHeader and
			// Detail is under Data.
			get { return m_newColumn; }
			set { m_newColumn = value; }
		}
	
		/// <summary>
		/// Specifies whether the report prints this section at the bottom of the page
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_GroupFooter_PrintAtBottom"),
		System.ComponentModel.Category("Behavior") ]
		public bool PrintAtBottom
		{
			get { return m_bPrintAtBottom; }
			set { m_bPrintAtBottom = value; }
		}
	
		/// <summary>
		/// Specifies the section's behavior in relation to the different column layout options.
		/// </summary>
		[ System.ComponentModel.DefaultValue(true), 
		Internal.DescriptionKey("Desc_GroupFooter_ColumnLayout"),
		System.ComponentModel.Category("Behavior") ]
		public bool ColumnLayout
		{
			// Defaults to true, so the footer follows the column layout unless turned off.
			get { return m_bColumnLayout; }
			set { m_bColumnLayout = value; }
		}
	
		/// <summary>
		/// Specifies whether to print this section with the detail section
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_GroupFooter_KeepTogether"),
		System.ComponentModel.Category("Behavior") ]
		public bool KeepTogether
		{
			get { return m_bKeepTogether; }
			set { m_bKeepTogether = value; }
		}

		/// <summary>
		/// gets or sets the height of this section
		/// </summary>
		[Internal.DescriptionKey("Desc_Section_Height")]
		[Category("Layout")]
		[Internal.LocalizedDefaultValue("DefaultGroupHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			// Hides the base property only to attach the group header/footer localized default;
			// storage stays in the base.
			get => base.Height;
			set => base.Height = value;
		}
	}
}
