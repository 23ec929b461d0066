/*
 * Keeps the inherited encoding and single-row drawing but sizes the bars to 13 modules (14 with a
 * composite) instead of the base's 33-module default. CalculateAutoModuleSize sets MinHeight from
 * the starting module size before the clip width can enlarge the module. MeasureContentSize then
 * raises MinHeight to at least 13 (14) modules of scaledModuleSize.
 */
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class GS1DataBarTruncated : GS1DataBarBase
    {
        private double GetMinWidthSize()
        {
            return GS1CompositeType == GS1CompositeType.None ? 96 : 101;
        }

        protected override void CalculateAutoModuleSize()
        {
            var minWidth = GetMinWidthSize();
            var h2 = GS1CompositeType != GS1CompositeType.None ? 1 : 0;
            // initial value for innerModuleSize
            InnerModuleSize = 250d;
            // if we use dpi, change innerModuleSize to its  minimum value in dots
            if (DpiX != -1)
                ApplyDpiScaling();
            // Without DPI this is 250·13 = 3250 dots, even if the clip width then enlarges the
            // module.
            MinHeight = InnerModuleSize * (13 + h2);
            double newInnerModuleSize;
            double width = ClipSize.Width;
            if (width < 0)
                width = 0;
            newInnerModuleSize = ClipSize.Width != -1 ? (width * 10) / minWidth / 10 : InnerModuleSize;

            if (newInnerModuleSize < InnerModuleSize)
                newInnerModuleSize = InnerModuleSize;
            InnerModuleSize = newInnerModuleSize;
        }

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

            // Any MinHeight below this is raised to it; DrawContent in the base uses MinHeight as
            // the bottom of every bar.
            var hx = scaledModuleSize * (13 + h2);
            if (MinHeight == -1)
                MinHeight = hx;
            if (MinHeight < hx)
                MinHeight = hx;

            double height = MinHeight;
            return new System.Drawing.SizeF((int)width, (int)height);
        }
    }
}
