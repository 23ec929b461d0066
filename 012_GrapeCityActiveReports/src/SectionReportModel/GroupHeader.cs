using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;


using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a group header in the report 
	/// </summary>
	[Internal.DescriptionKey("Desc_GroupHeader")]
	public class GroupHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupHeader"/> class.
		/// </summary>
		public GroupHeader():
			base(Document.Section.SectionType.GroupHeader)
		{
			// Writes the field directly, which skips whatever the base Height setter does, unlike
			// report and page sections.
			m_height = SectionCollection.DEFAULT_GROUPHF_HEIGHT;
		}

		/// <summary>
		/// Gets or sets a value indicating how the group header starts a new page with respect to the section.
		/// </summary>
		/// <value></value>
		[ System.ComponentModel.DefaultValue(NewPage.None), 
		Internal.DescriptionKey("Desc_GroupHeader_NewPage"),
		System.ComponentModel.Category("Data") ]
		public NewPage NewPage
		{
			get { return m_newPage; }
			set { m_newPage = value; }
		}
	
		/// <summary>
		/// Specifies how much of this group should be kept together on a page
		/// </summary>
		[ System.ComponentModel.DefaultValue(typeof(GroupKeepTogether), "None"), 
		Internal.DescriptionKey("Desc_GroupHeader_GroupKeepTogether"),
		System.ComponentModel.Category("Behavior") ]
		public GroupKeepTogether GroupKeepTogether
		{
			// How much of the group stays together is set here; ColumnGroupKeepTogether covers the
			// multi-column case on its own.
			get { return m_grpKeepTogether; }
			set { m_grpKeepTogether = value; }
		}
	
		/// <summary>
		/// Indicates whether the current <see cref="GroupHeader"/> section should be kept together with its children
		/// when printed in the multiple columns layout.
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_GroupHeader_ColumnGroupKeepTogether"),
		System.ComponentModel.Category("Behavior") ]
		public bool ColumnGroupKeepTogether
		{
			// Only matters when the report lays out in more than one column.
			get { return m_columnGrpKeepTogether; }
			set { m_columnGrpKeepTogether = value; }
		}
	
		/// <summary>
		/// Specifies how the group starts a new column with respect to this section
		/// </summary>
		[ System.ComponentModel.DefaultValue(NewColumn.None), 
		Internal.DescriptionKey("Desc_GroupHeader_NewColumn"),
		System.ComponentModel.Category("Data") ]
		public NewColumn NewColumn
		{
			get { return m_newColumn; }
			set { m_newColumn = value; }
		}

		/// <summary>
		/// Specifies whether the report repeats this section if a page brake occurs within this section
		/// </summary>
		[ System.ComponentModel.DefaultValue(typeof(RepeatStyle), "None"), 
		Internal.DescriptionKey("Desc_GroupHeader_RepeatStyle"),
		System.ComponentModel.Category("Behavior") ]
		public RepeatStyle RepeatStyle
		{
			// RepeatStyle is the setting; IsRepeating is runtime state with no setter here.
			get { return m_repeatStyle; }
			set { m_repeatStyle = value; }
		}

		/// <summary>
		/// Returns true when the group header is repeating
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsRepeating
		{
			 // Read-only for callers and hidden from the designer; the flag is written elsewhere
			 // in the section model.
			 get { return m_bIsRepeating ; }
		}

		/// <summary>
		/// Get/Set Group Field name of GroupHeader Section in SectionReport.
		/// </summary>
		[System.ComponentModel.DefaultValue(null),
		System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ReportFieldNameConverter)), 
		Internal.DescriptionKey("Desc_GroupHeader_DataField"),
		System.ComponentModel.Category("Data")]
		public string DataField
		{
			// Null by default; the type converter offers the report's field names in the designer.
			get { return m_dataField; }
			set { m_dataField = value; }
		}
	
		/// <summary>
		/// Specifies whether to underlay or overlay the following page with respect to this section
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_GroupHeader_UnderlayNext"),
		System.ComponentModel.Category("Behavior") ]
		public bool UnderlayNext
		{
			get { return m_bUnderlayNext; }
			set { m_bUnderlayNext = value; }
		}
	
		/// <summary>
		/// Specifies the section's behavior in relation to the different column layout options.
		/// </summary>
		[ System.ComponentModel.DefaultValue(true), 
		Internal.DescriptionKey("Desc_GroupHeader_ColumnLayout"),
		System.ComponentModel.Category("Behavior") ]
		public bool ColumnLayout
		{
			// Defaults to true, unlike the other boolean options here, so the section follows the
			// column layout unless turned off.
			get { return m_bColumnLayout; }
			set { m_bColumnLayout = value; }
		}
	
		/// <summary>
		/// Specifies whether to print this section with the detail section
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_GroupHeader_KeepTogether"),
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
