/*
 * Decodes a TrueType font header ('head' table) from a raw byte array into public fields. The
 * constructor reads the fields in their fixed table order, using the Mot helper that matches each
 * field's width and moving a running offset forward after each read.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
    ///*********************************************************
    /// The 'head' table: Font header
    ///*********************************************************
    internal class HeadTable
    {
        #region Data members
        public uint tableVersion;
        public uint fontRevision;
        public uint checkSumAdjustment;
        public uint magicNumber;
        public ushort flags;
        public ushort unitsPerEm;
        public ulong creationDate;
        public ulong modifiedDate;
        public short xMin;
        public short yMin;
        public short xMax;
        public short yMax;
        public ushort macStyle;
        public ushort lowestRecPPEM;
        public short fontDirectionHint;
        public short indexToLocFormat;
        public short glyphDataFormat;
        #endregion

        #region ..ctor
        /// <summary>
        /// The offset parameter is a copy, so the caller's value is unchanged. Reads cover 54 bytes
        /// from offset, which the caller must supply; for example, offset 100 puts glyphDataFormat
        /// at bytes 152 to 153.
        /// </summary>
        public HeadTable(byte[] data, int offset)
        {
            tableVersion = Mot.GetULONG(data, offset);
            offset += 4;
            fontRevision = Mot.GetULONG(data, offset);
            offset += 4;
            checkSumAdjustment = Mot.GetULONG(data, offset);
            offset += 4;
            magicNumber = Mot.GetULONG(data, offset);
            offset += 4;
            flags = Mot.GetUSHORT(data, offset);
            offset += 2;
            unitsPerEm = Mot.GetUSHORT(data, offset);
            offset += 2;
            // Both timestamps are 64-bit values, so each read advances the offset by 8 rather than
            // 4.
            creationDate = Mot.GetUINT64(data, offset);
            offset += 8;
            modifiedDate = Mot.GetUINT64(data, offset);
            offset += 8;
            // The four bounding-box values are in font design units, scaled by unitsPerEm.
            xMin = Mot.GetSHORT(data, offset);
            offset += 2;
            yMin = Mot.GetSHORT(data, offset);
            offset += 2;
            xMax = Mot.GetSHORT(data, offset);
            offset += 2;
            yMax = Mot.GetSHORT(data, offset);
            offset += 2;
            macStyle = Mot.GetUSHORT(data, offset);
            offset += 2;
            lowestRecPPEM = Mot.GetUSHORT(data, offset);
            offset += 2;
            fontDirectionHint = Mot.GetSHORT(data, offset);
            offset += 2;
            // Under the TrueType standard, 0 means the 'loca' table uses short offsets and 1 means
            // long offsets.
            indexToLocFormat = Mot.GetSHORT(data, offset);
            offset += 2;
            glyphDataFormat = Mot.GetSHORT(data, offset);
        }

        #endregion
    }

}
