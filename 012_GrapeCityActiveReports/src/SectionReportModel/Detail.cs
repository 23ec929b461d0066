using System;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Resources;

using GrapeCity.ActiveReports.Document;


using MivoVia;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents the unit of repetition for a data provider. 
	/// The sections of a report are virtual containers that contain report controls.
	/// </summary>
	[Internal.DescriptionKey("Desc_Detail")]
	public class Detail : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Detail"/> class.
		/// </summary>
		public Detail():
			base(Document.Section.SectionType.Detail)
		{
		}

		/// <summary>
		/// Specifies whether report keep the section together on a page
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_Detail_KeepTogether"),
		System.ComponentModel.Category("Behavior") ]
		public bool KeepTogether
		{
			get { return m_bKeepTogether; }
			set { m_bKeepTogether = value; }
		}
	
		/// <summary>
		/// Specifies whether the report repeats this section if a page break occurs within the section
		/// </summary>
		[ System.ComponentModel.DefaultValue(false), 
		Internal.DescriptionKey("Desc_Detail_RepeatToFill"),
		System.ComponentModel.Category("Behavior") ]
		public bool RepeatToFill
		{
			// Backed by an inherited internal member rather than a field, so the base type reads
			// the same value.
			get { return RepeatToFillInternal; }
			set { RepeatToFillInternal = value; }
		}

		/// <summary>
		/// Specifies how the report starts a new page with respect to the section
		/// </summary>
		[ System.ComponentModel.DefaultValue(NewPage.None), 
		Internal.DescriptionKey("Desc_Detail_NewPage"),
		System.ComponentModel.Category("Data") ]
		public NewPage NewPage
		{
			get { return m_newPage; }
			set { m_newPage = value; }
		}
	
		/// <summary>
		/// Specifies how the report starts a new column with respect to the section
		/// </summary>
		[ System.ComponentModel.DefaultValue(NewColumn.None), 
		Internal.DescriptionKey("Desc_Detail_NewColumn"),
		System.ComponentModel.Category("Data") ]
		public NewColumn NewColumn
		{
			get { return m_newColumn; }
			set { m_newColumn = value; }
		}

		/// <summary>
		/// Gets/Sets how many columns the layout spans.
		/// </summary>
		[ System.ComponentModel.DefaultValue(1), 
		Internal.DescriptionKey("Desc_Detail_ColumnCount"),
		System.ComponentModel.Category("Data") ]
		public int ColumnCount
		{
			get { return m_columnCount; }
			set
			{
				// Zero or negative counts throw, so the minimum is one column; the designer
				// default is 1.
				if( value < 1 ) 
				{
					throw new System.ArgumentOutOfRangeException(Resources.SectionException4);
				}
				// Assigning the current value leaves the field untouched.
				if( m_columnCount != value )
				{
					m_columnCount = value;
				}
			}
		}

		/// <summary>
		/// Gets/Sets the layout direction of the column.
		/// </summary>
		[ System.ComponentModel.DefaultValue(ColumnDirection.DownAcross), 
		Internal.DescriptionKey("Desc_Detail_ColumnDirection"),
		System.ComponentModel.Category("Behavior") ]
		public ColumnDirection ColumnDirection
		{
			get { return m_colDirection; }
			set { m_colDirection = value; }
		}

		/// <summary>
		/// Gets/Sets column spacing value of columnar portion of the report.
		/// </summary>
		[ System.ComponentModel.DefaultValue(0f), 
		Internal.DescriptionKey("Desc_Detail_ColumnSpacing"),
		System.ComponentModel.Category("Data") ]
		public float ColumnSpacing
		{
			get { return m_columnSpacing; }
			set 
			{ 
				// Negative spacing is clamped to 0 instead of throwing, unlike ColumnCount; for
				// example -5 becomes 0.
				if( value < 0 ) 
					m_columnSpacing = 0;
				else
					m_columnSpacing = value;
			}
		}
	}
}
