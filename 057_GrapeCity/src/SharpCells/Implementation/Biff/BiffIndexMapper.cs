using System.Drawing;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;

namespace GrapeCity.SharpCells.Implementation.Biff
{
    /// <summary>
    /// The workbook colour palette (the 56 colours of the BIFF8 PALETTE record) and the mapping
    /// between the model's colour indexes and BIFF8 colour indexes. Written from its callers (XF,
    /// FONT, PALETTE and drawing records, the 1-based chart palette view, the cell format colour
    /// getters and setters). A model colour index is a palette entry 0-55, the same index the
    /// indexer and GetColorIndex use; 0 also stands for "automatic", as the XF writer's defaults
    /// expect. BIFF8 puts palette entry n at index n + 8, has the eight fixed colours 0-7 (the same
    /// colours as the first eight entries) and uses 64/65/0x7FFF for automatic colours.
    /// </summary>
    internal sealed class BiffIndexMapper
    {
        private const int PaletteSize = ColorChannels.STDCOLOR_COUNT;
        private const int FirstPaletteBiffIndex = 8;
        private const int AutomaticBiffIndex = 64;

        private readonly Color[] colors = new Color[PaletteSize];

        /// <summary>
        /// True once the palette differs from the BIFF8 default (an entry was set).
        /// </summary>
        public bool eyh;

        public BiffIndexMapper()
        {
            for (int i = 0; i < PaletteSize; i++)
                colors[i] = ColorChannels.biff8ColorPalette[i];
        }

        public int Count
        {
            get { return PaletteSize; }
        }

        /// <summary>Palette entry 0-55; any other index (such as the -4142 "mixed" marker) gives Color.Empty.</summary>
        public Color this[int index]
        {
            get
            {
                if (index < 0 || index >= PaletteSize)
                    return Color.Empty;
                return colors[index];
            }
            set
            {
                if (index < 0 || index >= PaletteSize)
                    return;
                colors[index] = value;
                eyh = true;
            }
        }

        /// <summary>
        /// The palette entry equal to, or else nearest to, the colour; 0 (automatic) for an empty
        /// colour.
        /// </summary>
        public int GetColorIndex(Color color)
        {
            if (color.IsEmpty)
                return 0;
            int best = 0;
            int bestDistance = int.MaxValue;
            for (int i = 0; i < PaletteSize; i++)
            {
                int dr = colors[i].R - color.R;
                int dg = colors[i].G - color.G;
                int db = colors[i].B - color.B;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                    if (distance == 0)
                        break;
                }
            }
            return best;
        }

        /// <summary>
        /// Model colour index to BIFF8 colour index: entries 1-55 to 9-63; 0 to the fixed black 0
        /// (so that a default XF's pattern colours come out as the automatic 64 and 65); anything
        /// else is automatic (64).
        /// </summary>
        public static int TransformIndexToBiff(int index)
        {
            if (index == 0)
                return 0;
            if (index > 0 && index < PaletteSize)
                return index + FirstPaletteBiffIndex;
            return AutomaticBiffIndex;
        }

        /// <summary>
        /// BIFF8 colour index to model colour index: palette indexes 8-63 to entries 0-55, the
        /// fixed colours 0-7 to the entries of the same colour 0-7, system and automatic indexes
        /// to 0.
        /// </summary>
        public static int TransformIndexFromBiff(int index)
        {
            if (index >= FirstPaletteBiffIndex && index < FirstPaletteBiffIndex + PaletteSize)
                return index - FirstPaletteBiffIndex;
            if (index >= 0 && index < FirstPaletteBiffIndex)
                return index;
            return 0;
        }

        /// <summary>
        /// BIFF8 colour index of a cell border: the border's colour when the border has a line,
        /// else 0 (an XF stores no colour for a missing border).
        /// </summary>
        public static int cup(int index, bool hasLine)
        {
            return hasLine ? TransformIndexToBiff(index) : 0;
        }
    }
}
