using System;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using CalroRenamics.JaldaFen.Ttf;

namespace CalroRenamics.JaldaFen.Ttf
{
    internal sealed class PostTableBuilder
    {
        private readonly byte[] _data;

        public PostTableBuilder(byte[] data)
        {
            if (data == null)
            {
                // Null is rejected so Size and Data can rely on a table buffer being present.
                throw new ArgumentNullException("data");
            }
            _data = data;
        }

        /// <summary>
        /// Gets the size of the table.
        /// </summary>
        /// <value>The size of the table.</value>
        public uint Size
        {
            get
            {
                // _data is never null after construction, so this always returns the array length.
                if (_data != null)
                    return (uint)_data.Length;
                return 0;
            }
        }

        /// <summary>
        /// Gets the data of the table.
        /// </summary>
        /// <value>The data of the table.</value>
        public byte[] Data
        {
            get { return _data; }
        }

        #region Factory Method

        /// <summary>
        /// Creates an empty post table.
        /// </summary>
        public static PostTableBuilder CreateEmptyPostTable()
        {
            //Create a post table with only header information
            byte[] data = new byte[32];
            // Every field after the version stays zero, giving zero italic angle, underline
            // metrics and memory hints.
            System.Array.Clear(data, 0, 32);
            // Version 3.0 (0x00030000) declares that no glyph names follow, so the 32-byte header
            // alone is a complete table.
            Mot.SetULONG(data, 0, 0x00030000);
            return new PostTableBuilder(data);
        }

        #endregion
    }

}
