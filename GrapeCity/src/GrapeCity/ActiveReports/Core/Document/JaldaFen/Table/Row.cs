using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Support;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    /// <summary>
    /// Represents a Row in the <see cref="BaseTable" /> control.
    /// </summary>
    /// <remarks>
    /// It is a good idea to change the related values from Attributes after 
    /// changing their values. This way, you won't loose the modification on subscribed events
    /// (events like PropertyChanged etc.)
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never),
    ToolboxItem(false)]
    public class Row : IQuickSerializable, IComponent, IDisposable, ISite, IServiceProvider
    {
        #region Public Events

        /// <summary>
        /// Fires when the component is disposed by a call to the Dispose method.
        /// </summary>
        public event EventHandler Disposed;

        #endregion

        #region Private Members

        /// <summary>
        /// Serves as the ISite name; the tag name is what gets serialized.
        /// </summary>
        private string name = "Row";
        private string tagName = "TR";
        private CellCollection cells;
        private int sectionRowIndex = 0;
        private int rowIndex = 0;
        internal BaseTable table = null;
        private RowAttributes attributes;
        internal PropertyChangedEventHandler PropertyChanged;
        private int type = 0;
        private bool disposed;
        private ISite parentSite;
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Row" /> class.
        /// </summary>
        public Row()
        {
            this.Attributes.Height.Type = UnitType.Inches;
            this.Attributes.PropertyChanged += OnPropertyChanged;
            // Only the parameterless constructor sets Visible, so a Row built with a type stays
            // invisible.
            this.Visible = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Row" /> class.
        /// </summary>
        /// <param name="type">Type.</param>
        public Row(int type)
        {
            // Unlike the parameterless constructor, this one leaves Visible false.
            this.type = type;
            this.Attributes.Height.Type = UnitType.Inches;
            this.Attributes.PropertyChanged += OnPropertyChanged;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A shallow clone shares its attributes and cells with the source row, so it only
            // drops its references and never detaches or disposes the shared objects.
            if (disposing)
            {
                if (!this.disposed)
                {
                    if (attributes != null)
                    {
                        if (!this.InternalShallowClone)
                        {
                            attributes.PropertyChanged -= OnPropertyChanged;
                            attributes.Dispose();
                        }
                        attributes = null;
                    }
                    if (cells != null)
                    {
                        if (!this.InternalShallowClone)
                        {
                            cells.Dispose();
                        }
                        cells = null;
                    }
                    // Disposed is raised only once, because later calls find the disposed flag
                    // already set.
                    if (Disposed != null)
                    {
                        Disposed(this, EventArgs.Empty);
                    }
                    this.disposed = true;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last row to render.
        /// </summary>
        /// <remarks>
        /// This is exclusively used when Table.PrintRepeatSection is set to False and multi row data added
        /// On Last Row, only draw bottom border of repeat section to the next page
        /// On Non-Last Row, dont draw bottom border repeat section to the next page
        /// </remarks>
        /// <value>
        ///     <c>true</c> if this instance is last row to render; otherwise, <c>false</c>.
        /// </value>
        public bool LastRowToRender { get; internal set; } = false;


        /// <summary>
        /// Specifies whether this Row is a clone of an actual Row.
        /// </summary>
        public bool Cloned { get; set; } = false;


        /// <summary>
        /// Marks a row whose attributes and cells are shared with another row; Dispose then leaves
        /// those objects alone.
        /// </summary>
        internal bool InternalShallowClone { get; set; } = false;

        /// <summary>
        /// Specifies the Tag name of this Row.
        /// </summary>
        [Category("Data"),
        Browsable(false)]
        public string TagName
        {
            get { return tagName; }
        }

        /// <summary>
        /// Specifies the Type of the Row.
        /// </summary>
        [Browsable(false),
        DesignOnly(true)]
        public int Type
        {
            get { return type; }
        }

        /// <summary>
        /// Specifies whether this Row is Visible at run time.
        /// </summary>
        [Browsable(false),
        DesignOnly(true)]
        public bool Visible { get; set; } = false;

        /// <summary>
        /// Specifies the Height of this Row.
        /// </summary>
        [Category("Layout")]
        public float Height
        {
            get
            {
                return Attributes.Height.Value;
            }
            set
            {
                // The value -1 means automatic height; any other value, including zero and
                // negatives, is stored in inches.
                if (value == -1)
                {
                    Attributes.Height.Type = UnitType.Auto;
                    Attributes.Height.Value = -1;
                }
                else
                {
                    Attributes.Height.Type = UnitType.Inches;
                    Attributes.Height.Value = value;
                }
            }
        }

        /// <summary>
        /// Specifies the default font of the Row control.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(typeof(Font), "Arial")]
        public Font Font
        {
            get { return Attributes.Font; }
            set { Attributes.Font = value; }
        }

        /// <summary>
        /// Specifies the default background color of the Row control.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(typeof(Color), "Transparent")]
        public Color BackColor
        {
            get { return Attributes.BackColor; }
            set { Attributes.BackColor = value; }
        }

        /// <summary>
        /// Specifies the default text color of the Row control.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(typeof(Color), "Black")]
        public Color ForeColor
        {
            get { return Attributes.ForeColor; }
            set { Attributes.ForeColor = value; }
        }

        /// <summary>
        /// Specifies the Border of the Row.
        /// </summary>
        [Category("Appearance")]
        public Border Border
        {
            get { return Attributes.Border; }
            set { Attributes.Border = value; }
        }

        /// <summary>
        /// Contains a collection of the <see cref="TableCell" /> elements of the Row.
        /// </summary>
        [Browsable(false)]
        public CellCollection Cells
        {
            get
            {
                // Created on first access and hooked up so that cell changes reach this row's
                // OnPropertyChanged.
                if (cells == null)
                {
                    cells = new CellCollection();
                    cells.Row = this;
                    cells.PropertyChanged += OnPropertyChanged;
                }
                return cells;
            }
            set
            {
                // The old collection is unhooked before it is replaced so it stops raising events
                // into this row; a null value is allowed and the getter then creates a new empty
                // collection.
                if (cells != null)
                {
                    cells.PropertyChanged -= OnPropertyChanged;
                }
                cells = value;
                if (cells != null)
                {
                    cells.PropertyChanged += OnPropertyChanged;
                }
            }
        }

        #endregion

        #region Internal Properties

        internal virtual ISite ParentSite
        {
            get { return parentSite; }
            set { this.parentSite = value; }
        }

        #endregion

        #region Implementation of ISite

        IComponent ISite.Component
        {
            get { return this; }
        }

        IContainer ISite.Container
        {
            get { return (this.parentSite != null ? this.parentSite.Container : null); }
        }

        bool ISite.DesignMode
        {
            get { return (this.parentSite != null ? this.parentSite.DesignMode : false); }
        }

        string ISite.Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        #region Implementation of IServiceProvider

        object IServiceProvider.GetService(Type serviceType)
        {
            return (this.parentSite != null ? this.parentSite.GetService(serviceType) : null);
        }

        #endregion

        #region Implementation of IComponent

        /// <summary>
        /// The row acts as its own site, so assigning a site does nothing.
        /// </summary>
        ISite IComponent.Site
        {
            get { return this; }
            set { }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Specifies the Row attributes specific to the <see cref="TableCell" /> class.
        /// </summary>
        public RowAttributes Attributes
        {
            get
            {
                // Created lazily with a back-reference so colour and font changes can be pushed
                // down to the cells.
                if (attributes == null)
                {
                    attributes = new RowAttributes();
                    attributes.row = this;
                }
                return attributes;
            }
            set
            {
                // A replacement set here gets neither the back-reference nor the change
                // subscription that the constructors set up.
                attributes = value;
            }
        }

        internal int SectionRowIndex
        {
            get { return this.sectionRowIndex; }
            set { this.sectionRowIndex = value; }
        }

        public int RowIndex
        {
            get { return this.rowIndex; }
            set { this.rowIndex = value; }
        }

        public BaseTable Table
        {
            get { return this.table; }
            set
            {
                this.table = value;
                // Reading Cells here creates the collection if it does not exist yet, so the table
                // reference always reaches the cells.
                Cells.Table = table;
            }
        }

        #endregion

        #region Internal Public Properties

        /// <summary>
        /// Specifies the internal type.
        /// </summary>
        internal int InternalType
        {
            set { this.type = value; }
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Uses the attributes field directly rather than the lazy property, so this needs the
        /// attributes to exist already; the constructors create them.
        /// </summary>
        internal virtual void Save(BinaryWriter writer, short fileVersion)
        {
            writer.Write(this.tagName);
            this.attributes.Save(writer, fileVersion);
            this.Cells.Save(writer, fileVersion);
        }

        internal virtual void Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
        {
            this.tagName = reader.ReadString();
            this.attributes.Load(reader, fileVersion);
            this.Cells.Load(reader, fileVersion, imageConverterService);
        }

        void IQuickSerializable.QuickSave(BinaryWriter writer)
        {
            QuickSave(writer);
        }

        /// <summary>
        /// Saves this table part to the specified stream.
        /// </summary>
        /// <param name="writer">The stream to save current table part.</param>
        protected internal virtual void QuickSave(BinaryWriter writer)
        {
            // The field order here must match QuickLoad exactly.
            writer.Write(this.tagName);
            writer.Write(this.Cloned);
            writer.Write(this.LastRowToRender);

            // Attributes are always written with format version 8 regardless of the document's
            // version, and QuickLoad reads them back with the same fixed value.
            const short fileVersion = 8;
            this.attributes.Save(writer, fileVersion);

            ((IQuickSerializable)(this.Cells)).QuickSave(writer);
        }

        void IQuickSerializable.QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
        {
            QuickLoad(deviceInfo, reader);
        }

        /// <summary>
        /// Loads this table part from the specified stream.
        /// </summary>
        /// <param name="deviceInfo">The <see cref="DeviceInfo">DeviceInfo</see> to calculate the actual bounds of controls.</param>
        /// <param name="reader">The stream to load the table part from.</param>
        protected internal virtual void QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
        {
            this.tagName = reader.ReadString();
            this.Cloned = reader.ReadBoolean();
            this.LastRowToRender = reader.ReadBoolean();

            const short fileVersion = 8;
            this.attributes.Load(reader, fileVersion);

            ((IQuickSerializable)(this.Cells)).QuickLoad(deviceInfo, reader);
        }

        #endregion

        #region XML Save/Load

        internal virtual bool WriteXml(XmlElement rowNode)
        {
            Attributes.WriteXml(rowNode);

            XmlElement cellsNode = rowNode.OwnerDocument.CreateElement("Cells");
            rowNode.AppendChild(cellsNode);
            Cells.WriteXml(cellsNode);

            return true;
        }

        internal virtual bool ReadXml(XmlNode rowNode)
        {
            Attributes.ReadXml(rowNode);

            // Expects the Cells element to be the first child of the row node, as WriteXml appends
            // it after the attribute data.
            XmlNode cellsNode = rowNode.FirstChild;
            Cells.ReadXml(cellsNode);
            return true;
        }

        #endregion

        /// <summary>
        /// Present Row element with string format.
        /// </summary>
        /// <returns>string format of Row element.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\tRow - Number of Cells: {0}\r\n", Cells.Count);
            foreach (ITableCell tableCell in Cells)
            {
                sb.AppendFormat("\t\t{0}", tableCell.ToString());
            }
            return sb.ToString();
        }

        internal void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the row's border is copied onto every cell border, with cell events
            // frozen so that each copy does not raise its own notification.
            if (sender is Border && this.Border == sender)
            {
                if (this.table != null)
                {
                    // Layout stays suspended while the cells are updated, so the table relays out
                    // once at the end.
                    this.table.SuspendLayout();
                }

                PropertyDescriptor pd = TypeDescriptor.GetProperties(sender.GetType())[e.PropertyName];
                object value = pd.GetValue(sender);
                int count = this.Cells.Count;
                for (int i = 0; i < count; i++)
                {
                    ITableCell cell = this.cells[i];
                    if (cell.Attributes.Border != null)
                    {
                        try
                        {
                            cell.Attributes.freezeEvents = true;
                            pd.SetValue(cell.Attributes.Border, value);
                        }
                        finally
                        {
                            cell.Attributes.freezeEvents = false;
                        }
                    }
                }

                if (this.table != null)
                {
                    this.table.ResumeLayout();
                }
            }

            if (PropertyChanged != null)
            {
                // Notifications are passed on only while the row belongs to a table whose layout
                // is not suspended; a row without a table never forwards them.
                if (this.table != null && !this.table.IsLayoutSuspended)
                {
                    PropertyChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Creates a shallow copy of the Row.
        /// </summary>
        /// <returns>The Row that will be the clone of this Row.</returns>
        public virtual Row ShallowClone()
        {
            // The clone shares its attributes object and the cells' contents with this row;
            // InternalShallowClone keeps its Dispose from tearing them down.
            return new Row() { Cloned = true, table = this.table, cells = this.cells.ShallowClone(), attributes = this.attributes, InternalShallowClone = true };
        }

        /// <summary>
        /// Creates a deep copy of the Row.
        /// </summary>
        /// <returns>The Row that will be the clone of this Row.</returns>
        public virtual Row Clone()
        {
            // The attributes are cloned and linked back to the clone, so colour and font changes
            // on the clone are pushed to its cells.
            Row retRow = new Row();
            retRow.Cloned = true;
            retRow.table = this.table;
            retRow.cells = this.cells.Clone();
            if (attributes != null)
            {
                retRow.attributes.PropertyChanged -= retRow.OnPropertyChanged;
                retRow.attributes = attributes.Clone();
                retRow.attributes.row = retRow;
                retRow.attributes.PropertyChanged += retRow.OnPropertyChanged;
            }
            return retRow;
        }
    }
}
