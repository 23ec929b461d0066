using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GraphicalRenderers = GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    ///<summary>Represents information about borders of a LayoutArea.</summary>
    internal sealed class AreaBorders : IBorders
    {
        ///<summary>Initializes a new instance of the AreaBorders class using the specified area.</summary>
        /// <param name="area">An area of layout.</param>
        public AreaBorders(ILayoutArea area)
        {
            // Border values are read once here, so later changes to the area's style do not show
            // up in this instance.
            var style = area.GetStyle();
            // Widths are taken per side without a shared default, unlike styles and colours below.
            LeftBorderWidth     = style.GetBorderWidth(GraphicalRenderers.BorderType.Left);
            TopBorderWidth      = style.GetBorderWidth(GraphicalRenderers.BorderType.Top);
            RightBorderWidth    = style.GetBorderWidth(GraphicalRenderers.BorderType.Right);
            BottomBorderWidth   = style.GetBorderWidth(GraphicalRenderers.BorderType.Bottom);

            // The default style is read once and passed to each side, so a side with no style of
            // its own takes this value.
            string defaultStyle = style.GetDefaultBorderStyle();
            LeftBorderStyle     = style.GetBorderStyle(GraphicalRenderers.BorderType.Left, defaultStyle);
            TopBorderStyle      = style.GetBorderStyle(GraphicalRenderers.BorderType.Top, defaultStyle);
            RightBorderStyle    = style.GetBorderStyle(GraphicalRenderers.BorderType.Right, defaultStyle);
            BottomBorderStyle   = style.GetBorderStyle(GraphicalRenderers.BorderType.Bottom, defaultStyle);

            // The default colour is read once and handed to each side, so any side without its own
            // colour uses it.
            string defaultColor = style.DefaultBorderColor;
            LeftBorderColor     = style.GetBorderColorAsString(GraphicalRenderers.BorderType.Left, defaultColor);
            TopBorderColor      = style.GetBorderColorAsString(GraphicalRenderers.BorderType.Top, defaultColor);
            RightBorderColor    = style.GetBorderColorAsString(GraphicalRenderers.BorderType.Right, defaultColor);
            BottomBorderColor   = style.GetBorderColorAsString(GraphicalRenderers.BorderType.Bottom, defaultColor);
        }
        /// <summary>Gets or sets the width of the left border.</summary>
        /// <returns>A Length instance specifying the width of the left border.</returns>
        public PageReportModel.Length LeftBorderWidth { get; private set; }
        /// <summary>Gets or sets the width of the top border.</summary>
        /// <returns>A Length instance specifying the width of the top border.</returns>
        public PageReportModel.Length TopBorderWidth { get; private set; }
        /// <summary>Gets or sets the width of the right border.</summary>
        /// <returns>A Length instance specifying the width of the right border.</returns>
        public PageReportModel.Length RightBorderWidth { get; private set; }
        /// <summary>Gets or sets the width of the bottom border.</summary>
        /// <returns>A Length instance specifying the width of the bottom border.</returns>
        public PageReportModel.Length BottomBorderWidth { get; private set; }
        /// <summary>Gets or sets the style of the left border.</summary>
        /// <returns>A string specifying the style of the left border.</returns>
        public string LeftBorderStyle { get; private set; }
        /// <summary>Gets or sets the style of the top border.</summary>
        /// <returns>A string specifying the style of the top border.</returns>
        public string TopBorderStyle { get; private set; }
        /// <summary>Gets or sets the style of the right border.</summary>
        /// <returns>A string specifying the style of the right border.</returns>
        public string RightBorderStyle { get; private set; }
        /// <summary>Gets or sets the style of the bottom border.</summary>
        /// <returns>A string specifying the style of the bottom border.</returns>
        public string BottomBorderStyle { get; private set; }
        /// <summary>Gets or sets the color of the left border.</summary>
        /// <returns>A string specifying the color of the left border.</returns>
        public string LeftBorderColor { get; private set; }
        /// <summary>Gets or sets the color of the top border.</summary>
        /// <returns>A string specifying the color of the top border.</returns>
        public string TopBorderColor { get; private set; }
        /// <summary>Gets or sets the color of the right border.</summary>
        /// <returns>A string specifying the color of the right border.</returns>
        public string RightBorderColor { get; private set; }
        /// <summary>Gets or sets the color of the bottom border.</summary>
        /// <returns>A string specifying the color of the bottom border.</returns>
        public string BottomBorderColor { get; private set; }
    }
}
