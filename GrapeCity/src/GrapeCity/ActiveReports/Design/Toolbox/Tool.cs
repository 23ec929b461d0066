/*
 * Base class for toolbox items hosted in a GroupListbar. It stores caption, enabled and visible
 * state, colours, font, paddings and image indices. Colour and font fall back to the parent's when
 * unset. Geometry-changing setters trigger parent relayout, while appearance-only setters repaint
 * just the tool's rectangle. Persistence has two paths: ISerializable with named values covering a
 * subset of fields, and a binary Save/Load record that subclasses extend by calling the base
 * first. Subclasses calculate Size and a relative hit-test origin; assigning Location then moves
 * that origin into parent coordinates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Summary description for Tool.
	/// </summary>
	[
	Serializable(),
	ToolboxItem(false),
	DesignTimeVisible(false)
	]
	abstract class Tool : Control, ISerializable
	{
		#region 0 Constructor

		/// <summary>
		/// These initial values match the DefaultValue attributes on the public properties, except
		/// Text, whose attribute says "Text".
		/// </summary>
		string _text = "Tool";
		bool _enabled = true;
		bool _visible = true;
		/// <summary>
		/// Color.Empty means the tool has no colour of its own and uses the parent's ForeColor.
		/// </summary>
		Color _foreColor = Color.Empty;
		int _horizontalPadding = 2;
		int _verticalPadding = 2;
		/// <summary>
		/// An id of -1 selects no image, because the image lookup rejects negative indices.
		/// </summary>
		int _smallImageId = -1;
		int _largeImageId = -1;

		Font _font;
		PointF _location;
		/// <summary>
		/// Holds the hover and pressed colours and the flat-look flag behind HighLightColor,
		/// PressedColor and FlatLook.
		/// </summary>
		readonly ButtonColorScheme _colors = new ButtonColorScheme();
		bool _isPressed;
		bool _isHover;
		/// <summary>
		/// Set relative to the tool by the subclass layout, then shifted by each Location
		/// assignment.
		/// </summary>
		PointF _hitTestPoint;
		bool _scrollButtonVisible;

		protected Tool()
		{
		}

		/// <summary>
		/// Reads the same keys that GetObjectData writes; a key missing from the stream makes the
		/// SerializationInfo getter throw.
		/// </summary>
		protected Tool(SerializationInfo info, StreamingContext context)
		{
			_text = info.GetString("text");
			_enabled = info.GetBoolean("enabled");
			_visible = info.GetBoolean("visible");
			int foreColorArgb = info.GetInt32("forecolor");
			// An ARGB of 0 is restored as Color.Empty. Empty saves as 0, so the
			// inherit-from-parent state survives the round trip, but a colour whose ARGB is
			// exactly 0 also comes back as Empty.
			_foreColor = foreColorArgb == 0 ? Color.Empty : Color.FromArgb(foreColorArgb);
			_horizontalPadding = info.GetInt32("horizontalPadding");
			_verticalPadding = info.GetInt32("verticalPadding");
			_smallImageId = info.GetInt32("toolSmallImageId");
			_largeImageId = info.GetInt32("toolLargeImageId");
		}

		/// <summary>
		/// Font, hover and pressed colours and FlatLook are not part of this record; only the
		/// binary Save/Load carries FlatLook and font.
		/// </summary>
		[SecurityCritical]
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("text", _text);
			info.AddValue("enabled", _enabled);
			info.AddValue("visible", _visible);
			info.AddValue("forecolor", _foreColor.ToArgb());
			info.AddValue("horizontalPadding", _horizontalPadding);
			info.AddValue("verticalPadding", _verticalPadding);
			info.AddValue("toolSmallImageId", _smallImageId);
			info.AddValue("toolLargeImageId", _largeImageId);
		}

		#endregion

		#region 1 Properties

		public System.Drawing.Design.ToolboxItem ToolboxItem { get; internal set; }

		#region 1.0 Internal

		/// <summary>
		/// ParentControl
		/// </summary>
		internal GroupListbar ParentControl { get; set; }

		/// <summary>
		/// ClickMap
		/// </summary>
		internal PointF PointHitTest
		{
			get
			{
				return _hitTestPoint;
			}
			set
			{
				_hitTestPoint = value;
			}
		}

		internal SizeF SizeHitTest { get; set; }

		/// <summary>
		/// Location
		/// </summary>
		internal PointF Location
		{
			get
			{
				return _location;
			}
			// The new location is added to the current hit-test point instead of replacing it.
			// PointHitTest must therefore be reset relative to the tool, by CalcSize, before each
			// Location assignment. For example, origin (2,2) with Location (0,40) becomes (2,42).
			set
			{
				_location = value;
				_hitTestPoint.X += _location.X;
				_hitTestPoint.Y += _location.Y;
			}
		}

		/// <summary>
		/// Size
		/// </summary>
		internal SizeF Size { get; set; }

		/// <summary>
		/// ItemClickBounds
		/// </summary>
		internal RectangleF ToolBounds
		{
			get
			{
				// Built from Location and Size, so it is valid only after CalcSize and Location
				// have both been set.
				return new RectangleF(_location, Size);
			}
		}

		/// <summary>
		/// Hit test bounds.
		/// </summary>
		internal RectangleF HitTestBounds
		{
			get { return new RectangleF(_hitTestPoint, SizeHitTest); }
		}

		/// <summary>
		/// Group
		/// </summary>
		internal Group Group { get; set; }

		/// <summary>
		/// Pressed state
		/// </summary>
		internal bool Pressed
		{
			get
			{
				return _isPressed;
			}
			set
			{
				if (_isPressed == value) return;
				_isPressed = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Hover state
		/// </summary>
		internal bool Hover
		{
			get
			{
				return _isHover;
			}
			set
			{
				if (_isHover == value) return;
				_isHover = value;
				Invalidate();
			}
		}

		/// <summary>
		/// ScrollButton Visible
		/// </summary>
		internal bool ScrollButtonVisible
		{
			get
			{
				return _scrollButtonVisible;
			}
			set
			{
				_scrollButtonVisible = value;
			}
		}

		/// <summary>
		/// Invalidates
		/// </summary>
		internal void Invalidate()
		{
			// Without a parent nothing is repainted. The rectangle is shifted by the parent's
			// Offset and grown by one pixel on every side before rounding, so fractional edges are
			// still covered.
			if (ParentControl == null) return;
			RectangleF rectangle = ToolBounds;
			rectangle.Offset(ParentControl.Offset);
			rectangle.Inflate(1, 1);
			ParentControl.Invalidate(Rectangle.Round(rectangle));
		}

		#endregion

		#region 1.1 Layout

		#region 1.1.0 Text

		#region 1.1.0.0 Properties

		#region 1.1.0.0.0 Visible

		/// <summary>
		/// Visibility changes the layout, so the parent relays out and repaints as a whole rather
		/// than just this tool.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(true)
		]
		public virtual bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if (_visible == value) return;
				_visible = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.2 Text

		[
		Category("Behavior"),
		DefaultValue("Text")
		]
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (_text == value) return;
				_text = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.3 Enabled

		[
		Category("Behavior"),
		DefaultValue(true)
		]
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.4 ForeColor

		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "Empty")
		]
		public Color ForeColor
		{
			get
			{
				// The lookup order is the own colour, then the parent's, then Empty when detached.
				if (Color.Empty != _foreColor) return _foreColor;
				if (ParentControl == null) return Color.Empty;
				return ParentControl.ForeColor;
			}
			set
			{
				if (_foreColor == value) return;
				_foreColor = value;
				Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.5 HighLightColor

		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "Empty")
		]
		public Color HighLightColor
		{
			get
			{
				return _colors.Hover;
			}
			set
			{
				if (_colors.Hover == value) return;
				_colors.Hover = value;
				Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.6 PressedColor

		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "Empty")
		]
		public Color PressedColor
		{
			get
			{
				return _colors.Pressed;
			}
			set
			{
				if (_colors.Pressed == value) return;
				_colors.Pressed = value;
				Invalidate();
			}
		}

		#endregion

		#region 1.1.0.0.7 Font

		[
		Category("Appearance"),
		DefaultValue(null)
		]
		public Font Font
		{
			get
			{
				// Falls back to the parent's font and returns null when the tool has neither a
				// font nor a parent.
				if (_font != null) return _font;
				if (ParentControl == null) return null;
				return ParentControl.Font;
			}
			set
			{
				// The comparison is by reference, so assigning an equal but distinct Font instance
				// still triggers a relayout.
				if (ReferenceEquals(_font, value)) return;
				_font = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		#endregion

		#endregion

		#region 1.1.0.1 Methods

		#region 1.1.0.1.0 Draw

		internal abstract void Draw(Graphics graphics, PointF location);

		#endregion

		#region 1.1.0.1.1 CalcSize

		/// <summary>
		/// Implementations measure with the given Graphics within layoutRect, return the size, and
		/// set the relative hit-test origin before Location is assigned.
		/// </summary>
		internal abstract SizeF CalcSize(Graphics graphics, RectangleF layoutRect);

		#endregion

		#region 1.1.0.1.2 TextBounds

		/// <summary>
		/// Text bundary rect.
		/// </summary>
		internal abstract RectangleF TextBounds { get; }

		#endregion

		#endregion

		#endregion

		#region 1.1.1 Padding

		#region 1.1.1.0 Properties

		#region 1.1.1.0.0 HorizontalPadding

		[
		Category("Appearance"),
		DefaultValue(2)
		]
		public int HorizontalPadding
		{
			get
			{
				return _horizontalPadding;
			}
			set
			{
				if (_horizontalPadding == value) return;
				_horizontalPadding = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		#endregion

		#region 1.1.1.0.1 VerticalPadding

		[
		Category("Appearance"),
		DefaultValue(2)
		]
		public int VerticalPadding
		{
			get
			{
				return _verticalPadding;
			}
			set
			{
				if (_verticalPadding == value) return;
				_verticalPadding = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		#endregion

		#endregion

		#endregion

		#region 1.1.2 Image

		#region 1.1.2.0 Properties

		#region 1.1.2.0.1 SmallImageId

		[
		Category("Images"),
		DefaultValue(-1)
		]
		public int SmallImageId
		{
			get
			{
				return _smallImageId;
			}
			set
			{
				if (_smallImageId == value) return;
				_smallImageId = value;
				Invalidate();
			}
		}

		#endregion

		#region 1.1.2.0.4 LargeImageId

		[
		Category("Images"),
		DefaultValue(-1)
		]
		public int LargeImageId
		{
			get
			{
				return _largeImageId;
			}
			set
			{
				if (_largeImageId == value) return;
				_largeImageId = value;
				Invalidate();
			}
		}

		#endregion

		#endregion

		#endregion

		#endregion

		#endregion

		#region 2 Methods

		#region Clone

		/// <summary>
		/// Creates a copy of the tool.
		/// </summary>
		public abstract Tool Clone();

		#endregion

		#region 2.0 Internal

		/// <summary>
		/// Loads a tool identity info from the stream.
		/// </summary>
		/// <param name="reader">The binary reader that must be used for reading.</param>
		internal virtual void Load(BinaryReader reader)
		{
			// Fields are read in exactly the order Save writes them; subclass overrides read their
			// own fields only after this returns.
			_text = reader.ReadString();
			_enabled = reader.ReadBoolean();
			_visible = reader.ReadBoolean();
			int foreColorArgb = reader.ReadInt32();
			// Zero maps back to Color.Empty, mirroring the deserialization constructor.
			_foreColor = foreColorArgb == 0 ? Color.Empty : Color.FromArgb(foreColorArgb);
			_horizontalPadding = reader.ReadInt32();
			_verticalPadding = reader.ReadInt32();
			_smallImageId = reader.ReadInt32();
			_largeImageId = reader.ReadInt32();
			_colors.FlatLook = reader.ReadBoolean();
			// A boolean flag precedes the font, so a tool without its own font keeps inheriting
			// the parent's.
			if (reader.ReadBoolean())
				_font = FontSerializer.Load(reader);
		}


		/// <summary>
		/// Saves a tool identity info to the stream.
		/// </summary>
		/// <param name="writer">The binary writer that must be used for writing.</param>
		internal virtual void Save(BinaryWriter writer)
		{
			writer.Write(_text);
			writer.Write(_enabled);
			writer.Write(_visible);
			writer.Write(_foreColor.ToArgb());
			writer.Write(_horizontalPadding);
			writer.Write(_verticalPadding);
			writer.Write(_smallImageId);
			writer.Write(_largeImageId);
			writer.Write(_colors.FlatLook);
			// Only an own font is written; the inherited parent font is never stored.
			var useFont = _font != null;
			writer.Write(useFont);
			if (useFont)
				FontSerializer.Save(writer, _font);
		}

		#endregion

		#region LookProperty

		[
		Category("Appearance"),
		DefaultValue(false)
		]
		public bool FlatLook
		{
			get
			{
				return _colors.FlatLook;
			}
			set
			{
				_colors.FlatLook = value;
			}
		}
		#endregion


		#region EditLook

		public void Edit()
		{
			// ParentControl must be set. The caption editor is bound to this tool before it is
			// shown.
			ParentControl.EditCaption.Tool(this);
			ParentControl.EditCaption.ShowEdit();
		}
		#endregion

		#endregion
	}
}
