/*
 * Provides extension checks that renderers run on report items. The text box angle tests normalize
 * any angle into 0 to 360 before comparing. IsInteractive reports whether an item has an action,
 * toggle or sort, or is a custom item, map or chart, and the delayed checks inspect the render
 * program behind an item. Null inputs give false, except GetAngle, which returns 0, and
 * IsActionEmpty, which treats null as empty.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Core.Report;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    public static class ReportItemExtensions
    {
        public static bool IsVerticalAngled(this ITextBox tb)
        {
            if (tb == null)
                return false;
            // Normalizing here as well is harmless, since the float overload repeats it.
            return IsVerticalAngled(((tb?.Style.Angle ?? 0f) % 360f + 360f) % 360f);
        }

        public static bool IsVerticalAngled(float textBoxAngle)
        {
            // Adding 360 after the first modulo lifts negative angles, e.g. -90 becomes 270 and
            // 450 becomes 90; only exactly 90 or 270 count as vertical.
            textBoxAngle = (textBoxAngle % 360f + 360f) % 360f;

            return textBoxAngle == 90 || textBoxAngle == 270;
        }

        internal static float GetAngle(this ITextBox tb)
        {
            if (tb == null)
                return 0;

            return (tb.Style.Angle % 360f + 360f) % 360f;
        }

        internal static bool IsActionEmpty(this IAction action)
        {
            var actionBase = action as ActionBase;
            // Any action that is not an ActionBase is treated as empty, as is null.
            return actionBase == null || actionBase.IsEmpty;
        }

        /// <summary>
        /// Checks item for iteractivity
        /// </summary>
        /// <param name="item">Item to check</param>
        public static bool IsInteractive(this IReportItem item)
        {
            if (item == null)
                return false;

            // The checks run in order and the first match returns true; an action whose type is
            // ActionType.None does not count.
            if (item.Action != null && item.Action.ActionType != ActionType.None)
                return true;

            if (item is IToggleController tr && tr.IsToggle)
                return true;

            if (item is ISortingController sc && sc.CanSort)
                return true;

            if (item is ICustomReportItem)
                return true;

            if (item is IMap || item is IChart)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if item delayed hidded
        /// </summary>
        public static bool IsDelayedHidded(this IReportItem item)
        {
            if (item == null)
                return false;

            if (item is IReportItemRender ic)
            {
                // Only items implementing IReportItemRender can be delayed hidden; a missing
                // Program counts as not hidden.
                if (ic.Program?.IsDelayedHidden ?? false)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if item delayed property
        /// </summary>
        public static bool HasStyleDelayedProperties(this IReportItem item)
        {
            if (item == null)
                return false;

            if (item is IReportItemRender ic)
            {
                // A null Program or Style gives false.
                if (ic.Program?.Style?.HasDelayedProperties ?? false)
                    return true;
            }

            return false;
        }
    }
}
