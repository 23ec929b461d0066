using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Viewer.Common;
using static GrapeCity.Viewer.Common.Model.DocumentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class PageAdapter : IPage
    {
        public const double TwipsPerInch = 1440;

        private readonly IRenderedPage _page;

        public PageAdapter(IRenderedPage page)
        {
            _page = page;
        }

        public IList<IPageItem> GetItems()
        {
            // Builds a new list on each call, so changes made to the returned list do not affect
            // the page.
            return _page.Items.Select((item, index) => ConvertItem(item, index)).ToList();
        }

        private static IPageItem ConvertItem(IPageDataItem item, int index)
        {
            if (item.Type == GrapeCity.ActiveReports.Viewer.Common.Rdlx.PageDataItemTypes.Image)
            {
                return new LayoutAreaItem(index, item.Area);
            }
            else
            {
                int iIndex = index;
                GrapeCity.Viewer.Common.Rect bounds =
                    new GrapeCity.Viewer.Common.Rect(item.Bounds.Left, item.Bounds.Top, item.Bounds.Width, (double)item.Bounds.Height);
                // Only the bounds are scaled here, not the image area above; for example, a Left
                // of 2880 twips becomes 2 inches.
                return new LazyTextItem(iIndex, bounds.Scale(1.0 / TwipsPerInch), item.GetText);
            }
        }

        public IPageItem GetItem(int itemIndex)
        {
            return ConvertItem(_page.Items[itemIndex], itemIndex);
        }

        public PaperInfo PaperInfo
        {
            get
            {
                // Any orientation other than Landscape is reported as not landscape.
                return new PaperInfo(new GrapeCity.Viewer.Common.Size(_page.Size.Width, _page.Size.Height) * (1.0 / TwipsPerInch),
                    _page.PaperOrientation == GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation.Landscape);
            }
        }

        public GrapeCity.Viewer.Common.Color BodyBgColor
        {
            // The page color goes through a drawing color before it becomes a viewer color.
            get { return GraphicsConversionExtensions.ToGcColor(_page.BodyBgColor.ToColor()); }
        }
    }
}
