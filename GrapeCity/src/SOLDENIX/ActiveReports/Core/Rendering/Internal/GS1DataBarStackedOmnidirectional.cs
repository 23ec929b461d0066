/*
 * Draws the symbol as two full-height rows, elements 0–20 and 21–41 from the inherited
 * ValidateInput, separated by three one-module rows. Each row is MinHeight high, 33 modules by
 * default and at least 10. The measured height is two rows plus three modules, plus one more with
 * a composite. The outer separators are dark beneath top-row spaces and above bottom-row spaces,
 * cut to modules 4–46, with finder spaces checkered. The middle separator alternates single dark
 * and light modules.
 */
using System.Linq;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class GS1DataBarStackedOmnidirectional : GS1DataBarBase
    {
        /// <summary>
        /// Hides the base method; the overrides here call this one.
        /// </summary>
        private double GetMinWidthSize()
        {
            return GS1CompositeType == GS1CompositeType.None ? 50 : 57;
        }

        /// <summary>
        /// Same rule as the base but over 50 modules; without DPI a 25000-dot clip width gives 500
        /// dots per module.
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
        /// Without DPI, at 250 dots per module, with the default MinHeight and no composite: each
        /// row is 8250, and the height is 2·8250 + 750 = 17250.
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
            if (MinHeight == -1)
                MinHeight = scaledModuleSize * 33;
            if (MinHeight < scaledModuleSize * 10)
                MinHeight = scaledModuleSize * 10;

            // two rows, three separator rows and the composite offset
            double height = MinHeight * 2 + scaledModuleSize * 3 + h2 * scaledModuleSize;
            return new System.Drawing.SizeF((int)width, (int)height);
        }

        /// <summary>
        /// The top row has a guard at module 1 and data from module 2, running MinHeight high from
        /// topOffset, and a closing guard after its 46 data modules.
        /// </summary>
        protected override void DrawContent(IDrawingDevice device)
        {
            var offsetX = (double)0;
            var leftQuietZone = (double)0;
            var topOffset = GS1CompositeType == GS1CompositeType.None ? 0 : InnerModuleSize;
            var posX = (double)InnerModuleSize;
            var offsetY = (double)0;
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, MinHeight + topOffset);

            posX += InnerModuleSize; // guard
            var switchColor = false;
            // Modules of the top row only (46), passed to DrawTrimmedBar for the composite strip.
            var modulesCount = altBinaryData.Take(21).Sum(v => (int)v);
            var ordinalPos = 0;
            for (int i = 0, c1 = 21; i < c1; i++)
            {
                var ch1 = altBinaryData[i];
                if (switchColor)
                {
                    DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize * altBinaryData[i]) + leftQuietZone, offsetY + MinHeight + topOffset);
                }
                else
                {
                    // Each top-row space becomes a dark piece in the separator directly beneath,
                    // one module high. x1 and ordinalPos1 hold its start and end data positions
                    // for the trimmed piece drawn above when a composite is present.
                    int fgc = 2, fll = 3;
                    // sofar we know additional info allows to optimize, so we may cut as needed
                    var x1 = 0;
                    var ordinalPos1 = 0;
                    var x2 = 0.0;
                    var x3 = 0.0;
                    // For elements 0–7 the piece is cut to start at module 4, which is data
                    // position 2. If nothing is left, x2 is zeroed so nothing is drawn.
                    if (i < 8)
                    {
                        x2 = posX;
                        x1 = ordinalPos;
                        x3 = posX + (InnerModuleSize * ch1);
                        ordinalPos1 = ordinalPos + ch1;
                        if (x2 < InnerModuleSize * 4)
                        {
                            x2 = InnerModuleSize * 4;
                            x1 = 2;
                        }
                        if (x3 <= x2)
                        {
                            x2 = 0;
                            x1 = 0;
                        }
                    }
                    else if (i < 11)
                    {
                        // For finder elements 8–10, every other module from the first is dark,
                        // both below and, with a composite, above.
                        var x = posX;
                        for (var k = 0; k < ch1; k += 2)
                        {
                            DrawBar(device, offsetX + x + leftQuietZone, offsetY + MinHeight + topOffset, offsetX + x + InnerModuleSize + leftQuietZone, offsetY + MinHeight + scaledModuleSize + topOffset);
                            if (GS1CompositeType != GS1CompositeType.None)
                                DrawTrimmedBar(device, offsetX + x + leftQuietZone, offsetY + topOffset - ScaleByBarRatio(InnerModuleSize), offsetX + x + InnerModuleSize + leftQuietZone, offsetY + topOffset, modulesCount, ordinalPos + k, 1, fgc, fll);
                            x += InnerModuleSize * 2;
                        }
                    }
                    else
                    {
                        // For the remaining elements the piece is cut to end at module 46, which
                        // is data position 44.
                        x2 = posX;
                        x1 = ordinalPos;
                        x3 = posX + (InnerModuleSize * ch1);
                        ordinalPos1 = ordinalPos + ch1;
                        if (x3 > InnerModuleSize * 46)
                        {
                            x3 = InnerModuleSize * 46;
                            ordinalPos1 = 44;
                        }
                        if (x3 <= x2)
                        {
                            x2 = 0;
                            x1 = 0;
                        }
                    }

                    // x2 is zero only when the piece was cut away.
                    if (x2 != 0)
                    {
                        DrawBar(device, offsetX + x2 + leftQuietZone, offsetY + MinHeight + topOffset, offsetX + x3 + leftQuietZone, offsetY + MinHeight + scaledModuleSize + topOffset);
                        if (GS1CompositeType != GS1CompositeType.None)
                            DrawTrimmedBar(device, offsetX + x2 + leftQuietZone, offsetY + topOffset - ScaleByBarRatio(InnerModuleSize), offsetX + x3 + leftQuietZone, offsetY + topOffset, modulesCount, x1, ordinalPos1 - x1, fgc, fll);
                    }
                }

                posX += InnerModuleSize * ch1;
                ordinalPos += ch1;
                switchColor = !switchColor;
            }
            // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, offsetY + MinHeight + topOffset);

            // The middle separator lies one module below the first. It has dark single modules at
            // 5, 7, …, 45, twenty-one in all.
            posX = InnerModuleSize * 5;
            offsetY = MinHeight + InnerModuleSize;
            for (var i = 4; i < 46; i += 2)
            {
                DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + InnerModuleSize + leftQuietZone, offsetY + scaledModuleSize + topOffset);
                posX += InnerModuleSize * 2;
            }

            posX = 0;
            // The bottom row starts three modules below the top row, with its guard at module 0
            // and its data from module 2.
            offsetY += InnerModuleSize * 2;
            // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, offsetY + MinHeight + topOffset);
            posX += InnerModuleSize * 2;

            // switchColor is true after the 21 toggles above, so element 21 is a bar.
            for (int i = 21, c1 = 42; i < c1; i++)
            {
                if (switchColor)
                {
                    DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize * altBinaryData[i]) + leftQuietZone, offsetY + MinHeight + topOffset);
                }
                else
                {
                    // sofar we know additional info allows to optimize, so we may cut as needed
                    var x2 = 0.0;
                    var x3 = 0.0;
                    // Bottom-row spaces of elements 21–30 get a dark piece in the separator just
                    // above, cut to start at module 4. Elements 31–33 are checkered, and from 34
                    // on pieces are cut to end at module 46.
                    if (i < 31)
                    {
                        x2 = posX;
                        x3 = posX + (InnerModuleSize * altBinaryData[i]);
                        if (x2 < InnerModuleSize * 4)
                            x2 = InnerModuleSize * 4;
                        if (x3 <= x2)
                            x2 = 0;
                    }
                    else if (i < 34)
                    {
                        var x = posX;
                        for (var k = 0; k < altBinaryData[i]; k += 2)
                        {
                            DrawBar(device, offsetX + x + leftQuietZone, offsetY - scaledModuleSize + topOffset, offsetX + x + InnerModuleSize + leftQuietZone, offsetY + topOffset);
                            x += InnerModuleSize * 2;
                        }
                    }
                    else
                    {
                        x2 = posX;
                        x3 = posX + (InnerModuleSize * altBinaryData[i]);
                        if (x3 > InnerModuleSize * 46)
                            x3 = InnerModuleSize * 46;
                        if (x3 <= x2)
                            x2 = 0;
                    }

                    if (x2 != 0)
                    {
                        DrawBar(device, offsetX + x2 + leftQuietZone, offsetY - scaledModuleSize + topOffset, offsetX + x3 + leftQuietZone, offsetY + topOffset);
                    }
                }

                posX += InnerModuleSize * altBinaryData[i];
                switchColor = !switchColor;
            }

            posX += InnerModuleSize; // guard
            DrawBar(device, offsetX + posX + leftQuietZone, offsetY + topOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, offsetY + MinHeight + topOffset);
        }
    }
}
