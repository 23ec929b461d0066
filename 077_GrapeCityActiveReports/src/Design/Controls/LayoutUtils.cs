/*
 * Computes spacing, indentation and gutter widths for stacked editor controls from ControlInfo
 * metrics. A nested ILayoutContainer is resolved by following its TopControl or BottomControl
 * links to the first control that is not a container. That control's ControlInfo supplies the
 * numbers; it is the control's own info if it implements ILayoutControl, otherwise a lookup by
 * type. GetGap chooses between header, associated-group and standard spacing.
 * AssociatedControlGroup and StackLayoutManager call these helpers while positioning controls.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal static class LayoutUtils
    {
        internal const int SpaceUnderControlGroup = 6;

        /// <summary>
        /// A control that is not a container is returned as is. Otherwise the TopControl links are
        /// followed until the result stops being an ILayoutContainer.
        /// </summary>
        private static Control GetTopMostControl(Control control)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(control is ILayoutContainer container))
            {
                return control;
            }

            Control topMost = container.TopControl;
            for (; topMost is ILayoutContainer; topMost = ((ILayoutContainer)topMost).TopControl)
            {
                // ReSharper disable once EmptyEmbeddedStatement
            }

            return topMost;
        }

        private static Control GetBottomMostControl(Control control)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(control is ILayoutContainer container))
            {
                return control;
            }

            Control bottomMost = container.BottomControl;
            for (; bottomMost is ILayoutContainer; bottomMost = ((ILayoutContainer)bottomMost).BottomControl)
            {
                // ReSharper disable once EmptyEmbeddedStatement
            }

            return bottomMost;
        }

        /// <summary>
        /// Returns true if the control itself is an AssociatedControlGroup, or if any container
        /// along its BottomControl chain is one. Only nodes that are ILayoutContainer are tested;
        /// the final leaf is not.
        /// </summary>
        private static bool IsBottomControlAnAssociatedControlGroup(Control control)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(control is ILayoutContainer container))
            {
                return false;
            }
            if (container is AssociatedControlGroup)
            {
                return true;
            }

            for (Control bottomMost = container.BottomControl; bottomMost is ILayoutContainer; bottomMost = ((ILayoutContainer)bottomMost).BottomControl)
            {
                if (bottomMost is AssociatedControlGroup)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors the bottom check, but walks the TopControl chain.
        /// </summary>
        private static bool IsTopControlAnAssociatedControlGroup(Control control)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(control is ILayoutContainer container))
            {
                return false;
            }
            if (container is AssociatedControlGroup)
            {
                return true;
            }

            for (Control topMost = container.TopControl; topMost is ILayoutContainer; topMost = ((ILayoutContainer)topMost).TopControl)
            {
                if (topMost is AssociatedControlGroup)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A control's own ControlInfo takes precedence over the rendering service's per-type
        /// lookup.
        /// </summary>
        private static ControlInfo GetControlInfo(IControlRendering controlRendering, Control c)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (c is ILayoutControl layoutControl)
            {
                return layoutControl.ControlInfo;
            }

            return controlRendering.ControlInfo(c.GetType());
        }

        private static ControlInfo GetTopMostControlInfo(IControlRendering controlRendering, Control control)
        {
            Control c = GetTopMostControl(control);
            return GetControlInfo(controlRendering, c);
        }

        public static ControlInfo GetBottomMostControlInfo(IControlRendering controlRendering, Control control)
        {
            Control c = GetBottomMostControl(control);
            return GetControlInfo(controlRendering, c);
        }

        /// <summary>
        /// A null ctlA means ctlB is the first control in the stack, so there is no gap.
        /// </summary>
        public static int GetGap(IControlRendering controlRendering, Control ctlA, Control ctlB)
        {
            if (ctlA is null)
            {
                return 0;
            }

            bool isTopControlAnAssociatedControlGroup = IsTopControlAnAssociatedControlGroup(ctlB);
            bool isBottomControlAnAssociatedControlGroup = IsBottomControlAnAssociatedControlGroup(ctlA);
            ControlInfo topControlInfo = GetTopMostControlInfo(controlRendering, ctlB);
            ControlInfo bottomControlInfo = GetBottomMostControlInfo(controlRendering, ctlA);

            Control ctlABottom = GetBottomMostControl(ctlA);
            Control ctlBTop = GetTopMostControl(ctlB);

            // The heading rule comes first. A ChildPanelHeadingLabel on either side of the
            // boundary, or a ControlGroupHeadingLabel starting ctlB, uses the smaller of the two
            // header spacings.
            if (ctlABottom is ChildPanelHeadingLabel || ctlBTop is ChildPanelHeadingLabel || ctlBTop is ControlGroupHeadingLabel)
            {
                return Math.Min(
                           topControlInfo.ControlSpacingInfo.BetweenHeaderLabel,
                           bottomControlInfo.ControlSpacingInfo.BetweenHeaderLabel);
            }

            // Associated groups take the larger spacing. For example, values of 8 and 10 give 10,
            // while the standard fallback below with values 4 and 6 gives 4.
            if (isTopControlAnAssociatedControlGroup || isBottomControlAnAssociatedControlGroup)
            {
                return Math.Max(
                           topControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups,
                           bottomControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups);
            }

            return Math.Min(
                       topControlInfo.ControlSpacingInfo.BetweenStandardControls,
                       bottomControlInfo.ControlSpacingInfo.BetweenStandardControls);
        }

        /// <summary>
        /// The indentation level comes from ILayoutControl first, then from ILayoutContainer; other
        /// controls get 0. Zero or negative levels give 0. Otherwise the level is multiplied by the
        /// control's per-level Indention, so 2 levels of 10 give 20.
        /// </summary>
        public static int GetIndention(IControlRendering controlRendering, Control c)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            var lc = c as ILayoutControl;
            int indentions;
            if (lc is null)
            {
                // ReSharper disable once SuspiciousTypeConversion.Global
                var container = c as ILayoutContainer;
                if (container is null)
                {
                    return 0;
                }

                indentions = container.Indentions;
            }
            else
            {
                indentions = lc.Indentions;
            }

            if (indentions <= 0)
            {
                return 0;
            }

            ControlInfo controlInfo = GetControlInfo(controlRendering, c);
            return indentions * controlInfo.ControlSpacingInfo.Indention;
        }

        /// <summary>
        /// Uses the wider of the two controls' gutters, so neither control gets less than its own
        /// minimum.
        /// </summary>
        public static int GetGutter(IControlRendering controlRendering, Control ctlA, Control ctlB)
        {
            ControlInfo ctlAInfo = GetControlInfo(controlRendering, ctlA);
            ControlInfo ctlBInfo = GetControlInfo(controlRendering, ctlB);
            return Math.Max(ctlAInfo.ControlSpacingInfo.Gutter, ctlBInfo.ControlSpacingInfo.Gutter);
        }

        public static int GetGutter(IControlRendering controlRendering, Control c)
        {
            return GetControlInfo(controlRendering, c).ControlSpacingInfo.Gutter;
        }
    }
}
