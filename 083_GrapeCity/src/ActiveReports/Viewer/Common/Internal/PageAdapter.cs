/*
 * Adapts one rendered report page to the viewer's page interface. Items are converted on request:
 * image items become layout areas, and all other items become text items whose bounds are turned
 * from twips into inches and whose text is read only when asked for. The paper size is scaled the
 * same way, and the landscape flag comes from the page's orientation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using RenderedPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderedPage;
using RenderedItem = GrapeCity.ActiveReports.Viewer.Common.Internal.IPageDataItem;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class PageAdapter : IPage
    {
        public const double TwipsPerInch = 1440;
        private readonly RenderedPage _page;

        public PageAdapter(RenderedPage page)
        {
            _page = page;
        }

        public IList<IPageItem> GetItems()
        {
            // Each call builds new wrapper objects for every item. The index passed along is the
            // item's position in the page's item list, so it matches what GetItem accepts.
            return _page.Items.Select((item, index) => ConvertItem(item, index)).ToList();
        }

        private static IPageItem ConvertItem(RenderedItem item, int index)
        {
            if (item.Type == PageDataItemTypes.Image)
            {
                return new LayoutAreaItem(index, item.Area);
            }
            // Bounds are scaled by 1/1440, so a 2880-twip width becomes 2 inches. The text is not
            // read here: item.GetText is handed over as a delegate.
            return new LazyTextItem(index, new Rect(item.Bounds.Left, item.Bounds.Top, item.Bounds.Width, item.Bounds.Height).Scale(1 / TwipsPerInch), item.GetText);
        }

        public IPageItem GetItem(int itemIndex)
        {
            return ConvertItem(_page.Items[itemIndex], itemIndex);
        }

        /// <summary>
        /// This is rebuilt on every access. A 12240 by 15840 twip page gives 8.5 by 11 inches.
        /// </summary>
        public PaperInfo PaperInfo => new PaperInfo(new Size(_page.Size.Width, _page.Size.Height) * (1 / TwipsPerInch), _page.PaperOrientation == Extensibility.Rendering.Components.PaperOrientation.Landscape);

        public Color BodyBgColor
        {
            get => _page.BodyBgColor.ToColor().ToGcColor();
        }
    }
}
