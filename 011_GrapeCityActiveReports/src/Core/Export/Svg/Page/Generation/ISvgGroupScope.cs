/*
 * Declares how SVG generation opens a group with StartGroup and closes it with EndGroup.
 */
namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
    using GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas;

    internal interface ISvgGroupScope
    {
        void StartGroup(SvgGroup group);

        void EndGroup();
    }
}
