/*
 * Extension helpers that classify report items for rendering. They bring text box rotation angles
 * into the range 0 to 360 and test whether an angle is vertical. They also test whether an action
 * is empty and decide whether an item is interactive or carries delayed-hidden or delayed style
 * state. The methods that take an item return false or 0 for a null item instead of throwing.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    public static class ReportItemExtensions
    {
        public static bool IsVerticalAngled(this ITextBox tb)
        {
            if (tb == null) return false;
            // A null text box is handled by the line above, and the float overload normalizes the
            // angle again, so passing the already normalized value does not change the result.
            return IsVerticalAngled(((tb?.Style.Angle ?? 0f) % 360 + 360) % 360);
        }

        public static bool IsVerticalAngled(float textBoxAngle)
        {
            // Maps any angle into [0, 360) so negative and large values compare correctly: -90
            // gives (-90 + 360) % 360 = 270 and 450 gives 90, and both count as vertical. The test
            // is exact equality, so 89.9 is not vertical.
            textBoxAngle = (textBoxAngle % 360 + 360) % 360;
            return textBoxAngle == 90 || textBoxAngle == 270;
        }

        internal static float GetAngle(this ITextBox tb)
        {
            if (tb == null) return 0;
            // Uses the same normalization as IsVerticalAngled, so -30 becomes 330 and 720 becomes
            // 0.
            return (tb.Style.Angle % 360 + 360) % 360;
        }

        internal static bool IsActionEmpty(this IAction action)
        {
            // True for a null action and for any action that is not an ActionBase, as well as for
            // an ActionBase that reports itself empty.
            return !(action is ActionBase ab) || ab.IsEmpty;
        }

        /// <summary>
        /// Checks if the report item has an action or is a toggled item/interactive sort text box and is interactive.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True if the item is interactive; false otherwise.</returns>
        public static bool IsInteractive(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem item)
        {
            if (item == null) return false;

            // The checks run in order and the first match returns true. An action whose type is
            // None does not make the item interactive.
            if (item.Action != null && item.Action.ActionType != ActionType.None)
            {
                return true;
            }
            if (item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleController ti && ti.IsToggle)
            {
                return true;
            }

            if (item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISortingController sort && sort.CanSort)
            {
                return true;
            }

            // Custom report items, maps and charts count as interactive whatever their action,
            // toggle or sort state.
            if (item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ICustomReportItem)
            {
                return true;
            }

            return item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap ||
                   item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart;
        }

        /// <summary>
        /// Only items that implement IReportItedalteVik and have a program can be delayed-hidden;
        /// every other item returns false.
        /// </summary>
        public static bool IsDelayedHidded(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem item)
        {
            if (item == null) return false;

            if (item is IReportItedalteVik rb)
            {
                if (rb.Program?.IsDelayedHidden == true) return true;
            }

            return false;
        }

        public static bool HasStyleDelayedProperties(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem item)
        {
            if (item == null) return false;

            if (item is IReportItedalteVik rb)
            {
                // A null Program or a null Style makes the comparison false instead of throwing,
                // so the method returns false.
                if (rb.Program?.Style?.HasDelayedProperties == true) return true;
            }

            return false;
        }
    }
}
