/*
 * Models a toolbox group, which is a captioned header holding tools, and the collection through
 * which a GroupListbar owns its groups. A group with no colour or font of its own returns the one
 * set on its parent listbar. Most setters call InvalidateParent, which lays out the listbar again
 * and repaints the group. The listbar sets Location, CalcSize fills in the size, and the two
 * together make Bounds, which Draw uses to paint the header. State is stored through a binary
 * Save/Load pair that must keep the same field order, and GroupCollection attaches each group to
 * the listbar on insert and detaches it on removal or clear.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SolidBrush = System.Drawing.SolidBrush;
using StringAlignment = System.Drawing.StringAlignment;
using StringFormat = System.Drawing.StringFormat;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	#region "Group" class
	/// <summary>
	/// The ISerializable path stores only the caption and the tools. Colours, font, flags and
	/// padding are kept only by the binary Save/Load pair.
	/// </summary>
	[Serializable(), ToolboxItem(false), DesignTimeVisible(false)]
	public sealed class Group : Component, ISerializable
	{
		internal Group()
		{
		}

		/// <summary>
		/// Field initializers still run for this constructor, so every value other than the caption
		/// and the tools starts at its default. The parent stays null until a collection attaches
		/// the group.
		/// </summary>
		private Group(SerializationInfo info, StreamingContext context)
		{
			this._text = info.GetString("text");
			this._tools = (ToolCollection)info.GetValue("Tools", typeof(ToolCollection));
		}

		/// <summary>
		/// The keys written here must match the ones the deserialization constructor reads.
		/// </summary>
		[SecurityCritical]
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("text", this._text);
			info.AddValue("Tools", this._tools);
		}

		#region "Public Properties"

		[Category("Appearance")]
		[DefaultValue("Group")]
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				// Returning early when the value is unchanged avoids a needless layout and repaint
				// of the listbar.
				if (_text == value) return;

				_text = value;
				InvalidateParent();
			}
		}

		[Category("Behavior")]
		[DefaultValue(typeof(Color), "Empty")]
		internal Color ForeColor
		{
			get
			{
				// Color.Empty means no colour has been set, so the parent's colour is returned
				// instead. A detached group returns Empty.
				if (Color.Empty != _foreColor) return _foreColor;

				if (_parent == null) return Color.Empty;

				return _parent.ForeColor;
			}
			set
			{
				if (_foreColor == value) return;

				_foreColor = value;
				InvalidateParent();
			}
		}

		[Category("Behavior")]
		[DefaultValue(typeof(Color), "Empty")]
		internal Color BackColor
		{
			get
			{
				if (Color.Empty != _backColor) return _backColor;

				if (_parent == null) return Color.Empty;

				return _parent.BackColor;
			}
			set
			{
				if (_backColor == value) return;

				_backColor = value;
				InvalidateParent();
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Font), "Default")]
		internal Font Font
		{
			get
			{
				// A null font means the parent's font is used. A detached group returns null.
				if (_font != null) return _font;

				if (_parent == null) return null;

				return _parent.Font;
			}
			set
			{
				if (_font == value) return;

				_font = value;
				InvalidateParent();
			}
		}

		[Category("Image")]
		[DefaultValue(true)]
		internal bool SmallImages
		{
			get
			{
				return _isSmallImages;
			}
			set
			{
				if (_isSmallImages == value) return;

				_isSmallImages = value;
				InvalidateParent();
			}
		}

		#endregion

		#region "Internal Properties"

		[ReadOnly(true)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		internal ToolCollection Tools
		{
			get
			{
				// The collection is created on first access with whatever parent is attached at
				// that moment. A later SetListControl does not change the parent it was given.
				return this._tools ?? (this._tools = new ToolCollection(this._parent));
			}
		}

		internal Tool SelectedTool { get; set; }

		[Category("Behavior")]
		[DefaultValue(true)]
		internal bool Enabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (_isEnabled == value) return;

				_isEnabled = value;
				InvalidateParent();
			}
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		internal bool Visible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if (_isVisible == value) return;

				_isVisible = value;
				InvalidateParent();
			}
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		internal RectangleF Bounds
		{
			get
			{
				// The size stays empty until CalcSize runs, so Bounds has zero size before the
				// first layout.
				return new RectangleF(this._location, this._size);
			}
		}

		#endregion

		#region "Internal Methods/Fields"

		/// <summary>
		/// GroupCollection calls this on insert with the listbar and on removal with null. After
		/// detaching, InvalidateParent does nothing, but FindVisibleTools and Edit still
		/// dereference the parent.
		/// </summary>
		internal void SetListControl(GroupListbar sender)
		{
			_parent = sender;
		}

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
				InvalidateParent();
			}
		}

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
				InvalidateParent();
			}
		}

		internal void SetSelectedTool(Tool sender)
		{
			SelectedTool = sender;
		}

		/// <summary>
		/// Rebuilds the VisibleTools snapshot from Tools, keeping only tools whose Visible is true.
		/// Layout is suspended on the parent during the rebuild, so a parent must be attached.
		/// </summary>
		internal void FindVisibleTools()
		{
			this._parent.SuspendLayout();
			this.VisibleTools.Clear();
			this.VisibleTools.AddRange(this.Tools.Cast<Tool>().Where(a => a.Visible).ToArray());
			this._parent.ResumeLayout();
		}

		internal ToolCollection VisibleTools
		{
			get
			{
				return this._visibleTools ?? (this._visibleTools = new ToolCollection(this._parent));
			}
		}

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

		[LocalizedCategory("Layout")]
		internal SizeF Size
		{
			get
			{
				return _size;
			}
		}

		internal void ClearChecked()
		{
			SelectedTool = null;
			// Only check-style buttons are reset. Other tools keep their pressed and hover state.
			foreach (Button tool in this.Tools.OfType<Button>().Where(a => a.ButtonStyle == ButtonStyle.Check))
			{
				tool.Checked = false;
				tool.Pressed = false;
				tool.Hover = false;
			}
		}

		/// <summary>
		/// Width is the widest tool and height is the sum of all tool heights. For tools of 80x20
		/// and 100x24 the result is 100x44. Each tool gets the parent control before it is
		/// measured.
		/// </summary>
		internal SizeF CalcToolsSize(Graphics dc, Rectangle contextRect)
		{
			SizeF toolsSize = SizeF.Empty;
			foreach (Tool tool in this.Tools)
			{
				tool.ParentControl = this._parent;
				var currentToolSize = tool.CalcSize(dc, contextRect);
				if (currentToolSize.Width > toolsSize.Width)
				{
					toolsSize.Width = currentToolSize.Width;
				}
				toolsSize.Height = toolsSize.Height + currentToolSize.Height;
			}
			return toolsSize;
		}

		[Category("Behavior")]
		[DefaultValue(true)]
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

		[Category("Behavior")]
		[DefaultValue(typeof(StringAlignment), "Near")]
		internal StringAlignment TextAlignment
		{
			get
			{
				return _textAlignment;
			}
			set
			{
				if (_textAlignment == value) return;

				_textAlignment = value;
				// Repaints the group's current bounds without calling PerformLayout, unlike the
				// other setters.
				if (_parent != null)
				{
					_parent.Invalidate(Rectangle.Round(Bounds));
				}
			}
		}

		internal void Edit()
		{
			_parent.EditCaption.Group(this);
			_parent.EditCaption.ShowEdit();
		}

		/// <summary>
		/// NoWrap measures the caption as a single line. The result is stored in _size, so Bounds
		/// reflects it. For a 200-wide area and a 13-high caption with the default padding of 4,
		/// the size is 198x21.
		/// </summary>
		internal SizeF CalcSize(Graphics dc, Rectangle contextRect)
		{
			_size = SizeF.Empty;
			SizeF titleSize;
			using (var sf = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = _textAlignment;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				titleSize = dc.MeasureString(_text, Font, contextRect.Size, sf);
			}
			_size = new SizeF(contextRect.Width - 2, titleSize.Height + 2 * _verticalPadding);

			return _size;
		}

		internal void Draw(Graphics dc)
		{
			RectangleF rcGroup = Bounds;
			// Nothing is painted when the group lies outside the visible clip region.
			if ( !dc.IsVisible(rcGroup) ) return;
			ButtonPainter.DrawButton(dc, rcGroup, _isPressed ? ButtonState.Pushed : ButtonState.Normal);
			// The hover edge is drawn only when the group is not pressed.
			if (_isHover && !_isPressed)
			{
				DrawHover(dc, rcGroup);
			}
			using(var sf = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = _textAlignment;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				// A disabled group draws its caption in GrayText, whatever its ForeColor is.
				using(var sb = new SolidBrush( _isEnabled ? ForeColor : SystemColors.GrayText))
				{
					dc.DrawString(_text, Font, sb, rcGroup, sf);
				}
			}
		}

		internal void DrawHover(Graphics dc)
		{
			DrawHover(dc, Bounds);
		}

		/// <summary>
		/// Draws a dark outer line on the right and bottom edges, plus a lighter line one pixel
		/// inside each of them.
		/// </summary>
		internal void DrawHover(Graphics dc, RectangleF rcGroup)
		{
			using (Pen pen = new Pen(SystemColors.ControlDarkDark, 1))
			{
				dc.DrawLine(pen, rcGroup.Right - 1, rcGroup.Top, rcGroup.Right - 1, rcGroup.Bottom - 1);
			}
			using (Pen pen = new Pen(SystemColors.ControlDarkDark, 1))
			{
				dc.DrawLine(pen, rcGroup.Left, rcGroup.Bottom - 1, rcGroup.Right - 1, rcGroup.Bottom - 1);
			}
			using (Pen pen = new Pen(SystemColors.ControlDark, 1))
			{
				dc.DrawLine(pen, rcGroup.Right - 2, rcGroup.Top + 1, rcGroup.Right - 2, rcGroup.Bottom - 1);
				dc.DrawLine(pen, rcGroup.Left + 2, rcGroup.Bottom - 2, rcGroup.Right - 2, rcGroup.Bottom - 2);
			}
		}

		/// <summary>
		/// start and last are inclusive positions among visible tools. For start 2 and last 4,
		/// count is 3, and the third to fifth visible tools are drawn. Any exception ends drawing
		/// of the rest without propagating.
		/// </summary>
		internal void DrawTools(Graphics dc, int start, int last)
		{
			try
			{
				int count = last - start + 1;
				foreach (Tool tool in ((IEnumerable)this.VisibleTools).Cast<Tool>().Where(f => f != null && f.Visible).Skip(start).Take(count))
				{
					tool.Draw(dc, PointF.Empty);
				}
			}
			catch (Exception)
			{
			}
		}

		internal bool FlatLook
		{
			set
			{
				foreach (Tool tool in this.Tools)
				{
					tool.FlatLook = value;
				}
			}
		}

		/// <summary>
		/// The write order is text, fore ARGB, back ARGB, enabled, visible, vertical and horizontal
		/// padding as shorts, small images, reorder, alignment as int, a font flag with the font,
		/// then a tool count. Load must read the same sequence.
		/// </summary>
		internal void Save(BinaryWriter writer)
		{
			writer.Write(_text);
			// Empty colors are saved as their ARGB value of zero, which Load maps back to
			// Color.Empty so they keep inheriting the parent's colors.
			writer.Write(_foreColor.ToArgb());
			writer.Write(_backColor.ToArgb());
			writer.Write(_isEnabled);
			writer.Write(_isVisible);
			writer.Write(_verticalPadding);
			writer.Write(_horizontalPadding);
			writer.Write(_isSmallImages);
			writer.Write(_reorder);
			writer.Write((int) _textAlignment);

			bool isFontSet = _font != null;
			writer.Write(isFontSet);
			if (isFontSet)
			{
				FontTools.Save(writer, _font);
			}

			// Each tool is preceded by a type code: 1 for LinkButton and 0 for Button. LinkButton
			// is tested first so that it gets code 1 even if it derives from Button.
			writer.Write(this.Tools.Count);
			foreach (Tool tool in this.Tools)
			{
				int toolType;
				if (tool is LinkButton)
				{
					toolType = 1;
					writer.Write(toolType);
					tool.Save(writer);
				}
				else if (tool is Button)
				{
					toolType = 0;
					writer.Write(toolType);
					tool.Save(writer);
				}
			}

		}

		internal void Load(BinaryReader reader)
		{
			_text = reader.ReadString();
			int foreArgb = reader.ReadInt32();
			_foreColor = foreArgb == 0 ? Color.Empty : Color.FromArgb(foreArgb);
			int backArgb = reader.ReadInt32();
			_backColor = backArgb == 0 ? Color.Empty : Color.FromArgb(backArgb);
			_isEnabled = reader.ReadBoolean();
			_isVisible = reader.ReadBoolean();
			// ReadInt16 pairs with the short padding fields written by Save.
			_verticalPadding = reader.ReadInt16();
			_horizontalPadding = reader.ReadInt16();
			_isSmallImages = reader.ReadBoolean();
			_reorder = reader.ReadBoolean();
			_textAlignment = (StringAlignment) reader.ReadInt32();

			bool isFontSet = reader.ReadBoolean();
			if (isFontSet)
			{
				_font = FontTools.Load(reader);
			}

			int toolsCount = reader.ReadInt32();
			for (int i = 0; i < toolsCount; i++)
			{
				int toolType = reader.ReadInt32();
				// These codes match the ones Save writes before each tool.
				switch (toolType)
				{
					case 0:
						var button = new Button();
						button.Load(reader);
						Tools.Add(button);
						break;
					case 1:
						var linkButton = new LinkButton();
						linkButton.Load(reader);
						Tools.Add(linkButton);
						break;
				}
			}
		}

		#endregion

		#region "Private Methods"

		/// <summary>
		/// Lays out the listbar again before repainting, so the group's new bounds are used for the
		/// invalidated area. Does nothing for a detached group.
		/// </summary>
		private void InvalidateParent()
		{
			if (_parent == null) return;

			_parent.PerformLayout();
			_parent.Invalidate(Rectangle.Round(Bounds));
		}

		#endregion

		private GroupListbar _parent;
		private string _text = "Group";
		private Color _foreColor = Color.Empty;
		private Color _backColor = Color.Empty;
		private PointF _location;
		private SizeF _size = SizeF.Empty;
		private ToolCollection _tools;
		private ToolCollection _visibleTools;
		private Font _font;
		private bool _isPressed;
		private bool _isHover;
		private bool _isEnabled = true;
		private bool _isVisible = true;
		private bool _reorder = true;

		private bool _isSmallImages = true;
		private short _verticalPadding = 4;
		private short _horizontalPadding = 3;
		private StringAlignment _textAlignment = StringAlignment.Center;
	}
	#endregion

	#region "GroupCollection" class

	/// <summary>
	/// Keeps the owning listbar so that groups can be attached, detached and relaid out as the list
	/// changes.
	/// </summary>
	[Serializable]
	internal sealed class GroupCollection : System.Collections.ObjectModel.Collection<Group>
	{
		private readonly GroupListbar _parent;

		internal GroupCollection(GroupListbar parent)
		{
			_parent = parent;
		}

		internal bool FlatLook
		{
			set
			{
				foreach (Group group in this)
				{
					group.FlatLook = value;
				}
			}
		}

		/// <summary>
		/// A null list throws. Each group goes through Add, so InsertItem attaches it and relays
		/// out the listbar once per group.
		/// </summary>
		internal void AddRange(IList<Group> groups)
		{
			if(null == groups)
			{
				throw new ArgumentNullException();
			}

			foreach(Group group in groups)
			{
				this.Add(group);
			}
		}

		#region Overridden protected methods

		protected override void InsertItem(int index, Group item)
		{
			if (item == null)
			{
				// Null groups are rejected before insertion.
				throw new NullReferenceException("Cannot add null group to collection");
			}
			base.InsertItem(index, item);
			// The group is attached only after the base insert succeeds.
			item.SetListControl(_parent);
			InvalidateParent();
		}

		protected override void RemoveItem(int index)
		{
			// The group is detached before removal. If it was the selected group and other groups
			// remain, the selection is cleared here; if none remain, InvalidateParent clears it.
			var group = this.Items[index];
			group.SetListControl(null);
			base.RemoveItem(index);
			if (Count > 0 && group == _parent.Selected)
				_parent.Selected = null;
			InvalidateParent();
		}

		protected override void ClearItems()
		{
			foreach(var group in this.Items)
			{
				group.SetListControl(null);
			}
			base.ClearItems();
			InvalidateParent();
		}

		#endregion

		#region Internal Methods

		internal void Save(BinaryWriter writer)
		{
			writer.Write(Count);
			foreach (Group group in this)
			{
				group.Save(writer);
			}
		}

		internal void Load(BinaryReader reader)
		{
			// Clear detaches the existing groups first. Each new group is added before it loads,
			// so its Tools collection is created while it is already attached to the listbar.
			this.Clear();
			Group group;
			int groupsCount = reader.ReadInt32();
			for (int i = 0; i < groupsCount; i++)
			{
				group = new Group();
				this.Add(group);
				group.Load(reader);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// An empty collection clears the listbar's selection, and then the whole listbar is laid
		/// out and repainted.
		/// </summary>
		private void InvalidateParent()
		{
			if (this.Count == 0)
				_parent.Selected = null;
			_parent.PerformLayout();
			_parent.Invalidate();
		}

		#endregion

	}

	#endregion
}
