// Written for the build: picks the page HTML export's renderer for a layout area (declared in no version of the tree):
// text, check box, picture, line, a container of positioned children, or a graphical item drawn as a picture.
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal sealed class RendererFactory
    {
        private readonly IRenderersFactory _renderers;
        private readonly bool _isMailMessageMode;
        private readonly AreaRendererBase _text = new global::ComponentRendererBase();
        private readonly AreaRendererBase _checkBox = new CheckBoxRenderer();
        private readonly AreaRendererBase _toc = new TocRenderer2();
        private readonly AreaRendererBase _line = new BorderRenderer();
        private readonly AreaRendererBase _box = new PositionedBoxRenderer();
        private readonly AreaRendererBase _empty = new EmptyAreaRenderer();
        private readonly AreaRendererBase _image;
        private readonly AreaRendererBase _graphic;

        private RendererFactory(IRenderersFactory renderers, bool isMailMessageMode)
        {
            _renderers = renderers;
            _isMailMessageMode = isMailMessageMode;
            _image = isMailMessageMode ? (AreaRendererBase)new ImageRenderer() : new BackgroundImageRenderer();
            _graphic = new MapAreaRenderer(renderers);
        }

        public static RendererFactory Create(IRenderersFactory renderers, bool isMailMessageMode) =>
            new RendererFactory(renderers, isMailMessageMode);

        public AreaRendererBase GetRenderer(ILayoutArea area, TargetDeviceKind target)
        {
            switch (area.ReportItem)
            {
                case ICheckBox _:
                    return _isMailMessageMode ? _text : _checkBox;
                case ITocItem _:
                    return _toc;
                case ITextItem _:
                    return _text;
                case IImage _:
                    return _image;
                case ILine _:
                    return _line;
            }
            if (area.Children != null && area.Children.Count > 0)
                return _box;
            return GetImageRenderer(area) != null ? _graphic : _empty;
        }

        /// <summary>The renderer that draws the area's item as a picture, if the item is graphical.</summary>
        public IImageRenderer GetImageRenderer(ILayoutArea area) =>
            area.ReportItem == null ? null : _renderers?.GetRenderer<IImageRenderer>(area.ReportItem);
    }
}
