namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// An image buffer together with its checksum and a usage count.
    /// </summary>
    internal sealed class PictureData
    {
        #region enum PictureType

        internal enum PictureType : short
        {
            Emf = 2,
            Bmp = 7,
            Png = 6,
            Jpg = 5,
        }
        #endregion PictureType

        #region Fields

        readonly byte[] m_data;
        readonly ImageCrc m_crc;
        /// <summary>
        /// Starts at 1 because the creator counts as the first user; callers adjust it through
        /// RefCount.
        /// </summary>
        int m_refCount = 1;
        PictureType m_type;
        readonly bool m_autoSize;
        #endregion Fields

        #region Properties

        /// <summary>
        /// The buffer with the data.
        /// </summary>
        public byte[] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Crc object.
        /// </summary>
        public ImageCrc Crc
        {
            get { return m_crc; }
        }

        /// <summary>
        /// Reference count.
        /// </summary>
        public int RefCount
        {
            get { return m_refCount; }
            set { m_refCount = value; }
        }

        /// <summary>
        /// Image's format type.
        /// </summary>
        public PictureType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Flag shows if the image should be automatically resized
        /// to fit the cells.
        /// </summary>
        public bool AutoSize
        {
            get { return m_autoSize; }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// The array is stored without copying, and the checksum is computed once here, so later
        /// changes to the array are not reflected in Crc.
        /// </summary>
        public PictureData(byte[] data, bool autoSize = true)
        {
            m_data = data;
            m_autoSize = autoSize;
            m_crc = new ImageCrc(data);
        }
        #endregion Constructors
    }
}
