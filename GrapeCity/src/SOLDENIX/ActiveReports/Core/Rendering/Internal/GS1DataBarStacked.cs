/*
 * Draws the symbol in two rows, elements 0–20 on top and 21–41 below, using the widths and
 * checksum from the inherited ValidateInput. Sizing assumes 50 modules (57 with a composite) and a
 * fixed height of 13 modules, or 14 with a composite. Those 13 modules are a 5-module top row, a
 * 1-module separator and a 7-module bottom row. DrawContent records which modules of each row are
 * bars, so the separator between them can be derived last.
 */
using System.Linq;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class GS1DataBarStacked : GS1DataBarBase
    {
        /// <summary>
        /// Hides the base method; the overrides here call this one.
        /// </summary>
        private double GetMinWidthSize()
        {
            return GS1CompositeType == GS1CompositeType.None ? 50 : 57;
        }

        /// <summary>
        /// Same rule as the base but over 50 modules. Without DPI a 25000-dot clip width gives 500
        /// dots per module, and 10000 gives 200, which is raised back to 250.
        /// </summary>
        protected override void CalculateAutoModuleSize()
        {
            var minWidth = GetMinWidthSize();

            // initial value for innerModuleSize
            InnerModuleSize = 250d;
            // if we use dpi, change innerModuleSize to its  minimum value in dots
            if (DpiX != -1)
                ApplyDpiScaling();

            double newInnerModuleSize;
            double width = ClipSize.Width;
            if (width < 0)
                width = 0;
            newInnerModuleSize = ClipSize.Width != -1 ? (width * 10) / minWidth / 10 : InnerModuleSize;
            if (newInnerModuleSize < InnerModuleSize)
                newInnerModuleSize = InnerModuleSize;
            InnerModuleSize = newInnerModuleSize;
        }

        /// <summary>
        /// Height is a fixed 13 modules (14 with a composite) of InnerModuleSize; MinHeight is not
        /// used here.
        /// </summary>
        protected override System.Drawing.SizeF MeasureContentSize()
        {
            var minWidth = GetMinWidthSize();
            var h2 = GS1CompositeType != GS1CompositeType.None ? 1 : 0;
            // compute minimal width in dots
            scaledWidth = minWidth * InnerModuleSize;
            // calculate width
            double width = scaledWidth;
            // adjust innermodule size
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
                scaledModuleSize = (scaledModuleSize * DpiY / DpiX);
            if (scaledModuleSize < 1)
                scaledModuleSize = 1;

            // With 250-dot modules and no composite this is 3250.
            var h = InnerModuleSize * (13 + h2);

            double height = h;
            return new System.Drawing.SizeF((int)width, (int)height);
        }

        /// <summary>
        /// The top row has a guard at module 1 and the 46 data modules from module 2, with a
        /// closing guard at module 48. It is 5 modules high and sits one module lower when a
        /// composite is above.
        /// </summary>
        protected override void DrawContent(IDrawingDevice device)
        {
            var offsetX = (double)0;
            var leftQuietZone = (double)0;
            var topOffset = GS1CompositeType == GS1CompositeType.None ? 0 : InnerModuleSize;
            var posX = (double)InnerModuleSize;
            var offsetY = (double)0;
            var h1 = scaledModuleSize * 5;
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);
            posX += InnerModuleSize; // guard

            var rowOrdinalPos = 0;
            // One byte per data module of the row, set to 1 under drawn bars; the separator loop
            // compares it with bottomRowBars.
            var topRowBars = new byte[46];
            var switchColor = false;
            // Modules of the top row only (46), passed to DrawTrimmedBar for the composite strip.
            var modulesCount = altBinaryData.Take(21).Sum(v => (int)v);
            var ordinalPos = 0;
            for (int i = 0; i < 21; i++)
            {
                var ch1 = altBinaryData[i];
                if (switchColor)
                {
                    for (var j = 0; j < ch1; j++)
                        topRowBars[rowOrdinalPos + j] = 1;
                    DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize * ch1) + leftQuietZone, h1 + topOffset);
                }
                else if (GS1CompositeType != GS1CompositeType.None)
                {
                    // With a composite, top-row spaces get a trimmed piece above, and finder
                    // elements 8–12 are broken into alternating single modules.
                    int fgc = 2, fll = 3;

                    if (i >= 8 && i < 13)
                    {
                        var x = posX;
                        bool p = true;
                        for (var k = 0; k < ch1; k++)
                        {
                            if (p)
                                DrawTrimmedBar(device, offsetX + x + leftQuietZone, topOffset - ScaleByBarRatio(InnerModuleSize), offsetX + x + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, topOffset, modulesCount, ordinalPos + k, 1, fgc, fll);
                            p = !p;
                            x += ScaleByBarRatio(InnerModuleSize);
                        }
                    }
                    else
                        DrawTrimmedBar(device, offsetX + posX + leftQuietZone, topOffset - ScaleByBarRatio(InnerModuleSize), offsetX + posX + ScaleByBarRatio(InnerModuleSize * ch1) + leftQuietZone, topOffset, modulesCount, ordinalPos, ch1, fgc, fll);
                }

                rowOrdinalPos += ch1;
                posX += InnerModuleSize * ch1;
                ordinalPos += ch1;
                switchColor = !switchColor;
            }
            // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);

            // The bottom row starts one module below the top row and is 7 modules high. Its guard
            // is at module 0 and its data again starts at module 2, so columns match the top row.
            posX = 0;
            offsetY = h1 + InnerModuleSize;
            h1 = offsetY + scaledModuleSize * 7;
            // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);
            posX += InnerModuleSize * 2;

            rowOrdinalPos = 0;
            var bottomRowBars = new byte[46];
            // switchColor was toggled 21 times above and is now true, so element 21 is drawn as a
            // bar.
            for (int i1 = 21; i1 < 42; i1++)
            {
                if (switchColor)
                {
                    for (var j = 0; j < altBinaryData[i1]; j++)
                        bottomRowBars[rowOrdinalPos + j] = 1;
                    DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize * altBinaryData[i1]) + leftQuietZone, h1 + topOffset);
                }

                rowOrdinalPos += altBinaryData[i1];
                posX += InnerModuleSize * altBinaryData[i1];
                switchColor = !switchColor;
            }
            posX += InnerModuleSize; // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);

            // The separator row lies between the rows, one module high, covering data modules 2–43
            // at x = index + 2.
            offsetY = scaledModuleSize * 5;
            h1 = offsetY + scaledModuleSize;
            switchColor = false;
            for (int ix = 2; ix < topRowBars.Length - 2; ix++)
            {
                posX = (ix + 2) * InnerModuleSize;
                // Where both rows are spaces the separator is dark, and where both are bars it is
                // light. Where they differ it alternates, so the first differing module is light
                // after a dark one and dark after a light one.
                if (topRowBars[ix] == 0 && bottomRowBars[ix] == 0)
                {
                    switchColor = true;
                    DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);
                }
                else if (topRowBars[ix] == 1 && bottomRowBars[ix] == 1)
                    switchColor = false;
                else
                {
                    switchColor = !switchColor;
                    if (switchColor)
                        DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h1 + topOffset);
                }
            }
        }
    }
}
