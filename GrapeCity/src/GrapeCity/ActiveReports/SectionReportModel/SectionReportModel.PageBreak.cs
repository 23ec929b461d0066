/*
 * Provides a report control that marks a page break at its vertical position, with an Enabled flag
 * as its one setting. Its XML bounds keep only the top position, reading forces a fixed height,
 * and its horizontal position is pinned to zero. Its rendering, cutting, flex-size, quick-save and
 * identity members do nothing. In a designer, its width follows the report's print width whenever
 * its size changes.
 */
namespace GrapeCity.ActiveReports.SectionReportModel
{
/// <summary>
/// This class describes PageBreak control that keep PageBreak.
/// </summary>
[global::System.ComponentModel.DefaultProperty( "Enabled" )]
[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_PageBreak" )]
[global::System.ComponentModel.ToolboxItem( false )]
[global::System.Drawing.ToolboxBitmap( typeof( global::GrapeCity.ActiveReports.Resources ), "Resources.PageBreak.bmp" )]
[global::System.ComponentModel.Designer( "GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportPageBreakDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof( global::System.ComponentModel.Design.IDesigner ) )]
[global::GrapeCity.ActiveReports.Internal.LocalizedDisplayNameAttribute( "PageBreakDisplayName" )]
public sealed class PageBreak : global::GrapeCity.ActiveReports.SectionReportModel.ARControl,
								global::GrapeCity.ActiveReports.Internal.IRenderableItem
{
	#region Properties
	private bool m_bEnabled = true ;

	/// <summary>
	/// Gets or sets a value indicating whether a page break occurs above control.
	/// </summary>
	/// <value>true if the page break is enabled. The default is true.</value>
	[global::System.ComponentModel.DefaultValue( true )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_PageBreak_Enabled" )]
	[global::System.ComponentModel.Category( "Behavior" )]
	public bool Enabled
	{
		get
		{
			return m_bEnabled ;
		}
		set
		{
			m_bEnabled = value;
		}
	}
	#endregion // Properties

	#region Reading / Writing xml

	/// <summary>
	/// Writes location & size.
	/// </summary>
	protected override void WriteBounds( global::System.Xml.XmlElement controlNode )
	{
		// Only the vertical position matters: Top is scaled by 1440 and truncated, e.g. 0.5
		// becomes 720, while Left, Width and Height are always written as 0.
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "Top", ( int )( Location.Y * 1440d ) ) ;
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "Left", 0 ) ;
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "Width", 0 ) ;
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "Height", 0 ) ;
	}

	/// <summary>
	/// Reads location & size.
	/// </summary>
	protected override bool ReadBounds ( global::System.Xml.XmlNode controlNode )
	{
		if ( base.ReadBounds ( controlNode ) )
		{
			// Any height other than this exact constant resets the size to width 10 and that
			// height; a matching height leaves the width as read.
			if( Size.Height != 0.055555556f )
			{
				Size = new global::System.Drawing.SizeF( 10, 0.055555556f ) ;
			}
			return true ;
		}
		return false ;
	}

	/// <summary>
	/// Writes page break properties.
	/// </summary>
	protected override bool WriteXml( global::System.Xml.XmlElement controlNode )
	{
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr( controlNode, "Type", "AR.PageBreak" ) ;
		if( ! base.WriteXml( controlNode ) )
			return false ;

		// Enabled is written only when false, since ReadXml falls back to true when the attribute
		// is absent.
		if( ! ( m_bEnabled ) )
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteBoolAttr( controlNode, "Enabled", false ) ;

		return true ;
	}

	/// <summary>
	/// Reads page break properties.
	/// </summary>
	protected override bool ReadXml( global::System.Xml.XmlNode controlNode )
	{
		if( ! base.ReadXml( controlNode ) )
		{
			RaiseOnComponentChanged() ;
			return false ;
		}

		// The reset is needed because ReadBool changes the field only when the attribute is
		// present.
		m_bEnabled = true ;	// reset default value
		global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadBool ( controlNode, "Enabled", ref m_bEnabled ) ;

		RaiseOnComponentChanged() ;
		return true ;
	}
	#endregion // Reading / Writing xml
	#region Non browsable properties

	/// <summary>
	/// PageBreak size as SizeF.
	/// </summary>
	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	public override global::System.Drawing.SizeF Size
	{
		get
		{
			return base.Size ;
		}
		set
		{
			base.Size = value ;
		}
	}

	/// <summary>
	/// PageBreak location.
	/// </summary>
	public override global::System.Drawing.PointF Location
	{
		get
		{
			return base.Location ;
		}
		set
		{
			// A page break always starts at the left edge; any requested X is replaced by 0 before
			// it reaches the base.
			if( value.X != 0 )
				value.X = 0 ;
			base.Location = value ;
		}
	}

	/// <summary>
	/// DataField property.
	/// </summary>
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	public override string DataField
	{
		// Passes through to the base but is hidden from the property grid and from designer
		// serialization.
		get
		{
			return base.DataField ;
		}
		set
		{
			base.DataField = value ;
		}
	}

	/// <summary>
	/// Border property.
	/// </summary>
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	public override global::GrapeCity.ActiveReports.Border Border
	{
		get
		{
			return base.Border ;
		}
	}
	#endregion // Non browsable properties
	#region IRenderableItem
	/// <summary>
	/// The IRenderableItem members below do nothing or return false, so the break draws nothing,
	/// never grows and is never split across pages.
	/// </summary>
	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetStyleSheet( MivoVia.StyleSheet ss )
	{
	}

	bool global::GrapeCity.ActiveReports.Internal.IRenderableItem.SupportsFlexSize()
	{
		return false ;
	}

	bool global::GrapeCity.ActiveReports.Internal.IRenderableItem.FlexSize( ref global::System.Drawing.SizeF size )
	{
		return false ;
	}

	bool global::GrapeCity.ActiveReports.Internal.IRenderableItem.CalcCut( ref float offset )
	{
		return false ;
	}

	bool global::GrapeCity.ActiveReports.Internal.IRenderableItem.CanCut( float offset )
	{
		return false ;
	}

	#endregion

	#region External
	protected override global::GrapeCity.ActiveReports.Document.Section.ControlType ControlType
	{
		get
		{
			return global::GrapeCity.ActiveReports.Document.Section.ControlType.PageBreak ;
		}
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.Render( global::GrapeCity.ActiveReports.Document.Section.DrawCanvas page, global::System.Drawing.PointF pageOffset, float startPos, float endPos )
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.QuickSave( global::System.IO.BinaryWriter binWriter)
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.QuickLoad( global::System.IO.BinaryReader binReader )
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.NewIdentity( int identity )
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.DisposeIdentity( int identity )
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetDefaultBoundValue( object v )
	{
	}

	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetSecondaryBoundValue( object v )
	{
	}

	#region Resizable Sections
	internal override void InternalSizeChanged()
	{
		base.InternalSizeChanged() ;

		// Runs only when the control is sited in a designer whose host has a root component; that
		// root is cast to SectionReport, which throws if it is another type.
		global::System.ComponentModel.IComponent site = this ;
		if ( site == null || site.Site == null )
			return ;
		global::System.ComponentModel.Design.IDesignerHost designer = site.Site.GetService( typeof(
				global::System.ComponentModel.Design.IDesignerHost ) ) as
						global::System.ComponentModel.Design.IDesignerHost ;
		if ( designer == null )
			return ;
		if ( designer.RootComponent == null )
			return ;
		// Only the width is changed, to the report's print width; the height set elsewhere,
		// normally the fixed constant, is kept.
		Size = new global::System.Drawing.SizeF( ( ( SectionReport ) designer.RootComponent ).PrintWidth, Size.Height ) ;
	}
	#endregion // Resizable Sections

	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	public bool Visible
	{
		// Passes through to the base visibility while hiding it from the property grid and
		// designer serialization.
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
		}
	}
	#endregion
}
}
