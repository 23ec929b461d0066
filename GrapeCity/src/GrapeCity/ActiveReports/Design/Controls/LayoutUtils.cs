/*
 * Computes vertical gaps, left indentation and horizontal gutters between designer controls from
 * ControlInfo spacing records. Controls implementing ILayoutContainer are treated as trees: the
 * private helpers walk TopControl or BottomControl links down to a leaf and ask whether an
 * AssociatedControlGroup lies on that path. Spacing data comes from the control itself when it is
 * an ILayoutControl, otherwise from IControlRendering by the control's type. StackLayoutManager
 * and AssociatedControlGroup call these helpers while positioning children.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
namespace GrapeCity.ActiveReports.Design.Controls
{
    public static class LayoutUtils
    {
        internal const int SpaceUnderControlGroup = 6;
        /// <summary>
        /// Follows TopControl links through nested containers until it reaches a control that is
        /// not an ILayoutContainer; a control that is not a container is returned as is.
        /// </summary>
        private static Control GetTopMostControl(Control control)
        {
            ILayoutContainer layoutContainer = control as ILayoutContainer;
            if (layoutContainer == null)
            {
                return control;
            }
            Control control2 = layoutContainer.TopControl;
            while (control2 is ILayoutContainer)
            {
                control2 = ((ILayoutContainer)control2).TopControl;
            }
            return control2;
        }
        private static Control GetBottomMostControl(Control control)
        {
            ILayoutContainer layoutContainer = control as ILayoutContainer;
            if (layoutContainer == null)
            {
                return control;
            }
            Control control2 = layoutContainer.BottomControl;
            while (control2 is ILayoutContainer)
            {
                control2 = ((ILayoutContainer)control2).BottomControl;
            }
            return control2;
        }
        /// <summary>
        /// True when the control itself is an AssociatedControlGroup, or when any container on its
        /// chain of BottomControl links is one; the loop stops at the first link that is not an
        /// ILayoutContainer, and that leaf is not tested.
        /// </summary>
        private static bool IsBottomControlAnAssociatedControlGroup(Control control)
        {
            ILayoutContainer layoutContainer = control as ILayoutContainer;
            if (layoutContainer == null)
            {
                return false;
            }
            if (layoutContainer is AssociatedControlGroup)
            {
                return true;
            }
            for (Control control2 = layoutContainer.BottomControl; control2 is ILayoutContainer; control2 = ((ILayoutContainer)control2).BottomControl)
            {
                if (control2 is AssociatedControlGroup)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same test as the bottom check, walking TopControl links instead.
        /// </summary>
        private static bool IsTopControlAnAssociatedControlGroup(Control control)
        {
            ILayoutContainer layoutContainer = control as ILayoutContainer;
            if (layoutContainer == null)
            {
                return false;
            }
            if (layoutContainer is AssociatedControlGroup)
            {
                return true;
            }
            for (Control control2 = layoutContainer.TopControl; control2 is ILayoutContainer; control2 = ((ILayoutContainer)control2).TopControl)
            {
                if (control2 is AssociatedControlGroup)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An ILayoutControl supplies its own info; any other control gets the info that
        /// controlRendering returns for its runtime type.
        /// </summary>
        private static ControlInfo GetControlInfo(IControlRendering controlRendering, Control control)
        {
            if (!(control is ILayoutControl))
            {
                return controlRendering.ControlInfo(control.GetType());
            }
            return ((ILayoutControl)control).ControlInfo;
        }
        private static ControlInfo GetTopMostControlInfo(IControlRendering controlRendering, Control control)
        {
            Control topMostControl = GetTopMostControl(control);
            return GetControlInfo(controlRendering, topMostControl);
        }
        public static ControlInfo GetBottomMostControlInfo(IControlRendering controlRendering, Control control)
        {
            Control bottomMostControl = GetBottomMostControl(control);
            return GetControlInfo(controlRendering, bottomMostControl);
        }
        /// <summary>
        /// Returns the vertical gap above currentControl by comparing the lowest leaf of
        /// previousControl with the highest leaf of currentControl; a null previousControl, as for
        /// the first control in a stack, gives 0.
        /// </summary>
        public static int GetGap(IControlRendering controlRendering, Control previousControl, Control currentControl)
        {
            if (previousControl == null)
            {
                return 0;
            }
            bool flag = IsTopControlAnAssociatedControlGroup(currentControl);
            bool flag2 = IsBottomControlAnAssociatedControlGroup(previousControl);
            ControlInfo topMostControlInfo = GetTopMostControlInfo(controlRendering, currentControl);
            ControlInfo bottomMostControlInfo = GetBottomMostControlInfo(controlRendering, previousControl);
            Control bottomMostControl = GetBottomMostControl(previousControl);
            Control topMostControl = GetTopMostControl(currentControl);
            // Heading labels are checked before groups: a heading on either side uses the smaller
            // BetweenHeaderLabel value, even if an AssociatedControlGroup is also involved.
            if (bottomMostControl is ChildPanelHeadingLabel || topMostControl is ChildPanelHeadingLabel || topMostControl is ControlGroupHeadingLabel)
            {
                return Math.Min(topMostControlInfo.ControlSpacingInfo.BetweenHeaderLabel, bottomMostControlInfo.ControlSpacingInfo.BetweenHeaderLabel);
            }
            // Next to an associated group the larger spacing wins; otherwise the smaller standard
            // spacing is used. Example: values of 8 and 5 give 8 for
            // BetweenAssociatedControlGroups but 5 for BetweenStandardControls.
            if (flag || flag2)
            {
                return Math.Max(topMostControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups, bottomMostControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups);
            }
            return Math.Min(topMostControlInfo.ControlSpacingInfo.BetweenStandardControls, bottomMostControlInfo.ControlSpacingInfo.BetweenStandardControls);
        }
        /// <summary>
        /// Indentation is the control's Indentions count times the Indention spacing from its info.
        /// ILayoutControl is checked before ILayoutContainer, a control that is neither gets 0, and
        /// a count of zero or less gives 0. Example: 2 indentions at a spacing of 12 give 24.
        /// </summary>
        public static int GetIndention(IControlRendering controlRendering, Control control)
        {
            int i;
            ILayoutControl layoutControl = control as ILayoutControl;
            if (layoutControl == null)
            {
                ILayoutContainer layoutContainer = control as ILayoutContainer;
                if (layoutContainer == null)
                {
                    return 0;
                }
                i = layoutContainer.Indentions;
            }
            else
            {
                i = layoutControl.Indentions;
            }
            if (i <= 0)
            {
                return 0;
            }
            var controlInfo = GetControlInfo(controlRendering, control);
            return i * controlInfo.ControlSpacingInfo.Indention;
        }
        /// <summary>
        /// The gutter between a left and a right control is the larger of their two gutter values,
        /// so 4 and 10 give 10.
        /// </summary>
        public static int GetGutter(IControlRendering controlRendering, Control leftControl, Control rightControl)
        {
            var controlInfo = GetControlInfo(controlRendering, leftControl);
            var controlInfo2 = GetControlInfo(controlRendering, rightControl);
            return Math.Max(controlInfo.ControlSpacingInfo.Gutter, controlInfo2.ControlSpacingInfo.Gutter);
        }
        public static int GetGutter(IControlRendering controlRendering, Control control)
        {
            return GetControlInfo(controlRendering, control).ControlSpacingInfo.Gutter;
        }
    }
}
