using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Holds raw shape bytes and an anchor reader parsed from those same bytes.
	/// </summary>
	internal class DrawingShape2 : DrawingShape
	{
		#region Constructors

		public DrawingShape2(byte[] shapeData)
		{
			this.m_data	= shapeData;
			this.m_obj	= new ClientAnchorReader( shapeData );
		}

		/// <summary>
		/// This copy constructor shares the data array, the anchor reader and the record collection
		/// with the source, so edits through either object affect both. Clone makes independent
		/// copies instead.
		/// </summary>
		public DrawingShape2(DrawingShape2 shape)
		{
			this.m_data	= shape.m_data;
			this.m_obj	= shape.m_obj;
			this.m_additionalRecords = shape.m_additionalRecords;
		}
        #endregion

        #region Methods

        public virtual void Write( BinaryWriter bw )
        {
            // Only the raw shape bytes are written; AdditionalRecords are not written here.
            bw.Write( this.m_data );
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the first column
        /// </summary>
        public override int FirstColumn
        {
            get { return this.m_obj.FirstColumn; }
            // Values are truncated to ushort, so a negative value or one above 65535 wraps instead
            // of throwing.
            set { this.m_obj.FirstColumn = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the last column
        /// </summary>
        public override int LastColumn
        {
            get { return this.m_obj.LastColumn; }
            set { this.m_obj.LastColumn = (ushort)value; }
        }

        public override object Clone()
        {
            // The bytes are copied and re-parsed into a new anchor reader. Anchor edits made
            // through the setters on this object reach the clone only if the reader writes them
            // back into m_data.
            return new DrawingShape2((byte[]) this.m_data.Clone())
                   {
                       m_additionalRecords =  (BiffRecordCollection)this.m_additionalRecords.Clone()
                   };
        }

        /// <summary>
        /// Gets or sets the first row
        /// </summary>
        public override int FirstRow
        {
            get { return this.m_obj.FirstRow; }
            set { this.m_obj.FirstRow = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the last row
        /// </summary>
        public override int LastRow
        {
            get { return this.m_obj.LastRow; }
            set { this.m_obj.LastRow = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the position of the picture within the cell
        /// </summary>
        public override int TopInCell
        {
            get { return this.m_obj.TopInCell; }
            // In-cell offsets are truncated to short, so values outside -32768..32767 wrap.
            set { this.m_obj.TopInCell = (short)value; }
        }

        /// <summary>
        /// Gets or sets the left inner most point of the picture in the picture
        /// and not the cell.
        /// </summary>
        public override int LeftInCell
        {
            get { return this.m_obj.LeftInCell; }
            set { this.m_obj.LeftInCell = (short)value; }
        }

        /// <summary>
        /// Gets or sets the bottom inner most point of the picture in the picture
        /// and not the cell.
        /// </summary>
        public override int BottomInCell
        {
            get { return this.m_obj.BottomInCell; }
            set { this.m_obj.BottomInCell = (short)value; }
        }

        /// <summary>
        /// Gets or sets the right inner most point of the picture in the picture
        /// and not the cell.
        /// </summary>
        public override int RightInCell
        {
            get { return this.m_obj.RightInCell; }
            set { this.m_obj.RightInCell = (short)value; }
        }

        public BiffRecordCollection AdditionalRecords
        {
            get { return m_additionalRecords; }
        }

        public bool IsValid { get { return m_obj.IsValid; } }

        #endregion Properties

        #region Fields

        byte[]					m_data;
        ClientAnchorReader		m_obj;
        BiffRecordCollection	m_additionalRecords = new BiffRecordCollection();
        #endregion Fields
    }
}
