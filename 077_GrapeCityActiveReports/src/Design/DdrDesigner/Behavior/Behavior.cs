using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>Structure to support designs that can manipulate collections of items.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class Behavior
	{
		/// <summary>Gets the cursor that is displayed if the mouse passes over established boundaries, or to allow the behavior to click the end of a drag-and-drop operation.</summary>
		/// <returns>A <see cref="T:System.Windows.Forms.Cursor" /> that represents the default shape to display in the cursor in that area.</returns>
		public virtual Cursor Cursor
		{
			get
			{
				return Cursors.Default;
			}
		}

		/// <summary>Gets a value indicating whether this behavior is overriding (and therefore disabling) all commands in the design view.</summary>
		/// <returns>
		///     <see langword="true" /> if the behavior overrides the shortcut keys to provide a drag-and-drop; otherwise, <see langword="false" />.</returns>
		public virtual bool DisableAllCommands
		{
			get
			{
				return false;
			}
		}

		/// <summary>Returns a menu command for the specified <see cref="T:System.ComponentModel.Design.CommandID" />.</summary>
		/// <param name="commandId">A <see cref="T:System.ComponentModel.Design.CommandID" /> that identifies a shortcut menu command. </param>
		/// <returns>Returns a <see cref="T:System.ComponentModel.Design.MenuCommand" /> for the specified <see cref="T:System.ComponentModel.Design.CommandID" />.</returns>
		public virtual MenuCommand FindCommand(CommandID commandId)
		{
			return null;
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the event. </param>
		/// <param name="eventArgs">A <see cref="T:System.Windows.Forms.DragEventArgs" /> that contains the related event data. </param>
		public virtual void OnDragDrop(Glyph glyph, DragEventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the event. </param>
		/// <param name="eventArgs">A <see cref="T:System.Windows.Forms.DragEventArgs" /> that contains the related event data. </param>
		public virtual void OnDragEnter(Glyph glyph, DragEventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="eventArgs">An <see cref="T:System.EventArgs" /> that contains the event data. </param>
		public virtual void OnDragLeave(Glyph glyph, EventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation.</param>
		/// <param name="eventArgs">A <see cref="T:System.Windows.Forms.DragEventArgs" /> that contains the event data. </param>
		public virtual void OnDragOver(Glyph glyph, DragEventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="eventArgs">A <see cref="T:System.Windows.Forms.GiveFeedbackEventArgs" /> that contains the event data. </param>
		public virtual void OnGiveFeedback(Glyph glyph, GiveFeedbackEventArgs eventArgs)
		{
		}

		internal virtual void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="eventArgs">A <see cref="T:System.EventArgs" /> that contains the event data. </param>
		public virtual void OnLoseCapture(Glyph glyph, EventArgs eventArgs)
		{
		}

		/// <summary>Enables the behavior to support changing the mouse double-click semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="button">One of the <see cref="T:System.Windows.Forms.MouseButtons" /> values that represents the state of the mouse. </param>
		/// <param name="mouseLocation">A <see cref="T:System.Drawing.Point" /> that represents the current position of the mouse pointer.</param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseDoubleClick(Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse button-down semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="button">One of the <see cref="T:System.Windows.Forms.MouseButtons" /> values that represents the state of the mouse. </param>
		/// <param name="mouseLocation">A <see cref="T:System.Drawing.Point" /> that represents the current position of the mouse pointer. </param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse enter semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseEnter(Glyph glyph)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse hover semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation.</param>
		/// <param name="mouseLocation">A <see cref="T:System.Drawing.Point" /> that represents the current position of the mouse pointer. </param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen, otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseHover(Glyph glyph, Point mouseLocation)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse leave semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseLeave(Glyph glyph)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse-move semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="button">One of the <see cref="T:System.Windows.Forms.MouseButtons" /> values that represents the state of the mouse. </param>
		/// <param name="mouseLocation">A <see cref="T:System.Drawing.Point" /> that represents the current position of the mouse pointer.</param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse button-up semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="button">One of the <see cref="T:System.Windows.Forms.MouseButtons" /> values that represents the state of the mouse.</param>
		/// <returns>
		///     <see langword="false" /> if we need to invalidate the current region of the screen; otherwise, <see langword="true" />.</returns>
		public virtual bool OnMouseUp(Glyph glyph, MouseButtons button)
		{
			return false;
		}

		/// <summary>Enables the behavior to support changing the mouse drag-and-drop semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="e">A <see cref="T:System.Windows.Forms.QueryContinueDragEventArgs" /> that contains the event data. </param>
		public virtual void OnQueryContinueDrag(Glyph glyph, QueryContinueDragEventArgs e)
		{
		}

		/// <summary>Enables the behavior to support changing the keyboard-down semantics.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs" /> containing event data. </param>
		public virtual void OnKeyDown(Glyph glyph, KeyEventArgs e)
		{
		}

		/// <summary>Enables behaviors to respond to successful field drop.</summary>
		/// <param name="glyph">The <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the operation. </param>
		/// <param name="data">The dragged field description. </param>
		/// <returns>
		///     <see langword="true" />  to indicate to continue field drop; <see langword="false" /> to abort.</returns>
		public virtual bool OnFieldSelected(Glyph glyph, IDataObject data)
		{
			return false;
		}

		/// <summary>
		/// Builds a drag key state: 1 for the left button always set, plus 8 for Ctrl, 4 for Shift
		/// and 32 for Alt; Ctrl with Shift gives 13.
		/// </summary>
		internal static int GetKeyState()
		{
			Keys modifierKeys = Control.ModifierKeys;
			// The left-button bit is set without checking the actual mouse buttons.
			return 1 | (((modifierKeys & Keys.Control) == Keys.Control) ? 8 : 0) | (((modifierKeys & Keys.Shift) == Keys.Shift) ? 4 : 0) | (((modifierKeys & Keys.Alt) == Keys.Alt) ? 32 : 0);
		}

		/// <summary>Determines if designer lock is applied to the specified glyph.</summary>
		/// <param name="glyph">A <see cref="T:System.ComponentModel.Design.Behavior.Glyph" /> related to the event. </param>
		/// <returns>
		///     <see langword="true" /> if the designer lock is on; otherwise, <see langword="false" />.</returns>
		protected static bool GetDesignerLock(Glyph glyph)
		{
			if (glyph == null)
			{
				return false;
			}
			return Behavior.GetDesignerLock(glyph.Component as ReportItem);
		}

		/// <summary>
		/// A null item or an unsited item is never locked.
		/// </summary>
		protected static bool GetDesignerLock(ReportItem reportItem)
		{
			if (reportItem == null || reportItem.Site == null)
			{
				return false;
			}
			ILockableControls lockableControls;
			// A global lock through the lockable controls service wins over every other rule,
			// content placeholders included.
			if ((lockableControls = (reportItem.Site.GetService(typeof(ILockableControls)) as ILockableControls)) != null && lockableControls.LockControls)
			{
				return true;
			}
			// Content placeholders ignore layer locks, but only after the global lock check above.
			if (DesignerHelpers.IsContentPlaceHolder(reportItem))
			{
				return false;
			}
			Report reportFromServiceProvider = DesignerHelpers.GetReportFromServiceProvider(reportItem.Site);
			// The layer name match ignores case; an item whose layer is not found is treated as
			// unlocked.
			Layer layer = (reportFromServiceProvider == null) ? null : reportFromServiceProvider.Layers.FirstOrDefault((Layer a) => string.Equals(a.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase));
			return layer != null && layer.DesignerLock;
		}

		/// <summary>
		/// Locked or null glyphs get no capabilities at all; otherwise the cursor shape decides
		/// which edges can move or size.
		/// </summary>
		internal virtual SizeMoveCapabilities GetSizeMoveCapabilities(Glyph glyph, Point location, Cursor cursor)
		{
			if (glyph == null)
			{
				return SizeMoveCapabilities.None;
			}
			if (Behavior.GetDesignerLock(glyph))
			{
				return SizeMoveCapabilities.None;
			}
			SizeMoveCapabilities sizeMoveCapabilities = SizeMoveCapabilities.None;
			// Cursor comparison relies on the shared Cursors instances, so an equivalent cursor
			// created elsewhere matches nothing.
			if (cursor == Cursors.SizeAll)
			{
				sizeMoveCapabilities = SizeMoveCapabilities.CanMove;
			}
			else if (cursor == Cursors.SizeNS || cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE)
			{
				// Resizing from the top or left edge also moves the item, since that edge's
				// position changes; the bottom and right edges only size.
				if (location.Y <= glyph.Bounds.Top)
				{
					sizeMoveCapabilities |= SizeMoveCapabilities.CanMoveVertically;
				}
				if (location.X <= glyph.Bounds.Left)
				{
					sizeMoveCapabilities |= SizeMoveCapabilities.CanMoveHorizontally;
				}
				// Diagonal cursors grant sizing on both axes.
				if (cursor == Cursors.SizeNS || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE)
				{
					sizeMoveCapabilities |= SizeMoveCapabilities.CanSizeVertically;
				}
				if (cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE)
				{
					sizeMoveCapabilities |= SizeMoveCapabilities.CanSizeHorizontally;
				}
			}
			return sizeMoveCapabilities;
		}

		internal virtual void OnBeginDrag(Glyph glyph, EventArgs eventArgs)
		{
		}

		/// <summary>Indicates if the glyph could be moved by dragging.</summary>
		/// <param name="glyph">The glyph.</param>
		/// <returns>
		///     <see langword="true" /> if the glyph could be moved; <see langword="false" /> if the glyph allows only resizing.</returns>
		public virtual bool CanMoveGlyph(Glyph glyph)
		{
			if (glyph == null)
			{
				return false;
			}
			ReportItemDesigner reportItemDesigner = glyph.ComponentDesigner as ReportItemDesigner;
			if (reportItemDesigner == null)
			{
				return false;
			}
			// Items inside a container may move unless their parent is a grid, while grid and
			// tablix designers may move only when their parent is a grid.
			return (reportItemDesigner.Parent is IReportItemContainerDesigner && !reportItemDesigner.IsParentGrid) || reportItemDesigner.Parent is CompositeReportItemDesignerBase || (reportItemDesigner is IGridDesigner && reportItemDesigner.IsParentGrid) || (reportItemDesigner is TablixDesigner && reportItemDesigner.IsParentGrid);
		}

		internal virtual bool CanAutoResizeGlyph(Glyph glyph)
		{
			// Auto resize follows exactly the same rule as moving.
			return this.CanMoveGlyph(glyph);
		}

		internal virtual void UpdateChildrenSelection(Glyph glyph, Glyph childGlyph, Graphics graphics)
		{
		}

		/// <summary>Gets a  <see cref="T:System.Windows.Forms.Cursor" /> used for element move operation.</summary>
		/// <returns>A <see cref="T:System.Windows.Forms.Cursor" /> that represents the shape of element move operation.</returns>
		public static Cursor MoveEffectCursor
		{
			get
			{
				Cursor result;
				if ((result = Behavior.moveEffectCursor) == null)
				{
					// The cursor is created once from embedded resource bytes on first use and
					// cached for the process; the check is not synchronized, so concurrent first
					// calls may each create one.
					result = (Behavior.moveEffectCursor = new Cursor(new MemoryStream(CommonResources.DragEffectMove)));
				}
				return result;
			}
		}

		/// <summary>Gets a  <see cref="T:System.Windows.Forms.Cursor" /> used for element copy operation.</summary>
		/// <returns>A <see cref="T:System.Windows.Forms.Cursor" /> that represents the shape of element copy operation.</returns>
		public static Cursor CopyEffectCursor
		{
			get
			{
				Cursor result;
				if ((result = Behavior.copyEffectCursor) == null)
				{
					// Cached the same way as the move cursor.
					result = (Behavior.copyEffectCursor = new Cursor(new MemoryStream(CommonResources.DragEffectCopy)));
				}
				return result;
			}
		}

		private static Cursor moveEffectCursor;

		private static Cursor copyEffectCursor;
	}
}
