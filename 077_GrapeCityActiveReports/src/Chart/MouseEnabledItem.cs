/*
 * Gives chart items seven mouse events, each raised by a matching virtual On method only when
 * handlers are attached. NeedMouseHandling reports whether the item wants mouse input. It does if
 * a context menu is set, if any of the seven events has a handler, or if MouseHandlingHelper
 * requires it.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class MouseEnabledItem : DrawCustomizableItem, IMouseEnabled, IMouseHandler
	{
		/// <summary>
		/// This field is not serialized, so a deserialized item has no context menu. Without
		/// handlers, such an item may then report that it needs no mouse handling.
		/// </summary>
		[NonSerialized]
		object contextMenu;

		#region Constructors

		protected MouseEnabledItem()
		{
		}

		protected MouseEnabledItem(AntiAliasMode antiAliasMode) : base(antiAliasMode)
		{
		}

		#endregion

		#region Mouse Events

		#region MouseMove

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseMove;

		#endregion

		#region MouseDown

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseDown;
		
		#endregion

		#region MouseEnter

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event GraphMouseEventHandler MouseEnter;

		#endregion

		#region MouseHover

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event GraphMouseEventHandler MouseHover;

		#endregion

		#region MouseLeave

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseLeave;

		#endregion

		#region MouseUp

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseUp;

		#endregion

		#region MouseWheel

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseWheel;

		#endregion

		#region Misc

		/// <summary>
		/// The explicit interface member forwards to the protected virtual method, so subclasses
		/// can add their own conditions.
		/// </summary>
		bool IMouseEnabled.NeedMouseHandling()
		{
			return NeedMouseHandling();
		}

		protected virtual bool NeedMouseHandling()
		{
			// For example, an item with no handlers but with a context menu still reports true.
			return
				contextMenu != null ||
				MouseDown != null ||
				MouseEnter != null ||
				MouseHover != null ||
				MouseLeave != null ||
				MouseMove != null ||
				MouseUp != null ||
				MouseWheel != null ||
				Internal.MouseHandlingHelper.IsMouseHandlingRequired(this);
		}

		#endregion

		#region Event Invokers

		/// <summary>
		/// Does nothing when no handler is attached. Subclasses may override it to react before or
		/// instead of the handlers.
		/// </summary>
		public virtual void OnMouseMove(GraphMouseEventArgs e)
		{
			if (MouseMove != null)
				MouseMove(this, e);
		}

		public virtual void OnMouseDown(GraphMouseEventArgs e)
		{
			if (MouseDown != null)
				MouseDown(this, e);

		}
		
		public virtual void OnMouseEnter(GraphMouseEventArgs e)
		{
			if (MouseEnter != null)
				MouseEnter(this, e);
		}
		
		public virtual void OnMouseHover(GraphMouseEventArgs e)
		{
			if (MouseHover != null)
				MouseHover(this, e);
		}
		
		public virtual void OnMouseLeave(GraphMouseEventArgs e)
		{
			if (MouseLeave != null)
				MouseLeave(this, e);
		}
		
		public virtual void OnMouseUp(GraphMouseEventArgs e)
		{
			if (MouseUp != null)
				MouseUp(this, e);
		}
		
		public virtual void OnMouseWheel(GraphMouseEventArgs e)
		{
			if (MouseWheel != null)
				MouseWheel(this, e);
		}

		#endregion

		#endregion

		#region Context Menu

        /// <summary>
        /// Context menu that should be shown when item is clicked with right mouse button.
        /// </summary>
		[
		Internal.LocalizedDescription("Description_Item_ContextMenu"),
		DefaultValue(null),
        RefreshProperties(RefreshProperties.All),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
		public object ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
			}
		}

		#endregion
	}
}
