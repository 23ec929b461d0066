/*
 * Stacks the children of a scrollable container from top to bottom each time the container raises
 * Layout. Children are handled in Controls order: each gets a gap from LayoutUtils.GetGap and an
 * indent, is stretched to the client width minus that indent, and then the running top advances by
 * its height. Children implementing ILayoutElement report their own size through GetDesiredSize.
 * The Layout handler is attached in the constructor and detached on Dispose.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class StackLayoutManager : System.ComponentModel.Component
	{
		public StackLayoutManager(
			ScrollableControl layoutContainer,
			IServiceProvider serviceProvider)
		{
			ControlRendering = new ControlRendering(serviceProvider, null);
			LayoutContainer = layoutContainer ?? throw new ArgumentNullException(nameof(layoutContainer));
			// Vertical is the only direction the handler arranges; any other value leaves the
			// children where they are.
			this.Direction = StackLayoutDirection.Vertical;
			AttachEvents();
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DetachEvents();
			}
			base.Dispose(disposing);
		}

		#endregion

		private void AttachEvents()
		{
			if (LayoutContainer != null)
			{
				LayoutContainer.Layout += OnLayoutContainer_LayoutHandler;
			}
		}

		private void DetachEvents()
		{
			if (LayoutContainer != null)
			{
				LayoutContainer.Layout -= OnLayoutContainer_LayoutHandler;
			}
		}

		public ScrollableControl LayoutContainer { get; }

		public StackLayoutDirection Direction
		{
			get; set;
		}

		public IControlRendering ControlRendering
		{
			get; }

		private void OnLayoutContainer_LayoutHandler(object sender, LayoutEventArgs e)
		{
			// The using block resumes the container's layout with performLayout true, including on
			// the early return below.
			using (new SuspendLayoutTransaction(LayoutContainer, performLayout: true))
			{
				var fullClientWidth = LayoutContainer.ClientRectangle.Width;
				if (Direction != StackLayoutDirection.Vertical)
				{
					return;
				}
				// Starting at minus the scroll offset keeps positions relative to the scrolled
				// content, e.g. with an offset of 50 the first child goes to -50.
				var top = -LayoutContainer.VerticalScroll.Value;
				Control previousControl = null;
				var controls = LayoutContainer.Controls;
				foreach (Control childControl in controls)
				{
					using (new SuspendLayoutTransaction(childControl, performLayout: true))
					{
						// The desired height is used only for this initial SetBounds; GetHeight
						// below may change it again.
						var childSize = this.GetDesiredSize(childControl);
						var gap = LayoutUtils.GetGap(this.ControlRendering, previousControl, childControl);
						top += gap;
						var indention = LayoutUtils.GetIndention(this.ControlRendering, childControl);
						childControl.SetBounds(indention, top, fullClientWidth - indention,
											  childSize.Height);
						var table = childControl as TableLayoutContainer;
						if (table != null)
						{
							// Table containers are undocked so that docking cannot override the
							// bounds just set.
							table.Dock = DockStyle.None;
						}
					}
					// The height is read after the child's layout has resumed, so any resize made
					// during that layout is counted.
					top += this.GetHeight(childControl);
					previousControl = childControl;
				}
			}
		}

		/// <summary>
		/// For an ILayoutElement the height is re-requested against the container size and applied
		/// only if it differs.
		/// </summary>
		private int GetHeight(Control child)
		{
			if (child is ILayoutElement)
			{
				var desiredSize = ((ILayoutElement)child).GetDesiredSize(LayoutContainer.Size);
				if (desiredSize.Height != child.Height)
				{
					child.SetBounds(child.Left, child.Top, child.Width, desiredSize.Height,
									BoundsSpecified.Height);
				}
			}
			return child.Height;
		}

		private Size GetDesiredSize(Control child)
		{
			Size desiredSize;
			if (child is ILayoutElement)
			{
				desiredSize = ((ILayoutElement)child).GetDesiredSize(LayoutContainer.Size);
			}
			else if (child.Controls.Count > 0)
			{
				// The height reaches the bottom of the last child by collection index, plus its
				// bottom margin, e.g. Top 40, Height 20, Margin.Bottom 3 give 63.
				var lastChild = child.Controls[child.Controls.Count - 1];
				desiredSize = new Size(child.Width, lastChild.Top + lastChild.Height + lastChild.Margin.Bottom);
			}
			else
			{
				desiredSize = child.Size;
			}
			return desiredSize;
		}
	}
}
