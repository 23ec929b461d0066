/*
 * Group models one header of a GroupListbar: it stores the header text, appearance settings and
 * the tools listed under it. When its own color or font is unset it takes the owning bar's values.
 * Most setters call InvalidateParent, which asks the bar to lay out again and repaint this header.
 * The bar places each group by setting Location, calls CalcSize to fix its height, and then calls
 * Draw for the header and DrawTools for a slice of the tools that FindVisibleTools has picked out.
 * Save and Load write and read a binary layout that must match field for field, while
 * ISerializable keeps only the text and the tools.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Represents particular group of the GroupList control.
    /// </summary>
    [Serializable]
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public sealed class Group : Component, ISerializable
    {
        private string _text = "Group";
        /// <summary>
        /// Owning bar; it stays null until SetListControl is called. The color and font getters
        /// fall back to it, and InvalidateParent, FindVisibleTools and Edit all work through it.
        /// </summary>
        private GroupListbar _parent;
        /// <summary>
        /// Set from outside through Location. Together with _size it forms Bounds, which is where
        /// drawing happens and which area is invalidated.
        /// </summary>
        private PointF _location;
        private ToolCollection _tools;
        /// <summary>
        /// Visible subset of _tools. It is rebuilt only by FindVisibleTools and read by DrawTools.
        /// </summary>
        private ToolCollection _visibleTools;
        private Font _font;
        /// <summary>
        /// Color.Empty means "inherit from the parent bar". Save writes it as ARGB zero and Load
        /// turns zero back into Empty.
        /// </summary>
        private Color _foreColor = Color.Empty;
        private Color _backColor = Color.Empty;
        /// <summary>
        /// Set only by CalcSize, so Bounds has zero size until the group has been measured once.
        /// </summary>
        private SizeF _size = SizeF.Empty;
        
        private bool _isEnabled = true;
        private bool _isVisible = true;
        private bool _isPressed;
        private bool _isHover;
        private bool _reorder = true;
        private bool _isSmallImages = true;
        /// <summary>
        /// Added once above and once below the measured text height in CalcSize.
        /// </summary>
        private short _verticalPadding = 4;
        private short _horizontalPadding = 3;
        private StringAlignment _textAlignment = StringAlignment.Center;

        /// <summary>
        /// Deserialization constructor. It reads only the two keys that GetObjectData writes. Every
        /// other field keeps its declared initializer, and _parent stays null until SetListControl
        /// is called.
        /// </summary>
        private Group(SerializationInfo info, StreamingContext context)
        {
            _text = info.GetString("text");
            _tools = (ToolCollection)info.GetValue("Tools", typeof(ToolCollection));
        }

        /// <summary>
        /// The key names "text" and "Tools" must match the ones read by the deserialization
        /// constructor.
        /// </summary>
        [SecurityCritical, SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("text", _text);
            info.AddValue("Tools", _tools);
        }

        internal Group()
        {
        }

        /// <summary>
        /// Gets or sets text of the group.
        /// </summary>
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
                // Returning on an equal value skips a needless layout and repaint of the parent
                // bar.
                if (_text == value)
                    return;
                _text = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets or sets text color of the group.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(typeof(Color), "Empty")]
        internal Color ForeColor
        {
            get
            {
                // An explicit color wins. Otherwise the parent bar's ForeColor is used, and with
                // no parent the result is Empty. For example, if _foreColor is Empty and the bar's
                // ForeColor is Black, the getter returns Black.
                if (Color.Empty != _foreColor)
                    return _foreColor;
                return _parent == null ? Color.Empty : _parent.ForeColor;
            }
            set
            {
                if (_foreColor == value)
                    return;
                _foreColor = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets or sets back color of the group.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(typeof(Color), "Empty")]
        internal Color BackColor
        {
            get
            {
                // Same inheritance rule as ForeColor: the explicit color, else the parent's
                // BackColor, else Empty.
                if (Color.Empty != _backColor)
                    return _backColor;
                return _parent == null ? Color.Empty : _parent.BackColor;
            }
            set
            {
                if (_backColor == value)
                    return;
                _backColor = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets or sets font of the group.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Font), "Default")]
        internal Font Font
        {
            get
            {
                // With no explicit font and no parent this returns null, which then reaches
                // MeasureString and DrawString.
                if (_font != null)
                    return _font;
                return _parent == null ? null : _parent.Font;
            }
            set
            {
                if (_font == value)
                {
                    return;
                }
                _font = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets or sets image size for tools of the group.
        /// </summary>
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
                if (_isSmallImages == value)
                    return;
                _isSmallImages = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets tool collection.
        /// </summary>
        [ReadOnly(true)]
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        internal ToolCollection Tools
        {
            get
            {
                // Created on first access with whatever _parent holds at that moment. A later
                // SetListControl does not update the collection's parent.
                return _tools ?? (_tools = new ToolCollection(_parent));
            }
        }

        /// <summary>
        /// Gets or sets selected tool of the group.
        /// </summary>
        internal Tool SelectedTool { get; set; }

        #region Properties for internal use

        /// <summary>
        /// Shows whether the group is enabled or not.
        /// </summary>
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
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Shows whether the group is visible or not.
        /// </summary>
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
                if (_isVisible == value)
                    return;
                _isVisible = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets bounds of the group.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        internal RectangleF Bounds
        {
            get
            {
                // Combines Location, which the layout assigns, with the size last computed by
                // CalcSize.
                return new RectangleF(_location, _size);
            }
        }

        /// <summary>
        /// Sets ListControl.
        /// </summary>
        /// <param name="control">ListControl.</param>
        internal void SetListControl(GroupListbar control)
        {
            // Only stores the reference; nothing is laid out or repainted here. The collection
            // that owns the group calls this when the group is added and again with null when it
            // is removed.
            _parent = control;
        }

        /// <summary>
        /// Gets or sets a value which specifies whether the Group is pressed.
        /// </summary>
        internal bool Pressed
        {
            get
            {
                return _isPressed;
            }
            set
            {
                if (_isPressed == value)
                    return;
                _isPressed = value;
                InvalidateParent();
            }
        }

        /// <summary>
        /// Gets or sets a value which specifies whether the Group is hover or not.
        /// </summary>
        internal bool Hover
        {
            get
            {
                return _isHover;
            }
            set
            {
                if (_isHover == value)
                    return;
                _isHover = value;
                InvalidateParent();
            }
        }
        #endregion

        /// <summary>
        /// Sets selected tool.
        /// </summary>
        /// <param name="Tool">Selected Tool.</param>
        internal void SetSelectedTool(Tool Tool)
        {
            SelectedTool = Tool;
        }

        /// <summary>
        /// Finds visible tools.
        /// </summary>
        internal void FindVisibleTools()
        {
            // Needs a non-null parent. Layout is suspended while the visible list is emptied and
            // refilled, so the bar does not lay out a half-built list.
            _parent.SuspendLayout();
            VisibleTools.Clear();
            // The visible list keeps the order of Tools and leaves out tools whose Visible is
            // false. ToArray takes a snapshot before the range is added.
            VisibleTools.AddRange(Tools.Cast<Tool>().Where(a => a.Visible).ToArray());
            _parent.ResumeLayout();
        }

        /// <summary>
        /// Gets collection of the visible tools.
        /// </summary>
        internal ToolCollection VisibleTools
        {
            get
            {
                return _visibleTools ?? (_visibleTools = new ToolCollection(_parent));
            }
        }

        /// <summary>
        /// Gets or sets location of the group.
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
        /// Size of the list box element in pixels.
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
        /// Clears the tools checked status.
        /// </summary>
        internal void ClearChecked()
        {
            // The selection is cleared every time, even if no check-style button exists.
            SelectedTool = null;
            // Only buttons with ButtonStyle.Check are reset. Other tools and push-style buttons
            // keep their state.
            foreach (Button button in Tools.OfType<Button>().Where(a => a.ButtonStyle == ButtonStyle.Check))
            {
                button.Checked = false;
                button.Pressed = false;
                button.Hover = false;
            }
        }

        /// <summary>
        /// The result is as wide as the widest tool and as tall as all tool heights added together.
        /// For example, tools measuring 40×20 and 60×18 give 60×38. Every tool in Tools is
        /// measured, hidden ones included.
        /// </summary>
        internal SizeF CalcToolsSize(Graphics graphic, Rectangle adjustedRect)
        {
            var toolSize = SizeF.Empty;
            foreach (Tool item in Tools)
            {
                // Each tool is given the bar before it is measured, so its own CalcSize can use
                // the bar.
                item.ParentControl = _parent;
                var size = item.CalcSize(graphic, adjustedRect);
                if (size.Width > toolSize.Width)
                    toolSize.Width = size.Width;
                toolSize.Height += size.Height;
            }
            return toolSize;
        }

        #region Category Properties

        /// <summary>
        /// Gets or sets a value indicating whether the group allows reordering.
        /// </summary>
        /// <value>True if the group allows reordering; otherwise, false.</value>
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
                // Unlike most setters, this one does not trigger a layout or a repaint.
                _reorder = value;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets alignment of the group text.
        /// </summary>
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
                if (_textAlignment == value)
                {
                    return;
                }
                _textAlignment = value;
                // Only this header's area is repainted. No layout is requested because the size
                // that CalcSize returns does not depend on the alignment.
                if (_parent != null)
                {
                    _parent.Invalidate(Rectangle.Round(Bounds));
                }
            }
        }
        internal void Edit()
        {
            // Needs a parent. The bar's caption editor is pointed at this group before it is
            // shown.
            _parent.EditCaption.Group(this);
            _parent.EditCaption.ShowEdit();
        }
        internal SizeF CalcSize(Graphics graphics, Rectangle adjustedRect)
        {
            // The width comes from the available rectangle minus 2. The height is the single-line
            // text height plus padding on both sides. For example, a 200-pixel-wide rectangle,
            // 15-pixel text and padding 4 give 198×23.
            _size = SizeF.Empty;
            SizeF textSize;
            using (var drawFormat = (StringFormat)StringFormat.GenericDefault.Clone())
            {
                drawFormat.LineAlignment = StringAlignment.Center;
                drawFormat.Alignment = _textAlignment;

                // NoWrap keeps the measurement to one line, so long text does not make the header
                // taller.
                drawFormat.FormatFlags = StringFormatFlags.NoWrap;
                textSize = graphics.MeasureString(_text, Font, adjustedRect.Size, drawFormat);
            }
            _size = new SizeF(adjustedRect.Width - 2, textSize.Height + 2 * _verticalPadding);
            return _size;
        }

        /// <summary>
        /// Draws the group header on the graphics.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        internal void Draw(Graphics graphics)
        {
            var bounds = Bounds;
            // Returns early when the header lies wholly outside the clip region, skipping the
            // button, hover and text work.
            if (!graphics.IsVisible(bounds))
                return;
            // The header is drawn as a button, shown sunken while Pressed is true.
            GrapeCity.ActiveReports.Design.Win.Internal.ButtonRenderer.DrawButton(graphics, bounds, _isPressed ? System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal);
            
            // The hover edge is drawn only when the header is hovered and not pressed, because a
            // pushed button already has its own look.
            if (_isHover)
            {
                if (!_isPressed)
                {
                    DrawHover(graphics, bounds);
                }
            }
            using (var sformat = (StringFormat)StringFormat.GenericDefault.Clone())
            {
                sformat.LineAlignment = StringAlignment.Center;
                sformat.Alignment = _textAlignment;
                sformat.FormatFlags = StringFormatFlags.NoWrap;
                // The width is fixed by CalcSize, so text that is too long is cut with an ellipsis
                // instead of wrapping.
                sformat.Trimming = StringTrimming.EllipsisCharacter;
                // A disabled group always uses GrayText, whatever its own or inherited ForeColor
                // is.
                using (var brText = new SolidBrush(_isEnabled ? ForeColor : SystemColors.GrayText))
                {
                    graphics.DrawString(_text, Font, brText, bounds, sformat);
                }
            }
        }


        /// <summary>
        /// Overload that draws the hover edge at the group's current Bounds.
        /// </summary>
        internal void DrawHover(Graphics graphics)
        {
            DrawHover(graphics, Bounds);
        }

        /// <summary>
        /// Draws a two-pixel shadow on the right and bottom edges: an outer ControlDarkDark line
        /// and, one pixel inside it, a ControlDark line.
        /// </summary>
        internal void DrawHover(Graphics graphics, RectangleF bounds)
        {
            using (var clDark = new Pen(SystemColors.ControlDarkDark))
                graphics.DrawLine(clDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
            using (var clDark = new Pen(SystemColors.ControlDarkDark))
                graphics.DrawLine(clDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);

            using (var cl = new Pen(SystemColors.ControlDark))
            {
                graphics.DrawLine(cl, bounds.Right - 2, bounds.Top + 1, bounds.Right - 2, bounds.Bottom - 1);
                graphics.DrawLine(cl, bounds.Left + 2, bounds.Bottom - 2, bounds.Right - 2, bounds.Bottom - 2);
            }
        }

        /// <summary>
        /// Draws the visible tools from index firstVisibleElement up to and including
        /// lastVisibleBox. For example, 2 and 5 give countDraw 4, which draws the tools at
        /// positions 2 to 5. If last is below first, countDraw is zero or less and Take draws
        /// nothing. An exception thrown by a tool is caught and ignored, which ends this drawing
        /// pass early.
        /// </summary>
        internal void DrawTools(Graphics graphic, int firstVisibleElement, int lastVisibleBox)
        {
            try
            {
                var countDraw = lastVisibleBox - firstVisibleElement + 1;
                // Null and hidden entries are filtered out again, so the indexes count only tools
                // that pass this check.
                foreach (var tool in VisibleTools
                    .Cast<Tool>()
                    .Where(a => a != null && a.Visible)
                    .Skip(firstVisibleElement)
                    .Take(countDraw))
                {
                    // Each tool is drawn with an empty offset.
                    tool.Draw(graphic, PointF.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write-only. It passes the value to tools that already exist; if _tools was never
        /// created, nothing is stored for tools made later.
        /// </summary>
        internal bool FlatLook
        {
            set
            {
                if (_tools == null)
                    return;
                foreach (Tool item in _tools)
                    item.FlatLook = value;
            }
        }

        internal void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(_text);
            // The raw field values are written, not the inherited ones; "inherit" (Empty) is
            // written as ARGB zero, which Load maps back to Empty. The write order must match
            // Load field for field.
            writer.Write(_foreColor.ToArgb());
            writer.Write(_backColor.ToArgb());
            writer.Write(_isEnabled);
            writer.Write(_isVisible);
            writer.Write(_verticalPadding);
            writer.Write(_horizontalPadding);
            writer.Write(_isSmallImages);
            writer.Write(_reorder);
            writer.Write((int)_textAlignment);
            // A flag is written before the optional font, so Load knows whether any font data
            // follows. An inherited font (null) writes only the flag.
            var hasFont = _font != null;
            writer.Write(hasFont);
            if (hasFont)
                FontSerializer.Save(writer, _font);
            // The count covers every entry in Tools. Each entry that is a LinkButton or a Button
            // then writes an int tag followed by its own data.
            writer.Write(Tools.Count);
            foreach (Tool item in Tools)
            {
                int type;
                // LinkButton is tested first, so a tool that matches both types is written with
                // tag 1 and later read back as a LinkButton.
                if (item is LinkButton)
                {
                    type = 1;
                    writer.Write(type);
                    item.Save(writer);
                }
                else
                    if (item is Button)
                    {
                        type = 0;
                        writer.Write(type);
                        item.Save(writer);
                    }
            }
        }

        internal void Load(System.IO.BinaryReader reader)
        {
            // Reads fields in exactly the order Save writes them; any change to the layout must be
            // made in both methods.
            _text = reader.ReadString();
            int foreArgb = reader.ReadInt32();
            // ARGB zero turns back into Empty, restoring "inherit from parent". Any other value
            // becomes a fixed color.
            _foreColor = foreArgb == 0 ? Color.Empty : Color.FromArgb(foreArgb);
            int backArgb = reader.ReadInt32();
            _backColor = backArgb == 0 ? Color.Empty : Color.FromArgb(backArgb);
            _isEnabled = reader.ReadBoolean();
            _isVisible = reader.ReadBoolean();
            _verticalPadding = (Int16)reader.ReadInt16();
            _horizontalPadding = (Int16)reader.ReadInt16();
            _isSmallImages = reader.ReadBoolean();
            _reorder = reader.ReadBoolean();
            _textAlignment = (StringAlignment)reader.ReadInt32();
            // The font is read only when the flag says one was saved. Otherwise _font keeps its
            // current value.
            bool hasFont = reader.ReadBoolean();
            if (hasFont)
                _font = FontSerializer.Load(reader);
            int toolsCount = reader.ReadInt32();
            // Loaded tools are added after any tools already in the collection; the collection is
            // not cleared first.
            for (int i = 0; i < toolsCount; i++)
            {
                int type = reader.ReadInt32();
                // Tag 0 makes a Button and tag 1 a LinkButton, matching Save. Any other tag adds
                // nothing and reads no further data for that entry.
                switch (type)
                {
                    case 0:
                        Button button = new Button();
                        button.Load(reader);
                        Tools.Add(button);
                        break;
                    case 1:
                        LinkButton link = new LinkButton();
                        link.Load(reader);
                        Tools.Add(link);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing without a parent. Otherwise it asks the bar to lay out again, then
        /// invalidates this header's current Bounds, rounded to whole pixels.
        /// </summary>
        private void InvalidateParent()
        {
            if (_parent == null)
                return;
            _parent.PerformLayout();
            _parent.Invalidate(Rectangle.Round(Bounds));
        }

    }
}
