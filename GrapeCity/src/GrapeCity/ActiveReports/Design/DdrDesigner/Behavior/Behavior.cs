using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{    
	/// <summary>
	/// Represents a base class the designer <see cref="BehaviorService">behavior service</see> 
	/// uses to implement specific behavior in a Windows Forms Designer user-interface (UI).
	/// </summary>
	/// 
	/// <remarks>
	/// You must inherit from this class when implementing a designer behavior. In 
	/// addition, you add your behavior to the <see cref="BehaviorService"/>  in your component designer.
	/// </remarks>
	/// 
	/// <seealso cref="BehaviorService"/>
	/// 
	public abstract class Behavior
	{
        /// <summary>
        /// Cached cursors created on first use and shared by all behaviors; they are never
        /// disposed.
        /// </summary>
        private static Cursor moveEffectCursor;
        private static Cursor copyEffectCursor;

        /// <summary>
        /// Called when the this instance is constructed.
        /// </summary>
        protected Behavior()
        {
        }
        #region Implementation

        /// <summary>
        /// Gets the cursor to be displayed when the mouse pointer is over the <see cref="Glyph"/> associated with this behavior.
        /// </summary>
        public virtual Cursor Cursor
        {
            // Base behaviors keep the default cursor; subclasses override to show resize or move
            // cursors.
            get { return Cursors.Default; }
        }

        /// <summary>
        /// Gets a value indicating whether the behavior recognizes and services the specified command.
        /// </summary>
        public virtual bool DisableAllCommands
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the command state of the command with the specified command ID.
        /// </summary>
        /// 
        /// <param name="commandId">The command ID of the command to query.</param>
        /// 
        /// <returns>The current command state of the specified command, null if this behavior does not support the specified command. The default implementation returns null.</returns>
        public virtual MenuCommand FindCommand(CommandID commandId)
        {
            // Returning null means the behavior does not handle the command.
            return null;
        }

		/// <summary>
		/// Occurs as the mouse is released over a drop target.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> under the mouse when the drag operation started.</param>
		/// <param name="eventArgs">A <see cref="DragEventArgs"/> that represents the event arguments for the drop operation.</param>
        public virtual void OnDragDrop(Glyph glyph, DragEventArgs eventArgs)
        {
        }

		/// <summary>
		/// Occurs when an object is dragged into the control's bounds.
		/// </summary>
		/// <param name="glyph">The <see cref="Glyph"/> under the mouse when the drag operation started.</param>
		/// <param name="eventArgs">A <see cref="DragEventArgs"/> that represents the event arguments for the drag operation.</param>
        public virtual void OnDragEnter(Glyph glyph, DragEventArgs eventArgs)
        {
        }

		/// <summary>
		/// Occurs when an object is dragged away from the control's bounds.
		/// </summary>
		/// <param name="glyph">The <see cref="Glyph"/> under the mouse when the drag operation started.</param>
		/// <param name="eventArgs">An <see cref="EventArgs"/> that represents the event arguments for the drag operation.</param>
        public virtual void OnDragLeave(Glyph glyph, EventArgs eventArgs)
        {
        }

		/// <summary>
		/// Occurs during a drag operation.
		/// </summary>
		/// <param name="glyph">The <see cref="Glyph"/> under the mouse when the drag operation started.</param>
		/// <param name="eventArgs">A <see cref="DragEventArgs"/> that represents the event arguments for the drag operation.</param>
        public virtual void OnDragOver(Glyph glyph, DragEventArgs eventArgs)
        {
        }

		/// <summary>
		/// Occurs as feedback is desired during a drag-and-drop operation.
		/// </summary>
		/// <param name="glyph">The <see cref="Glyph"/> under the mouse when the drag operation started.</param>
		/// <param name="eventArgs">A <see cref="GiveFeedbackEventArgs"/> that represents the event arguments for the drag operation.</param>
        public virtual void OnGiveFeedback(Glyph glyph, GiveFeedbackEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Called when a size or move capture starts; the base does nothing.
        /// </summary>
        internal virtual void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs a)
        {
        }

        /// <summary>
        /// Occurs when the control loses mouse capture.
        /// </summary>
		/// <param name="glyph">A <see cref="Glyph"/> associated with the behavior.</param>
		public virtual void OnLoseCapture(Glyph glyph, EventArgs eventArgs)
        {
        }

		/// <summary>
		/// Occurs when the mouse pointer is double-clicked over the <see cref="Glyph"/> associated with this behavior.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="button">A bitwise combination of the mouse buttons that are pressed.</param>
		/// <param name="mouseLocation">The location of the mouse in screen coordinates.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
		public virtual bool OnMouseDoubleClick(Glyph glyph, MouseButtons button, Point mouseLocation)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer is over the <see cref="Glyph"/> associated with this behavior and a button has been pushed down.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="button">A bitwise combination of the mouse buttons that are pressed.</param>
		/// <param name="mouseLocation">The location of the mouse in screen coordinates.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
		public virtual bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer enters the bounds of the <see cref="Glyph"/> associated with this behavior.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
        /// 
		public virtual bool OnMouseEnter(Glyph glyph)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer hovers over the <see cref="Glyph"/> associated with this behavior.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="mouseLocation">The location of the mouse pointer in screen coordinates.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
		public virtual bool OnMouseHover(Glyph glyph, Point mouseLocation)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer leaves the bounds of the <see cref="Glyph"/> associated with this behavior.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
		public virtual bool OnMouseLeave(Glyph glyph)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer is moved over the <see cref="Glyph"/> associated with this behavior.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="button">A bitwise combination of the mouse buttons that are pressed.</param>
		/// <param name="mouseLocation">The location of the mouse in screen coordinates.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
        public virtual bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
        {
            return false;
        }

		/// <summary>
		/// Occurs when the mouse pointer is over the <see cref="Glyph"/> associated with this behavior and the button has been released.
		/// </summary>
		/// 
		/// <param name="glyph">The <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="button">A bitwise combination of the mouse buttons that are pressed.</param>
		/// 
		/// <returns>true if the event was handled by the behavior; otherwise, false. The default implementation returns false.</returns>
		public virtual bool OnMouseUp(Glyph glyph, MouseButtons button)
        {
            return false;
        }

		/// <summary>
		/// Occurs during a drag operation to indicate that the drag must be canceled.
		/// </summary>
		/// <param name="glyph">A <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="e">A <see cref="QueryContinueDragEventArgs"/> that represents the current state of the drag and drop operation.</param>
        public virtual void OnQueryContinueDrag(Glyph glyph, QueryContinueDragEventArgs e)
        {
        }

		/// <summary>
		/// Occurs when a key is pressed and no other window controls in the tab order process it first.
		/// </summary>
		/// <param name="glyph">A <see cref="Glyph"/> associated with the behavior.</param>
		/// <param name="e">A <see cref="KeyEventArgs"/> that represents the event data.</param>
        public virtual void OnKeyDown(Glyph glyph, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Occurs when a field is selected.
        /// </summary>
        /// <param name="glyph">A <see cref="Glyph"/> associated with the behavior.</param>
        /// <param name="data">An <see cref="IDataObject"/> associated with the field.</param>
        public virtual bool OnFieldSelected(Glyph glyph, IDataObject data)
        {
            return false;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Builds a bit mask laid out like DragEventArgs.KeyState: 1 for the left mouse button, 4
        /// for Shift, 8 for Ctrl, 32 for Alt.
        /// </summary>
        internal static int GetKeyState()
        {
            // The left button bit is always set, whatever the actual button state.
            int keyflag = 1;

            Keys keys = Control.ModifierKeys;

            // Example: Ctrl and Shift held give 1 | 8 | 4 = 13.
            keyflag |= (keys & Keys.Control) == Keys.Control ? 8 : 0;
            keyflag |= (keys & Keys.Shift) == Keys.Shift ? 4 : 0;
            keyflag |= (keys & Keys.Alt) == Keys.Alt ? 32 : 0;

            return keyflag;
        }

        /// <summary>
        /// Determines the <see cref="bool"/> value of DesignerLock for the provided <see cref="Glyph"/>
        /// </summary>
        /// <param name="glyph">The <see cref="Glyph"/> whose DesignerLock value to be retrieved</param>
        /// <returns>
        /// True: When the parent component of the passed glyph is locked from designer.
        /// False: When the parent component of the passed glyph is not locked from designer.
        /// </returns>
        protected static bool GetDesignerLock(Glyph glyph)
        {
            // A null glyph counts as unlocked.
            if (glyph == null)
            {
                return false;
            }

            // A glyph whose component is not a ReportItem reaches the overload with null and so
            // counts as unlocked.
            return GetDesignerLock(glyph.Component as ReportItem);
        }

        /// <summary>
        /// Determines the <see cref="bool"/> value of DesignerLock for the provided <see cref="ReportItem"/>
        /// </summary>
        /// <param name="reportItem">The <see cref="ReportItem"/> whose DesignerLock value to be retrieved</param>
        /// <returns>
        /// True: When the passed ReportItem is locked from designer.
        /// False: When the passed ReportItem is not locked from designer.
        /// </returns>
        protected static bool GetDesignerLock(ReportItem reportItem)
        {
            // Items without a site cannot reach design services and are treated as unlocked.
            if (reportItem == null || reportItem.Site == null)
            {
                return false;
            }

            var designSurfaceOptions = reportItem.Site.GetService(typeof(IDesignSurfaceOptions)) as IDesignSurfaceOptions;
            // The surface-wide LockControls option locks every item, including content
            // placeholders.
            if (designSurfaceOptions != null && designSurfaceOptions.LockControls)
            {
                return true;
            }

            // Content placeholders ignore layer locks and depend only on the surface option.
            if (ReportDesignHelpers.IsContentPlaceHolder(reportItem))
            {
                return false;
            }

            var report = ReportDesignHelpers.GetReportFromServiceProvider(reportItem.Site);
            // Layer names match case-insensitively; when no report or matching layer is found the
            // item is unlocked.
            var layer = report?.Layers.FirstOrDefault(a => string.Equals(a.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase));
            if (layer != null && layer.DesignerLock)
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Derives size and move rights from the cursor over the glyph and the point's position
        /// relative to the glyph bounds; locked or null glyphs get none.
        /// </summary>
        internal virtual SizeMoveCapabilities GetSizeMoveCapabilities(Glyph a, Point b, Cursor c)
        {
            if (a == null)
            {
                return SizeMoveCapabilities.None;
            }

            if (GetDesignerLock(a))
            {
                return SizeMoveCapabilities.None;
            }

            var result = SizeMoveCapabilities.None;
            // The move cursor grants a plain move without any sizing flags.
            if (c == Cursors.SizeAll)
            {
                result = SizeMoveCapabilities.CanMove;
            }
            else if (c == Cursors.SizeNS || c == Cursors.SizeWE || c == Cursors.SizeNESW || c == Cursors.SizeNWSE)
            {
                // Points at or above the top edge mean resizing from the top, which also moves the
                // item vertically; lower points size only.
                if (b.Y <= a.Bounds.Top)
                {
                    result |= SizeMoveCapabilities.CanMoveVertically;
                }

                // Likewise, points at or left of the left edge make a horizontal resize also move
                // the item horizontally.
                if (b.X <= a.Bounds.Left)
                {
                    result |= SizeMoveCapabilities.CanMoveHorizontally;
                }

                // Diagonal cursors grant sizing on both axes; a vertical or horizontal cursor
                // grants only its own axis.
                if (c == Cursors.SizeNS || c == Cursors.SizeNESW || c == Cursors.SizeNWSE)
                {
                    result |= SizeMoveCapabilities.CanSizeVertically;
                }

                if (c == Cursors.SizeWE || c == Cursors.SizeNESW || c == Cursors.SizeNWSE)
                {
                    result |= SizeMoveCapabilities.CanSizeHorizontally;
                }
            }

            // Any other cursor yields None.
            return result;
        }

        internal virtual void OnBeginDrag(Glyph a, EventArgs b)
        {
        }

        /// <summary>
        /// Checks whether or not the given <see cref="Glyph"/> can be moved inside the Design Surface.
        /// </summary>
        /// <param name="glyph">The <see cref="Glyph"/> provided for move-checking.</param>
        /// <returns>
        /// True: If the given glyph can be moved inside the design surface.
        /// False: If the given glyph cannot be moved inside the design surface.
        /// </returns>
        public virtual bool CanMoveGlyph(Glyph glyph)
        {
            if (glyph == null)
            {
                return false;
            }

            // Only report item designers can be moved; other designers, or a missing one, return
            // false.
            if (!(glyph.ComponentDesigner is ReportItemDesigner designer))
            {
                return false;
            }

            // Items inside a container may move unless the container parent is a grid.
            if (designer.Parent is IReportItemContainerDesigner && !designer.IsParentGrid)
            {
                return true;
            }

            // Children of composite report items are always movable.
            if (designer.Parent is CompositeReportItemDesignerBase)
            {
                return true;
            }

            // Grids and tablixes may move when inside a grid parent; other items in a grid may
            // not.
            if (designer is IGridDesigner && designer.IsParentGrid)
            {
                return true;
            }

            if (designer is TablixDesigner && designer.IsParentGrid)
            {
                return true;
            }

            return false;
        }

        internal virtual bool CanAutoResizeGlyph(Glyph a)
        {
            // Auto resizing follows exactly the same rules as moving.
            return CanMoveGlyph(a);
        }

        internal virtual void UpdateChildrenSelection(Glyph a, Glyph b, Graphics c)
        {
        }

        /// <summary>
        /// Gets the move effect <see cref="Cursor"/>.
        /// </summary>
        public static Cursor MoveEffectCursor
        {
            get
            {
                // The cursor is built from resource bytes on first access and reused afterwards.
                return moveEffectCursor ?? (moveEffectCursor = new Cursor(new MemoryStream(CommonResources.DragEffectMove)));
            }
        }

        /// <summary>
        /// Gets the copy effect <see cref="Cursor"/>.
        /// </summary>
        public static Cursor CopyEffectCursor
        {
            get
            {
                return copyEffectCursor ?? (copyEffectCursor = new Cursor(new MemoryStream(CommonResources.DragEffectCopy)));
            }
        }
    }
}
