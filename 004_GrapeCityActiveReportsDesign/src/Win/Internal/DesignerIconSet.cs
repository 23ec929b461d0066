/*
 * Holds a fixed table of designer images, each a static Icon that maps the sizes 16, 24 and 32 to
 * delegates reading the matching DesignerResources entry. Each Icon is built with a C# collection
 * initializer, which calls an Add method taking a size and a delegate for every brace pair. That
 * means Icon must expose such an Add and implement IEnumerable. Callers read the fields directly,
 * and nothing here chooses among the sizes.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Has no access modifier, so it is internal; it only groups static fields.
    /// </summary>
    class DesignerIconSet
    {
        /// <summary>
        /// Not needed to reach any icon, since all fields are static and the type initializer sets
        /// them up before first use.
        /// </summary>
        public DesignerIconSet()
        {
        }
        #region Icons
        /// <summary>
        /// Each lambda is only stored, so its resource is read when Icon invokes the delegate, not
        /// when this field is initialized. A missing resource therefore fails at that later call.
        /// Each key matches the number in its resource name; for example, 24 pairs with
        /// CmdPreviewTab_24px.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdPreviewTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.CmdPreviewTab_16px},
            {24, () => DesignerResources.CmdPreviewTab_24px},
            {32, () => DesignerResources.CmdPreviewTab_32px}
        };
        /// <summary>
        /// Uses the same three-size layout as the preview tab, with keys kept in step with the
        /// _16px, _24px and _32px suffixes.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdCodeTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.CmdCodeTab_16px},
            {24, () => DesignerResources.CmdCodeTab_24px},
            {32, () => DesignerResources.CmdCodeTab_32px}
        };
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdDesignerTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.CmdDesignerTab_16px},
            {24, () => DesignerResources.CmdDesignerTab_24px},
            {32, () => DesignerResources.CmdDesignerTab_32px}
        };

        /// <summary>
        /// The fields are public static but not readonly, so an assignment anywhere replaces the
        /// Icon for every later reader.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon ShowDimensionLinesIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.ShowDimensionLinesIcon_16px},
            {24, () => DesignerResources.ShowDimensionLinesIcon_24px},
            {32, () => DesignerResources.ShowDimensionLinesIcon_32px}
        };

        /// <summary>
        /// Starts the grid group: the empty, lines and dot icons follow the same pattern.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridEmptyIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.GridEmptyIcon_16px},
            {24, () => DesignerResources.GridEmptyIcon_24px},
            {32, () => DesignerResources.GridEmptyIcon_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridLinesIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.GridLinesIcon_16px},
            {24, () => DesignerResources.GridLinesIcon_24px},
            {32, () => DesignerResources.GridLinesIcon_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridDotIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.GridDotIcon_16px},
            {24, () => DesignerResources.GridDotIcon_24px},
            {32, () => DesignerResources.GridDotIcon_32px}
        };

        /// <summary>
        /// The two snap icons pair their sizes the same way, each with its own resource set.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon SnapToGrid = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.SnapToGrid_16px},
            {24, () => DesignerResources.SnapToGrid_24px},
            {32, () => DesignerResources.SnapToGrid_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon SnapToLines = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.SnapToLines_16px},
            {24, () => DesignerResources.SnapToLines_24px},
            {32, () => DesignerResources.SnapToLines_32px}
        };

        /// <summary>
        /// The pan and select mouse-mode commands each get a separate Icon, even though both are
        /// built identically.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdMouseModePan = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.CmdMouseModePan_16px},
            {24, () => DesignerResources.CmdMouseModePan_24px},
            {32, () => DesignerResources.CmdMouseModePan_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdMouseModeSelect = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.CmdMouseModeSelect_16px},
            {24, () => DesignerResources.CmdMouseModeSelect_24px},
            {32, () => DesignerResources.CmdMouseModeSelect_32px}
        };

        /// <summary>
        /// Minus and Plus keep the same 16, 24 and 32 keys, so lookups by size behave alike for
        /// both.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon Minus = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.Minus_16px},
            {24, () => DesignerResources.Minus_24px},
            {32, () => DesignerResources.Minus_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon Plus = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.Plus_16px},
            {24, () => DesignerResources.Plus_24px},
            {32, () => DesignerResources.Plus_32px}
        };

        /// <summary>
        /// The script objects and script events icons close the table; adding an icon means adding
        /// a field with all three size entries.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon IconRpxScriptObjects = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.IconRpxScriptObjects_16px},
            {24, () => DesignerResources.IconRpxScriptObjects_24px},
            {32, () => DesignerResources.IconRpxScriptObjects_32px}
        };

        public static GrapeCity.ActiveReports.Design.Win.Internal.Icon IconRpxScriptEvents = new GrapeCity.ActiveReports.Design.Win.Internal.Icon {
            {16, () => DesignerResources.IconRpxScriptEvents_16px},
            {24, () => DesignerResources.IconRpxScriptEvents_24px},
            {32, () => DesignerResources.IconRpxScriptEvents_32px}
        };
        #endregion
    }
}
