/*
 * Designer behavior enums: how a fixed-size glyph adjusts its size, modifier key flags, and flags
 * for the ways a component may be moved or resized.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum FixedSizeGlyphBehavior
    {
        AdjustOnlyHeight = 0,
        AdjustWidthAndHeight = 1
    }

    [Flags]
    internal enum KeyState
    {
        None = 0,
        /// <summary>
        /// Shift (4), Control (8) and Alt (32) use the same bit values as the key-state bits in
        /// Windows Forms drag events.
        /// </summary>
        Shift = 4,
        Control = 8,
        Alt = 32
    }

    [Flags]
    internal enum SizeMoveCapabilities
    {
        None = 0,
        CanSizeVertically = 1,
        CanSizeHorizontally = 2,
        CanMoveHorizontally = 4,
        CanMoveVertically = 8,
        /// <summary>
        /// CanMove is 12 and CanSize is 3, so a test such as (caps &amp; CanMove) == CanMove
        /// succeeds only when both axes are allowed.
        /// </summary>
        CanMove = CanMoveHorizontally | CanMoveVertically,
        CanSize = CanSizeVertically | CanSizeHorizontally
    }
}
