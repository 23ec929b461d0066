/*
 * Sixteen border styles for a custom track bar, with None first at value zero, so it is the
 * default.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
    enum CustomTrackBarBorderStyle
    {
        None,
        Dashed,
        Dotted,
        Inset,
        Outset,
        Solid,
        Adjust,
        Bump,
        Etched,
        Flat,
        Raised,
        RaisedInner,
        RaisedOuter,
        Sunken,
        SunkenInner,
        SunkenOuter,
    }
}
