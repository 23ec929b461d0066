using System;
using System.Diagnostics;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Describes a position of a block of data in a file.
    /// </summary>
    [DebuggerDisplay("{File}, Offset={Offset}, Len={Length}")]
    internal struct FilePointer
    {
        /// <summary>
        /// Defines an empty instance
        /// </summary>
        public static FilePointer Empty = new FilePointer(null, -1);

        /// <summary>
        /// The file info instance.
        /// </summary>
        public readonly FileInfo File;

        /// <summary>
        /// Base position of the block from the begin of the file.
        /// </summary>
        public readonly int Offset;

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="file">The file info object.</param>
        /// <param name="offset">The block offset.</param>
        public FilePointer(FileInfo file, int offset)
        {
            File = file;
            Offset = offset;
        }

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="file">The file info object.</param>
        public FilePointer(FileInfo file) : this(file, 0)
        {
        }

        /// <summary>
        /// Checks if the instance is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return File == null && Offset < 0;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if(!(obj is FilePointer)) return false;
            var other = (FilePointer) obj;
            // FileInfo does not override Equals, so two FileInfo objects for the same path compare
            // unequal here.
            return Equals(File, other.File) && Offset.Equals(other.Offset);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (File != null ? File.GetHashCode() : 0) ^ Offset;
        }
    }
}
