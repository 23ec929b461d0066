/*
 * Holds a table row's height, border, font and colours, pushes font and colour changes to every
 * cell of the owning row, and passes change notifications up through PropertyChanged. Changes
 * raised by the owned height and border are forwarded by OnPropertyChanged with their original
 * sender, and Row uses that sender to recognise border edits and copy them to its cells. Values
 * round-trip through a binary format and through XML attributes. Both loaders assign fields
 * directly, so loading neither updates cells nor raises events. ShallowClone shares the height and
 * border with the source, while Clone gives the copy its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Support;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RowAttributes : IDisposable
    {
        #region Public Events
        /// <summary>
        /// Raised by this object's setters and again for changes coming from the owned height and
        /// border; Row subscribes here in its constructors and in Clone.
        /// </summary>
        internal PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private Members

        private Color backColor = Color.Transparent;
        private Color foreColor = Color.Black;
        /// <summary>
        /// ReadXml falls back to this same Arial 10 font when the element carries no font
        /// attribute.
        /// </summary>
        private Font font = new Font("Arial", 10);
        private NumericUnit height;
        private Border border;
        private bool disposed;
        /// <summary>
        /// Set only by ShallowClone; it tells Dispose that the height and border belong to the
        /// source, so Dispose drops the references without unsubscribing or disposing them.
        /// </summary>
        private bool shallowClone;
        /// <summary>
        /// The owning row, set by Row.Attributes and Row.Clone; while it is null, the font and
        /// colour setters change only this object.
        /// </summary>
        internal Row row;
        #endregion

        #region Constructor/Destructor

        #endregion
        /// <summary>
        /// Reading Height here creates the height and subscribes to it, so its changes are
        /// re-raised; Clone and ShallowClone replace this height afterwards.
        /// </summary>
        public RowAttributes()
        {
            this.Height.PropertyChanged += OnPropertyChanged;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The disposed flag makes any later Dispose call a no-op.
                if (!disposed)
                {
                    if (height != null)
                    {
                        // A shallow copy shares the source's height, so unsubscribing or disposing
                        // it here would silence or break the source.
                        if (!shallowClone)
                        {
                            height.PropertyChanged -= OnPropertyChanged;
                            height.Dispose();
                        }
                        height = null;
                    }
                    if (border != null)
                    {
                        if (!shallowClone)
                        {
                            border.PropertyChanged -= OnPropertyChanged;
                        }
                        border = null;
                    }
                    disposed = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Public Properties

        [Category("Layout")]
        public NumericUnit Height
        {
            get
            {
                // Created on first read, and the constructor's read means every instance starts
                // with a height.
                if (height == null)
                {
                    height = new NumericUnit();
                }
                return height;
            }
            set
            {
                // Raises "Height" only when a different instance is assigned; edits to the current
                // height's own values are reported through the forwarded handler instead.
                if (height != value)
                {
                    height = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Height"));
                    }
                }
            }
        }

        [Category("Appearance")]
        public Border Border
        {
            get
            {
                // Created and subscribed lazily, so until this getter runs, Save writes the border
                // flag as false and WriteXml writes BorderNull as true.
                if (border == null)
                {
                    border = new Border();
                    border.PropertyChanged += OnPropertyChanged;
                }
                return border;
            }
            set
            {
                // Moves the subscription from the old border to the new one; "Border" is raised on
                // every assignment, even when the same instance is assigned again.
                if (border != null)
                {
                    border.PropertyChanged -= OnPropertyChanged;
                }
                border = value;
                if (border != null)
                {
                    border.PropertyChanged += OnPropertyChanged;
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Border"));
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Font), "Arial")]
        public Font Font
        {
            get { return font; }
            set
            {
                // Pushes the new font to every cell of the owning row, so a row-level change
                // overrides fonts set on single cells; Row.Cells creates an empty collection if
                // none exists, so a row without cells only raises the event.
                if (font != value)
                {
                    font = value;
                    if (row != null)
                    {
                        int cellCount = row.Cells.Count;
                        for (int i = 0; i < cellCount; i++)
                        {
                            row.Cells[i].Attributes.Font = this.font;
                        }
                    }
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Font"));
                    }
                }
            }
        }

        [Category("Appearance"),
        DefaultValue(typeof(Color), "Transparent")]
        public Color BackColor
        {
            get { return backColor; }
            set
            {
                // Same propagation as Font: setting Red on a row with three cells assigns Red to
                // each of the three cells' attributes, then raises "BackColor" once on this
                // object.
                if (backColor != value)
                {
                    backColor = value;

                    if (row != null)
                    {
                        int cellCount = row.Cells.Count;
                        for (int i = 0; i < cellCount; i++)
                        {
                            row.Cells[i].Attributes.BackColor = this.backColor;
                        }
                    }

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("BackColor"));
                    }
                }
            }
        }

        [Category("Appearance"),
        DefaultValue(typeof(Color), "Black")]
        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                // Propagates to the cells' ForeColor in the same way before raising "ForeColor".
                if (foreColor != value)
                {
                    foreColor = value;

                    if (row != null)
                    {
                        int cellCount = row.Cells.Count;
                        for (int i = 0; i < cellCount; i++)
                        {
                            row.Cells[i].Attributes.ForeColor = this.foreColor;
                        }
                    }

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ForeColor"));
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the colours but shares the border, height and font instances, so edits to the
        /// copy's border or height also change the source. The copy does not subscribe to them, and
        /// row stays unset, so its setters never touch cells.
        /// </summary>
        public RowAttributes ShallowClone()
        {
            var attr = new RowAttributes();
            attr.border = border;
            attr.height = height;
            attr.foreColor = foreColor;
            attr.backColor = backColor;
            attr.font = font;

            attr.shallowClone = true;
            return attr;
        }

        public RowAttributes Clone()
        {
            // The height the constructor subscribed to is detached before it is replaced below, and
            // the cloned border and height are subscribed so both raise change events on the copy.
            RowAttributes attr = new RowAttributes();
            if (border != null)
            {
                attr.border = border.Clone();
                attr.border.PropertyChanged += attr.OnPropertyChanged;
            }
            if (height != null)
            {
                attr.height.PropertyChanged -= attr.OnPropertyChanged;
                attr.height = height.Clone();
                attr.height.PropertyChanged += attr.OnPropertyChanged;
            }

            attr.foreColor = this.foreColor;
            attr.backColor = this.backColor;
            // The font is shared by reference, not cloned, and row is left unset for the caller to
            // link, as Row.Clone does.
            attr.font = this.font;

            return attr;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Binary layout: height, a bool for border presence followed by the border, ARGB back
        /// colour, ARGB fore colour, then the font. Load must read in exactly this order. The
        /// height is written through the property, so one is created if it was missing.
        /// </summary>
        internal void Save(BinaryWriter writer, short fileVersion)
        {
            this.Height.Save(writer);

            if (this.border == null)
            {
                writer.Write(false);
            }
            else
            {
                writer.Write(true);
                this.border.Write(writer, fileVersion);
            }

            writer.Write(this.backColor.ToArgb());
            writer.Write(this.foreColor.ToArgb());
            FontSerializer.WriteFont(this.font, writer);
        }

        internal void Load(BinaryReader reader, short fileVersion)
        {
            this.Height.Load(reader);

            // A false flag drops any current border; a true flag reuses the current border, or
            // creates and subscribes a new one, and then reads into it.
            if (reader.ReadBoolean())
            {
                if (this.border == null)
                {
                    this.border = new Border();
                    this.border.PropertyChanged += OnPropertyChanged;
                }
                this.border.Read(reader, fileVersion);
            }
            else
            {
                this.border = null;
            }

            // Fields are assigned directly rather than through the setters, so cells keep their
            // old colours and font and no PropertyChanged event fires.
            this.backColor = Color.FromArgb(reader.ReadInt32());
            this.foreColor = Color.FromArgb(reader.ReadInt32());
            this.font = FontSerializer.ReadFont(reader);
        }
        #endregion

        #region XML Save/Load

        internal bool WriteXml(XmlElement rowNode)
        {
            // height
            Height.WriteXml("height", rowNode);

            // border
            if (border == null)
            {
                // Written as an explicit flag so ReadXml can tell a null border apart from one
                // that has default values.
                AttributeHelper.WriteBoolAttr(rowNode, "BorderNull", true);
            }
            else
            {
                AttributeHelper.WriteBoolAttr(rowNode, "BorderNull", false);
                border.WriteXml(rowNode);
            }

            // backcolor, forecolor
            if (backColor != Color.Transparent && backColor != Color.Empty)
            {
                // Transparent and Empty back colours are not written at all; ReadXml restores a
                // missing BackColor as Transparent.
                AttributeHelper.WriteColorAttr2(rowNode, "BackColor", backColor);
            }
            if (foreColor != Color.Transparent && foreColor != Color.Empty)
            {
                // A fore colour that is not written is read back as Black.
                AttributeHelper.WriteColorAttr2(rowNode, "ForeColor", foreColor);
            }

            // font
            if (font != null)
            {
                // A null font writes no font attribute, so a later ReadXml sets Arial 10.
                AttributeHelper.WriteFontAttr(rowNode, font);
            }
            return true;
        }

        internal bool ReadXml(XmlNode rowNode)
        {
            // height
            Height.ReadXml("height", rowNode);

            // border
            bool borderWasNull = false;
            // borderWasNull starts false, so an element without a BorderNull attribute is treated
            // as having a border, and the border attributes are read from it.
            AttributeHelper.ReadBool(rowNode, "BorderNull", ref borderWasNull);
            if (!borderWasNull)
            {
                if (border == null)
                {
                    border = new Border();
                    border.PropertyChanged += OnPropertyChanged;
                }
                border.ReadXml(rowNode);
            }
            else
            {
                border = null;
            }

            // backcolor, forecolor
            int colorValue = 0;
            // Missing colour attributes fall back to the field defaults: Transparent for BackColor
            // and Black for ForeColor.
            if (AttributeHelper.ReadInt32(rowNode, "BackColor", ref colorValue))
            {
                backColor = Color.FromArgb(colorValue);
            }
            else
            {
                backColor = Color.Transparent;
            }
            if (AttributeHelper.ReadInt32(rowNode, "ForeColor", ref colorValue))
            {
                foreColor = Color.FromArgb(colorValue);
            }
            else
            {
                foreColor = Color.Black;
            }

            // font
            if (!AttributeHelper.ReadFontAttr(rowNode, ref font))
            {
                font = new Font("Arial", 10);
            }
            return true;
        }

        #endregion XML Save/Load

        /// <summary>
        /// Re-raises with the original sender rather than this object, so Row.OnPropertyChanged can
        /// compare the sender with its Border and copy the changed property to each cell.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }
    }
}
