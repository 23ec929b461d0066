/*
 * Pairs a block size in bytes with a 16-bit header value, and derives how many 4-byte table
 * entries fit in one block.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class BigBlockSize
    {
        private int bigBlockSize;
        private short headerValue;

        internal BigBlockSize(int bigBlockSize, short headerValue)
        {
            this.bigBlockSize = bigBlockSize;
            this.headerValue = headerValue;
        }

        public int GetBigBlockSize()
        {
            return bigBlockSize;
        }

        public short GetHeaderValue()
        {
            return headerValue;
        }

        public int GetBATEntriesPerBlock()
        {
            return bigBlockSize / 4;
        }

        public int GetXBATEntriesPerBlock()
        {
            // One fewer than GetBATEntriesPerBlock, so a 512-byte block gives 128 and 127.
            return GetBATEntriesPerBlock() - 1;
        }

    }
}
