/*
 * Defines the report, group and page header and footer bands and the detail band as subclasses of
 * Section. Each constructor passes its own section type to the base constructor and, except in
 * Detail, seeds a default height. Every property reads and writes a field inherited from Section,
 * adding only designer metadata: category, localized description and a default value that
 * designers compare against to decide whether a value has changed. Only Detail checks input:
 * ColumnCount rejects values below 1 and ColumnSpacing clamps negatives to zero.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Report header band. Its constructor assigns the shared report header/footer default through
	/// the redeclared Height property, which forwards to base.Height, so the base setter runs for
	/// the initial value too.
	/// </summary>
	[LocalizedDescription("Desc_ReportHeader")]
	public class ReportHeader : Section
	{
		public ReportHeader():base(Document.Section.SectionType.ReportHeader)
		{
			this.Height = SectionCollection.DEFAULT_REPORTHF_HEIGHT;
		}

		/// <summary>
		/// The default is given as a type plus member name, which resolves to NewPage.None. If the
		/// inherited field started with any other value, designers would show the untouched
		/// property as changed.
		/// </summary>
		[DefaultValue(typeof(NewPage),"None"),LocalizedDescription("Desc_ReportHeader_NewPage")]
		[Category("Data")]
		public NewPage NewPage
		{
			get
			{
				return this.m_newPage;
			}
			set
			{
				this.m_newPage = value;
			}
		}
		/// <summary>
		/// Hides base Height only to attach this band's resource-backed default. Both accessors
		/// forward to base.Height, so reads and writes behave exactly as on Section.
		/// </summary>
		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultReportHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	/// <summary>
	/// Report footer band, with the same default height as the header. It also exposes
	/// PrintAtBottom and KeepTogether, which the header does not.
	/// </summary>
	[LocalizedDescription("Desc_ReportFooter")]
	public class ReportFooter : Section
	{
		public ReportFooter():base(Document.Section.SectionType.ReportFooter)
		{
			this.Height = SectionCollection.DEFAULT_REPORTHF_HEIGHT;
		}

		[DefaultValue(typeof(NewPage),"None"),LocalizedDescription("Desc_ReportFooter_NewPage")]
		[Category("Data")]
		public NewPage NewPage
		{
			get
			{
				return this.m_newPage;
			}
			set
			{
				this.m_newPage = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_ReportFooter_PrintAtBottom")]
		[Category("Behavior")]
		public bool PrintAtBottom
		{
			get
			{
				return this.m_bPrintAtBottom;
			}
			set
			{
				this.m_bPrintAtBottom = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_ReportFooter_KeepTogether")]
		[Category("Behavior")]
		public bool KeepTogether
		{
			get
			{
				return this.m_bKeepTogether;
			}
			set
			{
				this.m_bKeepTogether = value;
			}
		}
		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultReportHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	/// <summary>
	/// Group header band. Unlike the report and page bands, its constructor writes m_height
	/// directly instead of going through Height, so the base Height setter is not run for the
	/// initial group default.
	/// </summary>
	[LocalizedDescription("Desc_GroupHeader")]
	public class GroupHeader : Section
	{
		public GroupHeader():base(Document.Section.SectionType.GroupHeader)
		{
			this.m_height = SectionCollection.DEFAULT_GROUPHF_HEIGHT;
		}

		[DefaultValue(typeof(NewPage),"None"),LocalizedDescription("Desc_GroupHeader_NewPage")]
		[Category("Data")]
		public NewPage NewPage
		{
			get
			{
				return this.m_newPage;
			}
			set
			{
				this.m_newPage = value;
			}
		}
		/// <summary>
		/// This is an enum setting, distinct from the boolean KeepTogether further down. Both exist
		/// on the group header and are stored in separate inherited fields.
		/// </summary>
		[DefaultValue(typeof(GroupKeepTogether), "None"), LocalizedDescription("Desc_GroupHeader_GroupKeepTogether")]
		[Category("Behavior")]
		public GroupKeepTogether GroupKeepTogether
		{
			get
			{
				return this.m_grpKeepTogether;
			}
			set
			{
				this.m_grpKeepTogether = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_GroupHeader_ColumnGroupKeepTogether")]
		[Category("Behavior")]
		public bool ColumnGroupKeepTogether
		{
			get
			{
				return this.m_columnGrpKeepTogether;
			}
			set
			{
				this.m_columnGrpKeepTogether = value;
			}
		}

		[DefaultValue(typeof(NewColumn),"None"),LocalizedDescription("Desc_GroupHeader_NewColumn")]
		[Category("Data")]
		public NewColumn NewColumn
		{
			get
			{
				return this.m_newColumn;
			}
			set
			{
				this.m_newColumn = value;
			}
		}
		[DefaultValue(typeof(RepeatStyle),"None"),LocalizedDescription("Desc_GroupHeader_RepeatStyle")]
		[Category("Behavior")]
		public RepeatStyle RepeatStyle
		{
			get
			{
				return this.m_repeatStyle;
			}
			set
			{
				this.m_repeatStyle = value;
			}
		}
		/// <summary>
		/// Read-only and hidden from the property grid. It exposes the inherited m_bIsRepeating
		/// flag, which no band in this file ever sets.
		/// </summary>
		[Browsable(false)]
		public bool IsRepeating
		{
			get
			{
				return this.m_bIsRepeating;
			}
		}
		/// <summary>
		/// Edited in the designer through DataFieldConverter. The null default matches a field that
		/// was never assigned, so a null value is not shown as a change.
		/// </summary>
		[DefaultValue(null), LocalizedDescription("Desc_GroupHeader_DataField"), TypeConverter(typeof(DataFieldConverter))]
		[Category("Data")]
		public string DataField
		{
			get
			{
				return this.m_dataField;
			}
			set
			{
				this.m_dataField = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_GroupHeader_UnderlayNext")]
		[Category("Behavior")]
		public bool UnderlayNext
		{
			get
			{
				return this.m_bUnderlayNext;
			}
			set
			{
				this.m_bUnderlayNext = value;
			}
		}
		/// <summary>
		/// Unlike the other Behavior flags here, this one declares true as its default. The
		/// attribute only matches the real initial state if the inherited field also starts as
		/// true.
		/// </summary>
		[DefaultValue(true), LocalizedDescription("Desc_GroupHeader_ColumnLayout")]
		[Category("Behavior")]
		public bool ColumnLayout
		{
			get
			{
				return this.m_bColumnLayout;
			}
			set
			{
				this.m_bColumnLayout = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_GroupHeader_KeepTogether")]
		[Category("Behavior")]
		public bool KeepTogether
		{
			get
			{
				return this.m_bKeepTogether;
			}
			set
			{
				this.m_bKeepTogether = value;
			}
		}

		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultGroupHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	/// <summary>
	/// Group footer band. Like GroupHeader, its constructor seeds m_height directly rather than
	/// through the Height property.
	/// </summary>
	public class GroupFooter : Section
	{
		public GroupFooter():base(Document.Section.SectionType.GroupFooter)
		{
			this.m_height = SectionCollection.DEFAULT_GROUPHF_HEIGHT;
		}

		[DefaultValue(typeof(NewPage),"None"),LocalizedDescription("Desc_GroupFooter_NewPage")]
		[Category("Behavior")]
		public NewPage NewPage
		{
			get
			{
				return this.m_newPage;
			}
			set
			{
				this.m_newPage = value;
			}
		}
		[DefaultValue(typeof(NewColumn),"None"),LocalizedDescription("Desc_GroupFooter_NewColumn")]
		[Category("Behavior")]
		public NewColumn NewColumn
		{
			get
			{
				return this.m_newColumn;
			}
			set
			{
				this.m_newColumn = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_GroupFooter_PrintAtBottom")]
		[Category("Behavior")]
		public bool PrintAtBottom
		{
			get
			{
				return this.m_bPrintAtBottom;
			}
			set
			{
				this.m_bPrintAtBottom = value;
			}
		}
		[DefaultValue(true), LocalizedDescription("Desc_GroupFooter_ColumnLayout")]
		[Category("Behavior")]
		public bool ColumnLayout
		{
			get
			{
				return this.m_bColumnLayout;
			}
			set
			{
				this.m_bColumnLayout = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_GroupFooter_KeepTogether")]
		[Category("Behavior")]
		public bool KeepTogether
		{
			get
			{
				return this.m_bKeepTogether;
			}
			set
			{
				this.m_bKeepTogether = value;
			}
		}

		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultGroupHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	/// <summary>
	/// Page header band. It and PageFooter expose only Height, which each constructor sets to the
	/// shared page header/footer default.
	/// </summary>
	[LocalizedDescription("Desc_PageHeader")]
	public class PageHeader : Section
	{
		public PageHeader():base(Document.Section.SectionType.PageHeader)
		{
			this.Height = SectionCollection.DEFAULT_PAGEHF_HEIGHT;
		}

		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultPageHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	[LocalizedDescription("Desc_PageFooter")]
	public class PageFooter : Section
	{
		public PageFooter():base(Document.Section.SectionType.PageFooter)
		{
			this.Height = SectionCollection.DEFAULT_PAGEHF_HEIGHT;
		}

		[LocalizedDescription("Desc_Section_Height")]
		[Category("Layout"), ResourceDefaultValue("DefaultPageHeaderFooterHeight", typeof(float))]
		public new float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
	}

	/// <summary>
	/// Detail band. Its constructor sets no height, so it keeps whatever initial height Section
	/// gives it.
	/// </summary>
	[LocalizedDescription("Desc_Detail")]
	public class Detail : Section
	{
		public Detail():base(Document.Section.SectionType.Detail)
		{
		}

		[DefaultValue(false), LocalizedDescription("Desc_Detail_KeepTogether")]
		[Category("Behavior")]
		public bool KeepTogether
		{
			get
			{
				return this.m_bKeepTogether;
			}
			set
			{
				this.m_bKeepTogether = value;
			}
		}
		[DefaultValue(false), LocalizedDescription("Desc_Detail_RepeatToFill")]
		[Category("Behavior")]
		public bool RepeatToFill
		{
			get
			{
				return this._repeatToFill;
			}
			set
			{
				this._repeatToFill = value;
			}
		}
		[DefaultValue(typeof(NewPage),"None"),LocalizedDescription("Desc_Detail_NewPage")]
		[Category("Data")]
		public NewPage NewPage
		{
			get
			{
				return this.m_newPage;
			}
			set
			{
				this.m_newPage = value;
			}
		}
		[DefaultValue(typeof(NewColumn),"None"),LocalizedDescription("Desc_Detail_NewColumn")]
		[Category("Data")]
		public NewColumn NewColumn
		{
			get
			{
				return this.m_newColumn;
			}
			set
			{
				this.m_newColumn = value;
			}
		}
		/// <summary>
		/// A count of 1 is the declared default. Any value from 1 upward is accepted unchanged.
		/// </summary>
		[DefaultValue(1), LocalizedDescription("Desc_Detail_ColumnCount")]
		[Category("Data")]
		public int ColumnCount
		{
			get
			{
				return this.m_columnCount;
			}
			set
			{
				// Values below 1 throw instead of being corrected. For example, setting 0 raises
				// ArgumentOutOfRangeException before the assignment, so the previous count stays
				// in place.
				if(value < 1)
				{
					throw new System.ArgumentOutOfRangeException(Resources.SectionException4);
				}
				this.m_columnCount = value;
			}
		}
		/// <summary>
		/// The default is given by member name and resolves to ColumnDirection.DownAcross.
		/// </summary>
		[DefaultValue(typeof(ColumnDirection),"DownAcross"),LocalizedDescription("Desc_Detail_ColumnDirection")]
		[Category("Behavior")]
		public ColumnDirection ColumnDirection
		{
			get
			{
				return this.m_colDirection;
			}
			set
			{
				this.m_colDirection = value;
			}
		}
		[DefaultValue(0f), LocalizedDescription("Desc_Detail_ColumnSpacing")]
		[Category("Data")]
		public float ColumnSpacing
		{
			get
			{
				return this.m_columnSpacing;
			}
			set
			{
				// Negative spacing is clamped rather than rejected: setting -0.5 stores 0, the
				// declared default. The early return skips the normal assignment below.
				if(value<0)
				{
					this.m_columnSpacing = 0;
					return;
				}
				this.m_columnSpacing = value;
			}
		}
	}
}
