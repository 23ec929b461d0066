/*
 * Hosts an embedded OLE object as a report control, driving a separately created handler object
 * entirely through reflection by method and property name. Content enters through Value,
 * DataValue, CreateEmbedded, CreateFrom or loading, and each path makes a handler first if none
 * exists. Layout and appearance settings persist two ways: as XML attributes with hex-encoded
 * content, and as a flag-prefixed binary stream whose read order must mirror its write order. The
 * thread and synchronization context current when a handler is made are kept for outside
 * renderers, and rendering goes through an optional WinForms service and a static OLE renderer.
 */
namespace GrapeCity.ActiveReports.SectionReportModel
{
/// <summary>
/// This class describes Ole object inside report.
/// </summary>
[global::GrapeCity.ActiveReports.Controls.Design.DefaultSize( 1, .5f )]
[global::System.ComponentModel.DefaultProperty( "Name" )]
[global::System.ComponentModel.ToolboxItem( false )]
[global::System.Drawing.ToolboxBitmap( typeof( global::GrapeCity.ActiveReports.Resources ),
                                       "Resources.OleObject.bmp" )]
[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject" )]
[global::GrapeCity.ActiveReports.Internal.LocalizedDisplayNameAttribute( "OleObjectDisplayName" )]
public sealed class OleObject : global::GrapeCity.ActiveReports.SectionReportModel.ARControl,
                                global::GrapeCity.ActiveReports.Internal.IRenderableItem
{
	#region QuickSave

	/// <summary>
	/// Flags to indicate whether certain fields have been modified
	/// </summary>
	[global::System.Flags]
	private enum QuickSaveFlags : uint
	{
		/// <summary>
		/// One bit per optional field in the QuickSave stream; a set bit means that field's value
		/// follows, in the declared order.
		/// </summary>
		BACKCOLOR = 1u << 0,
		HYPERLINK = 1u << 1,
		PICTALIGN = 1u << 2,
		SIZEMODE = 1u << 3,
		DATA = 1u << 4
	}

	#endregion // QuickSave

	/// <summary>
	/// Set from the bool returned by CreateNewObject or CreateFromFile, or set to true after a
	/// SetData call; CanEdit and CreateFrom read it.
	/// </summary>
	private bool _isObjectValid = false ;

	/// <summary>
	/// Creates a new OLE object control.
	/// </summary>
	public OleObject()
	{
		m_size = new global::System.Drawing.SizeF( 1f, .5f ) ;
		_isObjectValid = false ;
	}

	#region Properties

	#region Layout

	/// <summary>
	/// Gets or sets a value that determines how a report control is scaled.
	/// </summary>
	/// <value>One of SizeModes values. The default is SizeModes.Clip.</value>
	[global::System.ComponentModel.DefaultValue( typeof( global::GrapeCity.ActiveReports.SectionReportModel.SizeModes ), "Clip" )]
	[global::System.ComponentModel.Category( "Layout" )]
	public global::GrapeCity.ActiveReports.SectionReportModel.SizeModes SizeMode
	{
		// Stored as is; WriteXml writes it only when it is not Clip, and ReadXml falls back to
		// Clip when the attribute is absent.
		get
		{
			return _sizeMode;
		}
		set
		{
			_sizeMode = value;
		}
	}

	private global::GrapeCity.ActiveReports.SectionReportModel.SizeModes _sizeMode =
			global::GrapeCity.ActiveReports.SectionReportModel.SizeModes.Clip ;

	#endregion

	#region Data

	/// <summary>
	/// Hyperlink that will appear when user click on object.
	/// </summary>
	[global::System.ComponentModel.DefaultValue( "" )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_HyperLink" )]
	[global::System.ComponentModel.Category( "Data" )]
	[global::System.ComponentModel.Localizable( true )]
	public string HyperLink
	{
		get
		{
			return _hyperLink ;
		}
		set
		{
			// Null is stored as empty so the Length checks in WriteXml and QuickSave never see
			// null.
			if( value == null )
			{
				_hyperLink = string.Empty ;
				return ;
			}

			_hyperLink = value ;
		}
	}

	private string _hyperLink = string.Empty ;

	/// <summary>
	/// Gets or sets the class name the OLE ActiveX object.
	/// </summary>
	/// <remarks>Example:
	///    Excel.Sheet.8
	/// </remarks>
	[global::System.ComponentModel.DefaultValue( "" )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_Class" )]
	[global::System.ComponentModel.Category( "Data" )]
	public string Class
	{
		get
		{
			return _class ;
		}
		// Null is accepted here, unlike HyperLink; CanEdit treats null and empty alike as no
		// class.
		set
		{
			_class = value ;
		}
	}

	private string _class = string.Empty ;

	/// <summary>
	/// Gets or sets the value that contains binary representation of Ole object.
	/// </summary>
	[global::System.ComponentModel.Browsable( false )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_Value" )]
	[global::System.ComponentModel.Category( "Data" )]
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	public object Value
	{
		// Returns null when there is no handler or when the handler's GetData cannot be found or
		// fails, because OleInvoker returns null in both cases.
		get
		{
			if( _oleHandler == null )
				return null ;

			object v = null ;
			try
			{
				v = OleInvoker.CallMethod( _oleHandler, "GetData" ) ;
			}
			catch( global::System.Exception )
			{
			}
			return v ;
		}
		// Null clears the control; any other value creates a handler if needed and passes the data
		// to SetData. OleInvoker swallows its own exceptions, so the flag below becomes true once
		// the call returns, whatever SetData did.
		set
		{
			if( value == null )
			{
				Clear() ;
				return ;
			}

			if( _oleHandler == null )
				CreateOleHandler() ;

			try
			{
				OleInvoker.CallMethod( _oleHandler, "SetData", global::System.IntPtr.Zero, value ) ;
				_isObjectValid = true ;
			}
			catch( global::System.Exception )
			{
			}
		}
	}

	/// <summary>
	/// Gets or sets the binary representation of Ole object.
	/// </summary>
	[global::System.ComponentModel.Browsable( false )]
	public global::System.IO.Stream DataValue
	{
		// Wraps the byte array from GetData in a new MemoryStream; a non-null result that is not a
		// byte array throws on the cast and ends in the catch, so null comes back.
		get
		{
			// Not Throw a ArgumentNullException exception.
			// It is not detrimental in this case.			
			if( _oleHandler == null )
				return null ;

			object val ;
			try
			{
				val = OleInvoker.CallMethod( _oleHandler, "GetData" ) ;
				if( val == null )
					return null ;
				return new global::System.IO.MemoryStream( ( val as byte[] ), 0, ( ( byte[] ) val ).Length ) ;
			}
			catch( global::System.Exception )
			{
				val = null ;
			}
			return ( val as global::System.IO.Stream ) ;
		}
		// Null clears the control like the Value setter does.
		set
		{
			if( value == null )
			{
				Clear() ;
				return ;
			}

			if (_oleHandler == null)
				CreateOleHandler();

			// The rest of the stream is read from its current position. The position is then moved
			// back to where it was, so the caller's stream ends where it started.
			long startPos = value.Position ;
			// Example: Length 100 at Position 20 gives an 80-byte buffer; a remaining length above
			// Int32.MaxValue makes Convert.ToInt32 throw before anything reaches the handler.
			byte[] buffer = new byte[global::System.Convert.ToInt32( value.Length - startPos )] ;
			int total = 0 ;
			int count ;
			// Loops because Read may return fewer bytes than asked; it stops on a full buffer or
			// when Read returns 0.
			while( total < buffer.Length && ( count = value.Read( buffer, total, buffer.Length - total ) ) > 0 )
				total += count ;
			// If the stream ended early, say after 50 of 80 bytes, the buffer shrinks to what was
			// read.
			if( total < buffer.Length )
				global::System.Array.Resize( ref buffer, total ) ;
			// Seek needs a seekable stream; a stream that cannot seek throws here, before SetData
			// is called.
			value.Seek( startPos, global::System.IO.SeekOrigin.Begin ) ;
			global::System.Array tmpArray = global::System.Array.CreateInstance
					( typeof( byte ), new long[]{buffer.Length} ) ;
			buffer.CopyTo( tmpArray, 0 ) ;
			try
			{
				OleInvoker.CallMethod( _oleHandler, "SetData", global::System.IntPtr.Zero, tmpArray ) ;
				_isObjectValid = true ;
			}
			catch( global::System.Exception )
			{
			}
		}
	}
	#endregion

	#region Appearance

	/// <summary>
	/// Gets or sets the background color.
	/// </summary>
	[global::System.ComponentModel.DefaultValue( typeof( global::System.Drawing.Color ), "Transparent" )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_BackColor" )]
	[global::System.ComponentModel.Category( "Appearance" )]
	public global::System.Drawing.Color BackColor
	{
		get
		{
			return _backColor ;
		}
		set
		{
			_backColor = value ;
		}
	}

	private global::System.Drawing.Color _backColor = global::System.Drawing.Color.Transparent ;

	#endregion

	#endregion // Properties

	#region IRenderableItem Members

	/// <summary>
	/// Bound data goes through the Value setter, so a null bound value clears the object and its
	/// class name.
	/// </summary>
	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetDefaultBoundValue( object v )
	{
		Value = v ;
	}

	#endregion

	#region Reading / Writing xml

	/// <summary>
	/// Writes xml.
	/// </summary>
	protected override bool WriteXml( global::System.Xml.XmlElement controlNode )
	{
		// The type tag is written before the base attributes; if the base writer fails, nothing of
		// this control's own is added.
		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr( controlNode, "Type", "AR.OleObject" ) ;
		if( ! base.WriteXml( controlNode ) )
			return false ;

		global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr( controlNode, "Class", _class ) ;

		// Transparent and Empty both count as no background: BackStyle 0 with no color; any other
		// color writes BackStyle 1 plus the color as an RGB integer.
		if( _backColor == global::System.Drawing.Color.Transparent || _backColor == global::System.Drawing.Color.Empty )
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "BackStyle", 0 ) ;
		else
		{
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "BackStyle", 1 ) ;
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "BackColor", global::GrapeCity.ActiveReports.Internal.ReportUtilities.ColorToRGBInt( _backColor ) ) ;
		}

		// Size mode and picture alignment are written only when they differ from Clip and TopLeft,
		// the same defaults ReadXml falls back to.
		if( SizeModes.Clip != _sizeMode )
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "SizeMode", ( int ) _sizeMode ) ;

		if( global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.TopLeft != m_pictAlign )
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr( controlNode, "PictureAlignment", ( int ) m_pictAlign ) ;

		if( _hyperLink != null && _hyperLink.Length != 0 )
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr( controlNode, "HyperLink", _hyperLink ) ;

		// Content is written as hex inner text only when Value yields a byte array; with no
		// handler or a failed GetData the element has no content.
		byte[] binData = Value as byte[] ;
		if( binData != null )
			controlNode.InnerText = global::GrapeCity.ActiveReports.Internal.ReportUtilities.HexCodec.Encode( binData ) ;

		return true ;
	}

	/// <summary>
	/// Reads xml.
	/// </summary>
	protected override bool ReadXml( global::System.Xml.XmlNode controlNode )
	{
		// The change notification is raised even when the base read fails.
		if( ! base.ReadXml( controlNode ) )
		{
			RaiseOnComponentChanged() ;
			return false ;
		}

		_class = "" ;
		global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadString( controlNode, "Class", ref _class ) ;
		// A non-empty class name creates a fresh embedded object before any stored data is applied
		// to it.
		if( _class.Length != 0 )
			CreateEmbedded() ;

		_backColor = global::System.Drawing.Color.Transparent ;
		int i4 = 0 ;
		// i4 is shared by all the integer reads below; each read that succeeds overwrites it.
		if( global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32( controlNode, "BackColor", ref i4 ) )
		{
			_backColor = global::GrapeCity.ActiveReports.Internal.ReportUtilities.RGBIntToColor( i4 ) ;
		}
		// The stored color is kept only when BackStyle is present and equal to 1. Example:
		// BackColor 255 with BackStyle 1 keeps the converted color, while BackStyle 0 or no
		// BackStyle gives Transparent.
		if( global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32( controlNode, "BackStyle", ref i4 ) )
		{
			if( i4 != 1 )
			{
				_backColor = global::System.Drawing.Color.Transparent ;
			}
		}
		else
		{
			_backColor = global::System.Drawing.Color.Transparent ;
		}

		_sizeMode = SizeModes.Clip ;
		if( global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32( controlNode, "SizeMode", ref i4 ) )
		{
			// The integer is cast without a range check, so a value outside SizeModes is kept as
			// is.
			_sizeMode = ( SizeModes ) i4 ;
		}

		m_pictAlign = GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.TopLeft ;
		if( global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32( controlNode, "PictureAlignment", ref i4 ) )
		{
			m_pictAlign = ( PictureAlignment ) i4 ;
		}
		_hyperLink = "" ;
		global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadString( controlNode, "HyperLink", ref _hyperLink ) ;

		string binData = controlNode.InnerText ;
		if( binData != null && binData.Length > 0 )
		{
			// Content is decoded only when a Type attribute exists; its value chooses between two
			// hex layouts.
			global::System.Xml.XmlNode typeNode = controlNode.Attributes.GetNamedItem( "Type" ) ;
			if( typeNode != null )
			{
				try
				{
					// In the ar.ole layout the decoded bytes begin with an Int32 length followed
					// by that many data bytes; a length of 0 or less leaves Value unchanged.
					if( "ar.ole" == typeNode.Value.ToLower( global::System.Globalization.CultureInfo.InvariantCulture ) )
					{
						using( global::System.IO.MemoryStream ms = global::GrapeCity.ActiveReports.Internal.ReportUtilities.HexCodec.ConvertToStream( binData, 0 ) )
						{
							using ( global::System.IO.BinaryReader tmpVal = new global::System.IO.BinaryReader( ms ) )
							{
								int rawLen = tmpVal.ReadInt32() ;
								if( rawLen > 0 )
								{
									Value = tmpVal.ReadBytes( rawLen ) ;
								}
								tmpVal.Close() ;
							}
							ms.Close() ;
						}
					}
					else
						Value = global::GrapeCity.ActiveReports.Internal.ReportUtilities.HexCodec.ConvertToBytes( binData ) ;
				}
				catch( global::System.Exception )
				{
				}
			}
		}

		RaiseOnComponentChanged() ;
		return true ;
	}
	#endregion // Reading / Writing xml

	#region Methods

	/// <summary>
	/// Releases the OLE container and resets the class name.
	/// </summary>
	private void Clear()
	{
		// Besides dropping the handler, the class name becomes null, so CanEdit reports false
		// until a new class is set.
		if( _oleHandler != null && _oleHandler is global::System.IDisposable )
			( ( global::System.IDisposable ) _oleHandler ).Dispose() ;
		_oleHandler = null ;
		_class = null ;
	}

	/// <summary>
	/// Embedes new OLE object.
	/// </summary>
	/// <remarks>Class property should be set before using this method.
	/// Otherwise exception will be raised.</remarks>
	public void CreateEmbedded()
	{
		// Always replaces any existing handler with a new one, discarding its content.
		CreateOleHandler() ;

		object exp = null ;
		try
		{
			// If CreateOleHandler left no handler, OleInvoker returns null, and the validity flag
			// keeps its previous value because only a bool result updates it.
			exp = OleInvoker.CallMethod( _oleHandler, "CreateNewObject", ( global::System.IntPtr )0, _class ) ;
		}
		catch( global::System.Exception )
		{
		}
		if( exp is bool )
			_isObjectValid = ( bool ) exp ;
	}

	/// <summary>
	/// Embeds an OLE object created from the specified file.
	/// </summary>
	/// <param name="fileName">Path of the file to create the object from.</param>
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_CreateFrom" )]
	public void CreateFrom( string fileName )
	{
		// Like CreateEmbedded, this starts from a new handler, then asks it to build the object
		// from the file.
		CreateOleHandler() ;

		object result = null ;
		try
		{
			result = OleInvoker.CallMethod( _oleHandler, "CreateFromFile", global::System.IntPtr.Zero, fileName ) ;
		}
		catch( global::System.Exception )
		{
		}
		if( result is bool )
			_isObjectValid = ( bool ) result ;

		try
		{
			// The handler reports the class it created from the file; a non-string result leaves
			// the previous class name in place.
			result = OleInvoker.GetProperty( _oleHandler, "ProgIDResult" ) ;
		}
		catch( global::System.Exception )
		{
		}
		if( result is string )
			_class = ( string ) result ;

		// The check uses the flag as it stands after the calls above, so a non-bool result from
		// CreateFromFile leaves the earlier value deciding.
		if( ! _isObjectValid )
			throw new global::System.ArgumentException( global::GrapeCity.ActiveReports.Resources.OleObjectException1,
			                                            global::GrapeCity.ActiveReports.Resources.OleObjectException2 ) ;
	}

	/// <summary>
	/// Checks whether the OLE object exists and can be edited.
	/// </summary>
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_CanEdit" )]
	[global::System.ComponentModel.Browsable( false )]
	public bool CanEdit
	{
		// Reading this property can create an embedded object as a side effect when a class name
		// is set but no handler exists.
		get
		{
			if( _class == null || _class.Length == 0 )
				return false ;
			if( _oleHandler == null )
				CreateEmbedded() ;
			if( _oleHandler == null )
				return false ;
			return _isObjectValid ;
		}
	}

	/// <summary>
	/// Opens edit visually feature for the OLE object.
	/// </summary>
	/// <param name="parentWindow">Parent window for edit visual feature.</param>
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_Edit" )]
	public void Edit( object parentWindow )
	{
		// The parent window's Handle property is read by reflection; any failure, including a
		// missing handler, ends silently with no editor shown.
		if( _oleHandler == null )
			CreateEmbedded() ;

		if( _oleHandler != null )
		{
			try
			{
				object handle = OleInvoker.GetProperty( parentWindow, "Handle" ) ;
				OleInvoker.CallMethod( _oleHandler, "EditObject", handle ) ;
			}
			catch( global::System.Exception )
			{
			}
		}
	}

	/// <summary>
	/// Creates OLE container.
	/// </summary>
	private void CreateOleHandler()
	{
		// A previous handler is disposed only if it implements IDisposable; either way it is
		// replaced below.
		if( _oleHandler != null && _oleHandler is global::System.IDisposable )
		{
			( ( global::System.IDisposable ) _oleHandler ).Dispose() ;
			_oleHandler = null ;
		}

		_oleHandler = global::GrapeCity.ActiveReports.InteropAssembly.Instance.GreateOleHandler() ;
		if( _oleHandler == null )
			return ;

		// The context and thread captured here are the ones current on the caller's thread when
		// the handler is made, exposed through OleContext and OleThread; with no current context a
		// plain SynchronizationContext is stored.
		_oleContext = global::System.Threading.SynchronizationContext.Current ?? new global::System.Threading.SynchronizationContext() ;
		_oleThread = global::System.Threading.Thread.CurrentThread ;
	}
	#endregion

	#region Non browsable properties

	/// <summary>
	/// Gets the OLE object size.
	/// </summary>
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_ContentSize" )]
	[global::System.ComponentModel.Category( "Layout" )]
	[global::System.ComponentModel.Browsable( false )]
	public global::System.Drawing.SizeF ContentSize
	{
		get
		{
			// Falls back to the control size when there is no handler or either dimension does not
			// come back as a float.
			if( _oleHandler == null )
				return m_size ;

			object w = null ;
			object h = null ;
			try
			{
				w = OleInvoker.GetProperty( _oleHandler, "ContentWidth" ) ;
				h = OleInvoker.GetProperty( _oleHandler, "ContentHeight" ) ;
			}
			catch( global::System.Exception )
			{
			}
			if( w == null || h == null || !( w is float ) || !( h is float ) )
				return m_size ;

			return new global::System.Drawing.SizeF( ( float ) w, ( float ) h ) ;
		}
	}
	#endregion // Non browsable properties

	#region Picture alignment

	/// <summary>
	/// Gets or sets the alignment of the OLE object picture.
	/// </summary>
	[global::System.ComponentModel.DefaultValue( typeof( global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment ), "TopLeft" )]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute( "Desc_OleObject_PictureAlignment" )]
	[global::System.ComponentModel.Category( "Appearance" )]
	public global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment PictureAlignment
	{
		get
		{
			return m_pictAlign ;
		}
		set
		{
			m_pictAlign = value ;
		}
	}

	private global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment m_pictAlign ;

	#endregion

	#region External

	/// <summary>
	/// Gets or sets the type of control.
	/// </summary>
	/// <value>Type of control.</value>
	protected override global::GrapeCity.ActiveReports.Document.Section.ControlType ControlType
	{
		get
		{
			return global::GrapeCity.ActiveReports.Document.Section.ControlType.OleObject ;
		}
	}

	/// <summary>
	/// Gets control's bounds (as rectangle) in section.
	/// </summary>
	/// <param name="pageOffset">Page offset(as PointF).</param>
	/// <param name="startPos">Start position in section.</param>
	/// <param name="endPos">End position in section.</param>
	/// <returns></returns>
	protected override global::System.Drawing.RectangleF GetControlBounds( global::System.Drawing.PointF pageOffset, float startPos, float endPos )
	{
		// The height is the rendered slice, not the control height. Example: location (1, 2), page
		// offset (0.5, 0.5), start 0.25 and end 1 give X 1.5, Y 2.75, width m_size.Width and
		// height 0.75.
		global::System.Drawing.RectangleF rct = global::System.Drawing.RectangleF.Empty ;
		rct.X = m_location.X + pageOffset.X ;
		rct.Y = m_location.Y + pageOffset.Y + startPos ;
		rct.Width = m_size.Width ;
		rct.Height = endPos - startPos ;
		return rct ;
	}

	/// <summary>
	/// Renders control.
	/// </summary>
	/// <param name="page">Draw canvas.</param>
	/// <param name="pageOffset">Offset on the page.</param>
	/// <param name="startPos">Render start position.</param>
	/// <param name="endPos">Render end position.</param>
	void global::GrapeCity.ActiveReports.Internal.IRenderableItem.Render
	( global::GrapeCity.ActiveReports.Document.Section.DrawCanvas page,
		global::System.Drawing.PointF pageOffset,
		float  startPos,
		float  endPos )
	{
		// Nothing renders without a handler or when no WinForms service is registered; otherwise
		// RenderImpl is passed to that service as a callback.
		if( _oleHandler == null )
			return ;
		global::GrapeCity.ActiveReports.SectionReport.WinFormsService?.RenderOleObject
		( this, () => RenderImpl( page, pageOffset, startPos, endPos ) ) ;
	}

	private void RenderImpl( global::GrapeCity.ActiveReports.Document.Section.DrawCanvas page, global::System.Drawing.PointF pageOffset, float startPos, float endPos )
	{
		// The static renderer produces the picture; without one nothing is drawn, not even the
		// background.
		if( global::GrapeCity.ActiveReports.SectionReport.OleRenderer == null )
			return ;
		global::GrapeCity.ActiveReports.Document.Drawing.Image objectImage =
		global::GrapeCity.ActiveReports.SectionReport.OleRenderer.Render( this, pageOffset,
		startPos,
		endPos,  global::GrapeCity.ActiveReports.Internal.ReportUtilities.IsFullTrust);
		// The background fill covers the whole control at its location plus the page offset,
		// independent of startPos and endPos.
		if( _backColor != global::System.Drawing.Color.Empty )
		{
			if( _backColor != global::System.Drawing.Color.Transparent )
			{
				page.BackColor = _backColor ;
				page.FillRect( Location.X + pageOffset.X, Location.Y + pageOffset.Y, m_size.Width, m_size.Height ) ;
			}
		}
		// The hyperlink is attached to the drawn image, so the click area matches the control's
		// full size.
		page.DrawImage( objectImage, pageOffset.X + m_location.X, pageOffset.Y + m_location.Y, m_size.Width, m_size.Height, _hyperLink, "", "" ) ;
	}

	/// <summary>
	/// Disposes the OLE container.
	/// </summary>
	protected override void Dispose( bool bdisposing )
	{
		// Dispose OLE container
		if( _oleHandler != null )
		{
			// Under a designer, the handler is destroyed through the designer host when it is a
			// component, and the field is not cleared; outside a designer it is disposed and
			// cleared.
			global::System.ComponentModel.Design.IDesignerHost dh = null ;
			global::System.ComponentModel.IComponent comp = m_theReport as global::System.ComponentModel.IComponent ;
			if ( comp != null && comp.Site != null )
				dh = comp.Site.GetService
						( typeof ( global::System.ComponentModel.Design.IDesignerHost ) ) as global::System.ComponentModel.Design.IDesignerHost ;

			if( dh != null )
			{
				if( _oleHandler is global::System.ComponentModel.IComponent )
					dh.DestroyComponent( _oleHandler as global::System.ComponentModel.IComponent ) ;
			}
			else
			{
				if( _oleHandler is global::System.IDisposable )
					( ( global::System.IDisposable ) _oleHandler ).Dispose() ;
				_oleHandler = null ;
			}
		}
		base.Dispose( bdisposing ) ;
	}
	#endregion // External

	#region QuickLoad, QuickSave
	protected override void QuickSave( global::System.IO.BinaryWriter binWriter )
	{
		// Field order after the base data must match QuickLoad exactly: flag word, then each
		// flagged field in bit order, then the data block.
		base.QuickSave( binWriter ) ;

		// Modified Options
		uint modified = 0u ;
		if( global::System.Drawing.Color.Transparent != _backColor ) modified |= ( uint ) QuickSaveFlags.BACKCOLOR ;
		if( _hyperLink.Length != 0 ) modified |= ( uint ) QuickSaveFlags.HYPERLINK ;
		// Here Center, not the TopLeft used by the XML path, is the alignment baseline; QuickLoad
		// restores Center when the bit is clear, so the pair stays consistent.
		if( global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center != m_pictAlign ) modified |= ( uint ) QuickSaveFlags.PICTALIGN ;
		if( global::GrapeCity.ActiveReports.SectionReportModel.SizeModes.Clip != _sizeMode ) modified |= ( uint ) QuickSaveFlags.SIZEMODE ;
		// The data bit is set whenever a handler exists, even if it yields no bytes.
		if( _oleHandler != null ) modified |= ( uint ) QuickSaveFlags.DATA ;

		// Write modified options
		binWriter.Write( modified ) ;

		// Write modified options in case of flags
		if( ( modified & ( uint ) QuickSaveFlags.BACKCOLOR ) != 0u ) binWriter.Write( _backColor.ToArgb() ) ;
		if( ( modified & ( uint ) QuickSaveFlags.HYPERLINK ) != 0u ) binWriter.Write( _hyperLink ) ;
		if( ( modified & ( uint ) QuickSaveFlags.PICTALIGN ) != 0u ) binWriter.Write( ( int ) m_pictAlign ) ;
		if( ( modified & ( uint ) QuickSaveFlags.SIZEMODE ) != 0u ) binWriter.Write( ( int ) _sizeMode ) ;

		if( ( modified & ( uint ) QuickSaveFlags.DATA ) != 0u )
		{
			// Writes an Int32 length and then the bytes; a Value that is not a byte array is
			// stored as length 0.
			int realLen = 0 ;
			byte[] rawVal = null ;
			if( Value != null )
			{
				rawVal = Value as byte[] ;
				if( rawVal != null )
				{
					realLen = rawVal.Length ;
				}
			}
			binWriter.Write( realLen ) ;
			if( realLen > 0 )
				binWriter.Write( rawVal, 0, realLen ) ;
		}
	}

	protected override void QuickLoad( global::System.IO.BinaryReader binReader )
	{
		base.QuickLoad( binReader ) ;

		// Read Modifed options
		uint modified = binReader.ReadUInt32() ;

		// Read options based on flags
		if( ( modified & ( uint ) QuickSaveFlags.BACKCOLOR ) != 0u ) _backColor = ReadColor( binReader ) ; else _backColor = global::System.Drawing.Color.Transparent ;
		// A clear bit restores the default value, so a field absent from the stream never keeps a
		// value from before the load.
		if( ( modified & ( uint ) QuickSaveFlags.HYPERLINK ) != 0u ) _hyperLink = binReader.ReadString() ; else _hyperLink = "" ;
		if( ( modified & ( uint ) QuickSaveFlags.PICTALIGN ) != 0u ) m_pictAlign = ( PictureAlignment )binReader.ReadInt32() ; else m_pictAlign = global::GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center ;
		if( ( modified & ( uint ) QuickSaveFlags.SIZEMODE ) != 0u ) _sizeMode = ( SizeModes )binReader.ReadInt32() ; else _sizeMode = global::GrapeCity.ActiveReports.SectionReportModel.SizeModes.Clip ;

		// When the data bit is clear, the existing handler and class name are left untouched.
		if( ( modified & ( uint ) QuickSaveFlags.DATA ) != 0u )
		{
			int realLen = binReader.ReadInt32() ;
			// A length of zero goes through the Value setter with null, which runs Clear and drops
			// both the handler and the class name.
			if( realLen == 0 )
			{
				Value = null ;
			}
			else
			{
				byte[] tmpVal = binReader.ReadBytes( realLen ) ;
				Value = tmpVal ;
			}
		}
	}
	#endregion // QuickLoad, QuickSave

	#region OleHandler
	/// <summary>
	/// Returns the guest object.
	/// </summary>
	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	public object OleHandler
	{
		// The setter stores any object without disposing the previous handler or capturing a new
		// thread or context.
		get
		{
			return _oleHandler ;
		}
		set
		{
			_oleHandler = value;
		}
	}

	private object _oleHandler = null ;
	#endregion

	#region Host container info
	/// <summary>
	/// Gets the thread passed to ReportViewer when it is hosted in winforms.
	/// </summary>
	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	public global::System.Threading.Thread OleThread
	{
		get
		{
			return _oleThread ;
		}
	}
	private global::System.Threading.Thread _oleThread ;

	[global::System.ComponentModel.Browsable( false )]
	[global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Never )]
	[global::System.ComponentModel.DesignerSerializationVisibility
			( global::System.ComponentModel.DesignerSerializationVisibility.Hidden )]
	public global::System.Threading.SynchronizationContext OleContext
	{
		get
		{
			return _oleContext ;
		}
	}
	private global::System.Threading.SynchronizationContext _oleContext ;
	#endregion

	#region static helper
	/// <summary>
	/// Reflection helpers used for every handler call; a missing member, an overloaded name or any
	/// thrown exception, including a null target, all produce null instead of an exception.
	/// </summary>
	private class OleInvoker
	{
		public static object CallMethod( object target, string methodName, params object[] parameters )
		{
			object rslt = null ;
			try
			{
				// GetMethod by name alone throws when the name is overloaded; that is caught and
				// gives null too.
				global::System.Reflection.MethodInfo mi = target.GetType().GetMethod( methodName ) ;
				if( mi != null )
					rslt = mi.Invoke( target, parameters ) ;
			}
			catch( global::System.Exception )
			{
			}
			return rslt ;
		}

		public static object GetProperty( object target, string propName )
		{
			object rslt = null ;
			try
			{
				global::System.Reflection.PropertyInfo pi = target.GetType().GetProperty( propName ) ;
				if( pi != null )
					rslt = pi.GetValue( target, null ) ;
			}
			catch( global::System.Exception )
			{
			}
			return rslt ;
		}
	}
	#endregion
}
}
