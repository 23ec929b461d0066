/*
 * Pulls the size in points, the italic and bold flags, and the face name out of a raw Font record
 * body.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class FontInfo
    {
        private int size;
        private bool italic;
        private bool bold;
        private string name;

        public FontInfo(byte[] data)
        {
            // Height is stored in twentieths of a point and divided with integer division, so 230
            // gives 11.
            this.size = System.BitConverter.ToUInt16(data, 0) / 20;
            this.italic = (System.BitConverter.ToUInt16(data, 2) & 2) > 0 ? true : false;
            // Italic is bit value 2 of the option flags, and bold is set only for a weight of
            // exactly 700.
            this.bold = System.BitConverter.ToUInt16(data, 6) == 700 ? true : false;
            // The name is read starting at byte 14 of the body.
            BinaryReader br = new BinaryReader(new MemoryStream(data) { Position = 14 });
            this.name = BiffStringHelper.ReadN1UnicodeString(br);
        }

        public bool Bold
        {
            get
            {
                return this.bold;
            }
        }

        public bool Italic
        {
            get
            {
                return this.italic;
            }
        }

        public int Size
        {
            get
            {
                return this.size;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }
    }
}
