using System;
using System.IO;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;

namespace NPOI.POIFS.FileSystem
{
    [Serializable]
    internal class POIFSFileSystem : NPOIFSFileSystem
    {
        public POIFSFileSystem()
        {
        }

        public POIFSFileSystem(Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        /// Tests an input stream to see if it contains POIFS data
        /// </summary>
        /// <param name="inp">the InputStream to test</param>
        /// <returns>
        /// true if the stream contains an POIFS FileSystem or false if not.
        /// </returns>
        public static bool HasPOIFSHeader(Stream inp)
        {
            return NPOIFSFileSystem.HasPOIFSHeader(inp);
        }


        /// <summary>
        /// Tests if the supplied 8 byte header looks like valid OLE2 Filesystem
        /// </summary>
        /// <param name="header8Bytes">a byte array of length 8 from the beginning of a possibly valid OLE2 Filesystem</param>
        /// <returns>
        /// True if the passed in header is valid of ole2 filesystem
        /// </returns>
        public static bool HasPOIFSHeader(byte[] header8Bytes)
        {
            return NPOIFSFileSystem.HasPOIFSHeader(header8Bytes);
        }
    }

}
