using System.Collections;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// State shared by the token serializers while one formula is read or written. Written from
    /// its callers (the formula serializer): where the token data starts and ends, the workbook the
    /// references resolve in, and the space attributes read but not yet attached to a token.
    /// </summary>
    internal class FormulaWriteContext
    {
        private readonly Stack spaceTokensStack = new Stack();

        /// <summary>Stream position of the first token.</summary>
        public long Start;

        /// <summary>Stream position just past the tokens, where extra data (arrays) begins.</summary>
        public long LastPostDataPosition;

        /// <summary>Size in bytes of the token data.</summary>
        public int FormulaSize;

        public Workbook3 Workbook;

        /// <summary>
        /// Data that BIFF8 keeps after the formula's tokens (array constants, memory-area
        /// rectangles), collected while the tokens are written; it goes into the record after them.
        /// </summary>
        public readonly MemoryStream PostData = new MemoryStream();

        /// <summary>Space attributes waiting for the next token.</summary>
        public Stack SpaceTokensStack
        {
            get { return spaceTokensStack; }
        }
    }
}
