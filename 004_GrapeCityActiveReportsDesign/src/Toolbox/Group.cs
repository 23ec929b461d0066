/*
 * Group models one captioned section of a listbar-style toolbox: it holds tools, measures and
 * paints its header bar, and writes itself to and reads itself from a binary stream. Colors and
 * font fall back to the owning GroupListbar when not set on the group, and most setters call
 * InvalidateParent so the owner lays out again and repaints. GroupCollection gives each inserted
 * Group its owner through SetListControl and clears it on removal or clear. Bounds is only
 * meaningful after the owner has set Location and CalcSize has filled the size. Save and Load must
 * keep the same field order, and GroupCollection.Load adds each group before loading it.
 */
#pragma warning disable CS8625

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Represents item of the Toolbox
	/// </summary>
	[Serializable]
	[DesignTimeVisible(false), ToolboxItem(false)]
	public sealed class Group : Component,
      ISerializable
	{
		/// <summary>
		/// Gets or sets Text of the group
		/// </summary>
		[DefaultValue("Group")]
		[Category("Appearance")]
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				// Returning early on an unchanged value avoids a needless relayout and repaint of
				// the owner.
				if( _text == value )
                {
					return;
                }
				_text = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets or sets fore color of the tool
		/// </summary>
		[DefaultValue(typeof(Color), "Empty")]
		[Category("Behavior")]
		internal Color ForeColor
		{
			get
			{
				// Resolution order: the group's own color, then the owner's, then Color.Empty when
				// the group is detached.
				if( Color.Empty != _foreColor )
                {
					return _foreColor;
                }
				if( null == _parent )
                {
					return Color.Empty;
                }
				return _parent.ForeColor;
			}
			set
			{
				if( _foreColor == value )
                {
					return;
				}
				_foreColor = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets or sets back color of the tool
		/// </summary>
		[DefaultValue(typeof(Color), "Empty")]
		[Category("Behavior")]
		internal Color BackColor
		{
			get
			{
				if( Color.Empty != _backColor )
                {
					return _backColor;
                }
				if( null == _parent )
                {
					return Color.Empty;
                }
				return _parent.BackColor;
			}
			set
			{
				if( _backColor == value )
                {
					return;
                }
				_backColor = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets or sets font of the tool
		/// </summary>
		[DefaultValue(typeof(Font), "Default")]
		[Category("Appearance")]
		internal Font Font
		{
			get
			{
				// A null font means inherit from the owner; with no owner this returns null.
				if( null != _font )
                {
					return _font;
                }
				if( null == _parent )
                {
					return null;
                }
				return _parent.Font;
			}
			set
			{
				if( _font == value )
                {
					return;
				}
				_font = value;
				InvalidateParent();
			}
		}


		/// <summary>
		/// Gets or sets small images for tools in the group
		/// </summary>
		[DefaultValue(true)]
		[Category("Image")]
		internal bool SmallImages
		{
			get
			{
				return _isSmallImages;
			}
			set
			{
				if( _isSmallImages == value )
                {
					return;
				}
				_isSmallImages = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets collection of the tools
		/// </summary>
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		internal ToolCollection Tools
		{
			get
			{
				// Created on first access with whatever owner is set at that moment, so a
				// collection created before SetListControl keeps a null owner.
				return _tools ?? (_tools = new ToolCollection(_parent));
			}
		}

		/// <summary>
		/// Gets the selected tool
		/// </summary>
		internal Tool SelectedTool { get; set; }

		/// <summary>
		/// Enables or disables the group
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		internal bool Enabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if( _isEnabled == value )
                {
					return;
				}
				_isEnabled = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Shows or hides a group in the control
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		internal bool Visible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if( _isVisible == value )
                {
					return;
				}
				_isVisible = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets veritcal and horizontal coordinates of the group to check if it is visible or not
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		internal RectangleF Bounds
		{
			get
			{
				// Location is assigned from outside and _size only by CalcSize, so before CalcSize
				// runs the rectangle has zero size.
				return new RectangleF(_location, _size);
			}
		}

		internal void SetListControl(GroupListbar parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Gets verify that group is pressed or not
		/// </summary>
		internal bool Pressed
		{
			get
			{
				return _isPressed;
			}
			set
			{
				if( _isPressed == value )
                {
					return;
				}
				_isPressed = value;
				InvalidateParent();
			}
		}

		/// <summary>
		/// Gets verify that group is hover or not
		/// </summary>
		internal bool Hover
		{
			get
			{
				return _isHover;
			}
			set
			{
				if( _isHover == value )
                {
					return;
				}
				_isHover = value;
				InvalidateParent();
			}
		}

		internal void SetSelectedTool( Tool tool )
		{
			SelectedTool = tool;
		}

		internal void FindVisibleTools()
		{
			// Rebuilds the VisibleTools snapshot from Tools with layout suspended, so the clear
			// and refill produce one layout pass. It needs an owner.
			_parent.SuspendLayout();
			VisibleTools.Clear();
			VisibleTools.AddRange(Tools.Cast<Tool>().Where(tool => tool.Visible).ToArray());
			_parent.ResumeLayout();
		}

		/// <summary>
		/// Gets visile tool collection using for showing tools to users
		/// </summary>
		internal ToolCollection VisibleTools
		{
			get
			{
				return _visibleTools ?? (_visibleTools = new ToolCollection(_parent));
			}
		}

		/// <summary>
		/// Gets left top corner coordinates of the group
		/// </summary>
		[ReadOnly(true)]
		[LocalizedCategory("Layout")]
		internal PointF Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
			}
		}

		/// <summary>
		/// Gets size of the group
		/// </summary>
		[LocalizedCategory("Layout")]
		internal SizeF Size
		{
			get
			{
				return _size;
			}
		}

		/// <summary>
		/// Clears the IsChecked property of all check-styled buttons.
		/// </summary>
		internal void ClearChecked()
		{
			SelectedTool = null;

			// Only check-style buttons are reset; other tools keep their checked, pressed and
			// hover state.
			var buttons = Tools.OfType<Button>().Where(b => b.ButtonStyle == ButtonStyle.Check);
			foreach (Button b in buttons)
			{
				b.Checked = false;
				b.Pressed = false;
				b.Hover = false;
			}
		}

		internal SizeF CalcToolsSize( Graphics graphics, Rectangle rcClient )
		{
			SizeF size = SizeF.Empty;
			// Width is the widest tool and height is the sum: tools of 80x20 and 100x24 give
			// 100x44.
			foreach( Tool tool in Tools )
			{
				// Each tool is pointed at the owner before it is measured, so CalcSize can use the
				// owner's settings.
				tool.ParentControl = _parent;
				SizeF toolSize = tool.CalcSize( graphics, rcClient );
				if( toolSize.Width > size.Width )
                {
					size.Width = toolSize.Width;
				}
				size.Height += toolSize.Height;
			}
			return size;
		}

		/// <summary>
		/// Gets or sets reordering flag in the group
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		internal bool Reorder
		{
			get
			{
				return _reorder;
			}
			set
			{
				_reorder = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal text alignment of the group
		/// </summary>
		[DefaultValue(typeof(StringAlignment), "Near")]
		[Category("Behavior")]
		internal StringAlignment TextAlignment
		{
			get
			{
				return _textAlignment;
			}
			set
			{
				if( _textAlignment == value )
                {
					return;
				}
				_textAlignment = value;
				// Unlike InvalidateParent, this only repaints the group's rectangle without asking
				// the owner for a new layout.
				if( null != _parent )
                {
					_parent.Invalidate( Rectangle.Round( this.Bounds ) );
				}
			}
		}

		/// <summary>
		/// Allows user to edit the caption of the group
		/// </summary>
		internal void Edit()
		{
			// The caption editor is first bound to this group, then shown; both steps require an
			// owner.
			_parent.EditCaption.Group(this);
			_parent.EditCaption.ShowEdit();
		}


		#region Draw methods
		internal SizeF CalcSize( Graphics graphics, Rectangle rcClient )
		{
			// Cleared first so the size is reset on every measure, before the new value is
			// computed.
			_size = SizeF.Empty;

			SizeF size;
			using(StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat)

			{
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = _textAlignment;
				format.FormatFlags = StringFormatFlags.NoWrap;

				// NoWrap keeps the caption on one line, so the height is a single line of text
				// within the client area.
				size = graphics.MeasureString( _text, Font, rcClient.Size, format );
			}
			// Width is the client width minus 2; height adds the vertical padding above and below,
			// so text 15 high with padding 4 gives 23.
			_size = new SizeF( rcClient.Width - 2, size.Height + 2 * _verticalPadding );
			return _size;
		}

		internal void Draw( Graphics graphics )
		{
			RectangleF bounds = this.Bounds;
			// Skips all painting when the bounds fall outside the current clip.
			if( !graphics.IsVisible( bounds ) )
            {
				return;
            }
			sq.DrawButton( graphics, bounds, _isPressed ? ButtonState.Pushed : ButtonState.Normal );
			// The hover frame is drawn only when hovering and not pressed.
			if( _isHover )
			{
				if( !_isPressed )
                {
					DrawHover( graphics, bounds );
				}
			}
			using( StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat )
			{
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = _textAlignment;
				format.FormatFlags = StringFormatFlags.NoWrap;
				format.Trimming = StringTrimming.EllipsisCharacter;
				// A disabled group draws its caption in the system gray text color instead of its
				// fore color.
				using( SolidBrush brush = new SolidBrush( _isEnabled ? this.ForeColor : SystemColors.GrayText ) )
				{
					graphics.DrawString( _text, Font, brush, bounds, format );
				}
			}
		}

		internal void DrawHover( Graphics graphics )
		{
			DrawHover( graphics, this.Bounds );
		}

		/// <summary>
		/// Draws a two-tone edge along the right and bottom sides: an outer ControlDarkDark line on
		/// the last pixel and an inner ControlDark line one pixel further in.
		/// </summary>
		internal void DrawHover( Graphics graphics, RectangleF bounds )
		{
			// draw hover frame
			using( Pen darkPen = new Pen( SystemColors.ControlDarkDark, 1 ) )
			{
				graphics.DrawLine( darkPen, bounds.Right - 1, bounds.Top,
					bounds.Right - 1, bounds.Bottom - 1 );
			}
			using( Pen darkPen = new Pen( SystemColors.ControlDarkDark, 1 ) )
			{
				graphics.DrawLine( darkPen, bounds.Left, bounds.Bottom - 1,
					bounds.Right - 1, bounds.Bottom - 1 );
			}
			using( Pen darkPen = new Pen( SystemColors.ControlDark, 1 ) )
			{
				graphics.DrawLine( darkPen, bounds.Right - 2, bounds.Top + 1,
					bounds.Right - 2, bounds.Bottom - 1 );
				graphics.DrawLine( darkPen, bounds.Left + 2, bounds.Bottom - 2,
					bounds.Right - 2, bounds.Bottom - 2 );
			}
		}

		internal void DrawTools( Graphics graphics, int nFirstTool, int nLastTool )
		{
			try
			{
				// nFirstTool and nLastTool are inclusive indices into the visible tools: 2 and 5
				// skip two tools and draw four.
				int nVisibleToolNumber = nLastTool - nFirstTool + 1;
				// Visibility is tested again here, so a tool hidden since FindVisibleTools last
				// ran is not drawn.
				foreach (Tool tool in VisibleTools
					.Cast<Tool>()
					.Where(tool => tool != null && tool.Visible)
					.Skip(nFirstTool).Take(nVisibleToolNumber))
				{
						// Any exception during drawing is caught and discarded, so drawing stops
						// silently at the failing tool.
						tool.Draw(graphics, Point.Empty);
				}
			}
			catch( Exception )
			{
			}
		}
		#endregion

		#region Members
		private GroupListbar _parent;
		private PointF _location;
		private string _text = "Group";
		private Color _foreColor = Color.Empty;
		private Color _backColor = Color.Empty;
		private SizeF _size = SizeF.Empty;
		private ToolCollection _tools;
		private ToolCollection _visibleTools;
		private Font _font;
		private bool _isEnabled = true;
		private bool _isVisible = true;
		private bool _reorder = true;
		private bool _isSmallImages = true;
		private bool _isPressed;
		private bool _isHover;
		/// <summary>
		/// Added above and below the text in CalcSize; both paddings are saved and loaded with the
		/// group.
		/// </summary>
		private short _verticalPadding = 4;
		private short _horizontalPadding = 3;
		private StringAlignment _textAlignment = StringAlignment.Center;

		/// <summary>
		/// Gets or sets flat mode look for buttons
		/// </summary>
		internal bool FlatLook
		{
			set
			{
				// Applies only to tools already in the collection; if Tools was never accessed
				// there is nothing to update.
				if( null == _tools )
				{
					return;
				}
				foreach( Tool tool in _tools )
                {
					tool.FlatLook = value;
                }
			}
		}
		#endregion

		#region Serialization methods
		internal void Save( BinaryWriter writer )
		{
			// Load reads these values back in exactly this order and with the same types.
			writer.Write( _text );
			// Colors are stored as raw ARGB; an unset (Empty) color is written as zero, which
			// Load reads back as Color.Empty.
			writer.Write( _foreColor.ToArgb() );
			writer.Write( _backColor.ToArgb() );
			writer.Write( _isEnabled );
			writer.Write( _isVisible );
			writer.Write( _verticalPadding );
			writer.Write( _horizontalPadding );
			writer.Write( _isSmallImages );
			writer.Write( _reorder );
			writer.Write( (int)_textAlignment );

			// A flag records whether the group's own font follows, so Load knows whether to read
			// one.
			bool bSaveFont = null != _font;
			writer.Write( bSaveFont );
			if( bSaveFont )
			{
				ti.Save( writer, _font );
			}
			// tools collection
			writer.Write( Tools.Count );
			foreach( Tool tool in Tools )
			{
				// LinkButton is tested before Button, so a tool that matches both gets tag 1.
				if( tool is LinkButton )
				{
					int type = 1;
					writer.Write( type );
					tool.Save( writer );
				}
				else if( tool is Button )
				{
					int type = 0;
					writer.Write( type );
					tool.Save( writer );
				}
			}
		}

		internal void Load( BinaryReader reader )
		{
			_text = reader.ReadString();
			int foreArgb = reader.ReadInt32();
			// Zero becomes Color.Empty again, which means fully transparent black is also read
			// back as Empty.
			_foreColor = foreArgb == 0 ? Color.Empty : Color.FromArgb( foreArgb );
			int backArgb = reader.ReadInt32();
			_backColor = backArgb == 0 ? Color.Empty : Color.FromArgb( backArgb );
			_isEnabled = reader.ReadBoolean();
			_isVisible = reader.ReadBoolean();
			_verticalPadding = reader.ReadInt16();
			_horizontalPadding = reader.ReadInt16();
			_isSmallImages = reader.ReadBoolean();
			_reorder = reader.ReadBoolean();
			// Read as an int because Save wrote the enum as its int value.
			_textAlignment = (StringAlignment)reader.ReadInt32();

			if( reader.ReadBoolean() )
			{
				_font = ti.Load( reader );
			}

			// tools
			int cnt = reader.ReadInt32();
			for( int i = 0; i < cnt; i++ )
			{
				// The tag chooses the concrete tool type; the new tool reads its own data before
				// it is added to Tools.
				int type = reader.ReadInt32();
				switch( type )
				{
					case 0:
						Button but = new Button();
						but.Load( reader );
						Tools.Add( but );
						break;
					case 1:
						LinkButton link = new LinkButton();
						link.Load( reader );
						Tools.Add( link );
						break;
				}
			}
		}
		#endregion

		#region Implementation

		internal Group()
		{
		}

		/// <summary>
		/// Only the text and tools are restored here; every other field keeps its initializer
		/// value.
		/// </summary>
		private Group( SerializationInfo info, StreamingContext context )
		{
			_text = info.GetString( "text" );
			_tools = (ToolCollection)info.GetValue( "Tools", typeof(ToolCollection) );
		}

		[System.Security.SecurityCritical]
		void ISerializable.GetObjectData( SerializationInfo info,
			StreamingContext context )
		{
			// The keys written here must match the ones read in the serialization constructor.
			info.AddValue( "text", _text );
			info.AddValue( "Tools", _tools );
		}

		private void InvalidateParent()
		{
			// A detached group has no owner to lay out or repaint, so changes only update fields.
			if( null == _parent )
            {
				return;
			}
			// Layout runs first, then the group's rectangle is rounded to whole pixels and
			// invalidated.
			_parent.PerformLayout();
			_parent.Invalidate( Rectangle.Round( this.Bounds ) );
		}
		#endregion
	}

	/// <summary>
	/// Represents a collection of the groups
	/// </summary>
	[Serializable]
	internal sealed class GroupCollection : System.Collections.ObjectModel.Collection<Group>
	{
		internal GroupCollection( GroupListbar parent )
		{
			// Every group added later is bound to this owner.
			_parent = parent;
		}

		/// <summary>
		/// Gets or sets flat mode look for buttons
		/// </summary>
		internal bool FlatLook
		{
			set
			{
				foreach( Group group in this )
                {
					group.FlatLook = value;
                }
			}
		}

		/// <summary>
		/// Adds the range of groups to the collection.
		/// </summary>
		internal void AddRange( System.Collections.Generic.IList<Group> values )
		{
			// A null list is rejected; its entries go through Add, so each one is still checked
			// for null.
			if( values == null )
            {
				throw new ArgumentNullException();
            }
			foreach( var value in values )
            {
				Add( value );
            }
		}

		#region Overrides of Collection<Group>
		protected override void InsertItem( int index, Group item )
		{
			if( null == item )
            {
				// Null items are rejected before insertion, so every stored group can be given the
				// owner.
				throw new System.NullReferenceException("Cannot add null group to collection");
            }
			base.InsertItem( index, item );
			// The group is bound to the owner after it is stored, then the owner lays out again.
			item.SetListControl( _parent );
			InvalidateParent();
		}

		protected override void RemoveItem( int index )
		{
			// The item is read before removal so it can be detached and compared with the owner's
			// selection.
			Group item = Items[index];
			item.SetListControl( null );
			base.RemoveItem( index );
			// Clears the selection only while other groups remain; when the last one goes,
			// InvalidateParent clears it.
			if( Count > 0 && item == _parent.Selected )
			{
				_parent.Selected = null;
			}
			InvalidateParent();
		}

		protected override void ClearItems()
		{
			// Every group is detached before the list empties, so none keeps a reference to the
			// owner.
			foreach( Group group in Items )
            {
				group.SetListControl( null );
            }
			base.ClearItems();
			InvalidateParent();
		}
		#endregion

		#region Serialization methods

		internal void Save( BinaryWriter writer )
		{
			// Group count first, then each group's record in collection order, matching Load.
			writer.Write( this.Count );
			foreach( Group group in this )
            {
				group.Save( writer );
            }
		}

		internal void Load( BinaryReader reader )
		{
			// Loading replaces the current groups rather than appending to them.
			Clear();

			int count = reader.ReadInt32();
			for( int i = 0; i < count; i++ )
			{
				Group group = new Group();
				// Adding before loading binds the group to its owner first, so the Tools
				// collection that Load creates gets that owner.
				Add( group );
				group.Load( reader );
			}
		}
		#endregion

		#region Implementation
		private readonly GroupListbar _parent;

		private void InvalidateParent()
		{
			// An empty collection clears the owner's selection before the full relayout and
			// repaint.
			if( 0 == Count )
            {
				_parent.Selected = null;
			}
			_parent.PerformLayout();
			_parent.Invalidate();
		}
		#endregion
	}
}
