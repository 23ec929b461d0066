using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
  /// <summary>Defines the border style of a <see cref="CustomTrackBar"/> control.</summary>
  internal enum CustomTrackBarBorderStyle
  {
    //
    // Summary:
    //     No border will be drawn around the control (default).
    None = 0,
    //
    // Summary:
    //     The border will be drawn with a dashed line.
    Dashed = 1,
    //
    // Summary:
    //     The border will be drawn with a dotted line.
    Dotted = 2,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the control is recessed
    //     relative to its surface.
    Inset = 3,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the control is raised
    //     above its surface.
    Outset = 4,
    //
    // Summary:
    //     The border will be drawn with a single-pixel solid line.
    Solid = 5,
    //
    // Summary:
    //     The border is adjusted to follow Windows standards.
    Adjust = 6,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the control is raised
    //     above its surface.
    Bump = 7,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the control is recessed,
    //     with only a minimal border.
    Etched = 8,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the control forms
    //     a plane equal with its surface (the border has a very limited depth).
    Flat = 9,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that both internal and
    //     external sides of the border are raised.
    Raised = 10,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the internal sides
    //     of the border are raised.
    RaisedInner = 11,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the external sides
    //     of the border are raised.
    RaisedOuter = 12,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that both internal and
    //     external sides of the border are recessed.
    Sunken = 13,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the internal sides
    //     of the border are recessed.
    SunkenInner = 14,
    //
    // Summary:
    //     The border will be drawn so as to give the impression that the external sides
    //     of the border are recessed.
    SunkenOuter = 15
  }
}
