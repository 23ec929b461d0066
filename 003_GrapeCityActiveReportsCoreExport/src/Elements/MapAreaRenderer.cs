using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal class MapAreaRenderer : ImageAreaRendererBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapAreaRenderer"/>
        /// </summary>
        /// <param name="renderersFactory"></param>
        public MapAreaRenderer(
            IRenderersFactory renderersFactory) : base(renderersFactory)
        {
        }

        /// <summary>
        /// Renders image map.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="mapName">Name of the map.</param>
        protected override void WriteImageMap(RenderContext context, ILayoutArea layoutArea, string mapName)
        {
            context.BodyWriter.OpenElement("map");
            context.BodyWriter.AddAttribute("name", mapName);
            foreach (InteractiveArea area in layoutArea.InteractivityAreas)
            {
                IEnumerable<ImageMapArea> mapAreas = GetImageMapAreas(area.Region, -layoutArea.Left, -layoutArea.Top);
                foreach (ImageMapArea mapArea in mapAreas)
                {
                    LinkRenderer.RenderLink(context, null, area.Action, null, area.Tooltip, mapArea, null, false);
                }
            }

            context.BodyWriter.CloseElement();
        }

        /// <summary>
        /// Closes the div tag.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void CloseArea(RenderContext context)
        {
            context.BodyWriter.CloseElement();
        }

        /// <summary>
        /// Opens the container element with hidden overflow.
        /// </summary>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="context">The context.</param>
        /// <param name="flags">The flags.</param>
        /// <param name="attributes">The attributes.</param>
        protected override void WriteImageAttributes(
            ILayoutArea layoutArea, RenderContext context, RenderFlags flags, System.Collections.Specialized.NameValueCollection attributes)
        {
            OpenElement(context, layoutArea, flags.AddFlags(RenderOptions.HideOverflow), "div", attributes);
        }

        protected override string GetDescription(IReportItem item)
        {
            if (item is IAccessibleItem accessible && !string.IsNullOrEmpty(accessible.AccessibleDescription))
            {
                return accessible.AccessibleDescription;
            }

            if (item is IChart chart && !string.IsNullOrEmpty(chart.Title.Caption))
            {
                return chart.Title.Caption;
            }

            return item.Name;
        }
    }
}
