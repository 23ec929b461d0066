/*
 * Computes spacing for stacked designer controls: vertical gaps between neighbours, left
 * indentation and horizontal gutters. Nested ILayoutContainer controls are followed down their
 * TopControl or BottomControl chain, so that the control actually touching a neighbour supplies
 * the ControlInfo. That info comes from the control itself when it implements ILayoutControl,
 * otherwise from IControlRendering by control type. StackLayoutManager and AssociatedControlGroup
 * use these helpers.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal static class LayoutUtils
	{
		internal const int SpaceUnderControlGroup = 6;

		/// <summary>
		/// A plain control returns itself; a container is followed through TopControl until the
		/// first non-container is reached.
		/// </summary>
		private static Control GetTopMostControl(Control control)
		{
			var container = control as ILayoutContainer;
			if (container == null)
			{
				return control;
			}
			var retval = container.TopControl;
			while (retval is ILayoutContainer)
			{
				retval = ((ILayoutContainer)retval).TopControl;
			}
			return retval;
		}

		/// <summary>
		/// Same walk as GetTopMostControl, but along BottomControl.
		/// </summary>
		private static Control GetBottomMostControl(Control control)
		{
			var container = control as ILayoutContainer;
			if (container == null)
			{
				return control;
			}
			var retval = container.BottomControl;
			while (retval is ILayoutContainer)
			{
				retval = ((ILayoutContainer)retval).BottomControl;
			}
			return retval;
		}

		/// <summary>
		/// True when the control, or any container on its BottomControl chain, is an
		/// AssociatedControlGroup; the final non-container at the end of the chain is not tested.
		/// </summary>
		private static bool IsBottomControlAnAssociatedControlGroup(Control control)
		{
			var container = control as ILayoutContainer;
			if (container == null)
			{
				return false;
			}
			if (container is AssociatedControlGroup)
			{
				return true;
			}
			var bottomControl = container.BottomControl;
			while (bottomControl is ILayoutContainer)
			{
				if (bottomControl is AssociatedControlGroup)
				{
					return true;
				}
				bottomControl = ((ILayoutContainer)bottomControl).BottomControl;
			}
			return false;
		}

		/// <summary>
		/// Mirror of the bottom check, walking the TopControl chain instead.
		/// </summary>
		private static bool IsTopControlAnAssociatedControlGroup(Control control)
		{
			var container = control as ILayoutContainer;
			if (container == null)
			{
				return false;
			}
			if (container is AssociatedControlGroup)
			{
				return true;
			}
			var topControl = container.TopControl;
			while (topControl is ILayoutContainer)
			{
				if (topControl is AssociatedControlGroup)
				{
					return true;
				}
				topControl = ((ILayoutContainer)topControl).TopControl;
			}
			return false;
		}

		/// <summary>
		/// An ILayoutControl supplies its own info; anything else is looked up by its runtime type.
		/// </summary>
		private static ControlInfo GetControlInfo(IControlRendering controlRendering, Control control)
		{
			var controlStyle = control as ILayoutControl;
			if (controlStyle != null)
			{
				return controlStyle.ControlInfo;
			}
			return controlRendering.ControlInfo(control.GetType());
        }

		private static ControlInfo GetTopMostControlInfo(IControlRendering controlRendering, Control control)
		{
			var topControl = GetTopMostControl(control);
			return GetControlInfo(controlRendering, topControl);
		}

		public static ControlInfo GetBottomMostControlInfo(IControlRendering controlRendering, Control control)
		{
			var bottomControl = GetBottomMostControl(control);
			return GetControlInfo(controlRendering, bottomControl);
		}

		public static int GetGap(IControlRendering controlRendering, Control previousControl, Control currentControl)
		{
			// The first control in a stack gets no gap above it.
			if (previousControl == null)
				return 0;
			var currentControlIsAssociatedControl = IsTopControlAnAssociatedControlGroup(currentControl);
			var previousControlIsAssociatedControl = IsBottomControlAnAssociatedControlGroup(previousControl);
			var currentControlInfo = GetTopMostControlInfo(controlRendering, currentControl);
			var previousControlInfo = GetBottomMostControlInfo(controlRendering, previousControl);
			var previousFinalChild = GetBottomMostControl(previousControl);
			var currentFinalChild = GetTopMostControl(currentControl);
			// Heading labels take priority over the associated-group rule, so a heading next to a
			// group still uses BetweenHeaderLabel.
			if (previousFinalChild is ChildPanelHeadingLabel || currentFinalChild is ChildPanelHeadingLabel ||
				currentFinalChild is ControlGroupHeadingLabel)
			{
				return Math.Min(currentControlInfo.ControlSpacingInfo.BetweenHeaderLabel,
								previousControlInfo.ControlSpacingInfo.BetweenHeaderLabel);
			}
			else if (currentControlIsAssociatedControl || previousControlIsAssociatedControl)
			{
				// Unlike the other two cases this takes the larger value, e.g. spacings of 8 and
				// 12 give 12.
				return Math.Max(currentControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups,
								previousControlInfo.ControlSpacingInfo.BetweenAssociatedControlGroups);
			}
			else
			{
				return Math.Min(currentControlInfo.ControlSpacingInfo.BetweenStandardControls,
								previousControlInfo.ControlSpacingInfo.BetweenStandardControls);
			}
		}

		/// <summary>
		/// ILayoutControl is checked before ILayoutContainer. A count of zero or less returns 0
		/// without looking up info; otherwise the result is count times the Indention spacing, e.g.
		/// 2 × 10 = 20.
		/// </summary>
		public static int GetIndention(IControlRendering controlRendering, Control control)
		{
			int indentions;
			var ls = control as ILayoutControl;
			if (ls == null)
			{
				var le = control as ILayoutContainer;
				if (le == null)
				{
					return 0;
				}
				indentions = le.Indentions;
			}
			else
			{
				indentions = ls.Indentions;
			}
			if (indentions <= 0)
			{
				return 0;
			}
			var controlInfo = GetControlInfo(controlRendering, control);
			return indentions*controlInfo.ControlSpacingInfo.Indention;
		}

		/// <summary>
		/// The larger gutter of the two neighbours is used.
		/// </summary>
		public static int GetGutter(IControlRendering controlRendering, Control leftControl, Control rightControl)
		{
			var leftInfo = GetControlInfo(controlRendering, leftControl);
			var rightInfo = GetControlInfo(controlRendering, rightControl);
			var gutter = Math.Max(leftInfo.ControlSpacingInfo.Gutter, rightInfo.ControlSpacingInfo.Gutter);
			return gutter;
		}

		public static int GetGutter(IControlRendering controlRendering, Control control)
		{
			var info = GetControlInfo(controlRendering, control);
			return info.ControlSpacingInfo.Gutter;
		}
	}
}
