/*
 * Gives a drawable chart item a context menu slot and seven mouse events, and answers whether
 * mouse input must be routed to it. NeedMouseHandling is reached through the explicit
 * IMouseEnabled member and returns true as soon as a context menu or any event handler is
 * attached. When none of these are present, it leaves the decision to MouseHitTesting. Each
 * OnMouse method raises its matching event only when it has subscribers, passing the same event
 * arguments on unchanged.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart
{
    [Serializable]
    public abstract class MouseEnabledItem : DrawCustomizableItem, IMouseEnabled, IMouseHandler
    {
        /// <summary>
        /// Marked NonSerialized, so the menu object is not written out with the item and is null
        /// after deserialization until it is assigned again.
        /// </summary>
        [NonSerialized]
        private object contextMenu;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseMove;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseDown;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseEnter;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseHover;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseLeave;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseUp;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event GraphMouseEventHandler MouseWheel;

        [Browsable(false)]
        [DefaultValue(null)]
        [LocalizedDescription("Description_Item_ContextMenu")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

        protected MouseEnabledItem()
        {
        }

        protected MouseEnabledItem(AntiAliasMode antiAliasMode)
            : base(antiAliasMode)
        {
        }

        /// <summary>
        /// Explicit implementation that forwards to the protected virtual, so subclasses can change
        /// the test by overriding it without exposing it publicly.
        /// </summary>
        bool IMouseEnabled.NeedMouseHandling()
        {
            return NeedMouseHandling();
        }

        protected virtual bool NeedMouseHandling()
        {
            // All eight sources must be absent before the hit-testing helper is asked. An item
            // with only a MouseUp subscriber, for example, returns true without consulting it.
            if (contextMenu == null && MouseMove == null && MouseDown == null && MouseEnter == null && MouseHover == null && MouseLeave == null && MouseUp == null && MouseWheel == null)
            {
                return MouseHitTesting.NeedsMouseHandling(this);
            }
            return true;
        }

        /// <summary>
        /// Virtual so that subclasses can act before or after the base raises the event. With no
        /// subscribers the call does nothing.
        /// </summary>
        public virtual void OnMouseMove(GraphMouseEventArgs e)
        {
            if (this.MouseMove != null)
            {
                this.MouseMove.Invoke(this, e);
            }
        }

        public virtual void OnMouseDown(GraphMouseEventArgs e)
        {
            if (this.MouseDown != null)
            {
                this.MouseDown.Invoke(this, e);
            }
        }

        public virtual void OnMouseEnter(GraphMouseEventArgs e)
        {
            if (this.MouseEnter != null)
            {
                this.MouseEnter.Invoke(this, e);
            }
        }

        public virtual void OnMouseHover(GraphMouseEventArgs e)
        {
            if (this.MouseHover != null)
            {
                this.MouseHover.Invoke(this, e);
            }
        }

        public virtual void OnMouseLeave(GraphMouseEventArgs e)
        {
            if (this.MouseLeave != null)
            {
                this.MouseLeave.Invoke(this, e);
            }
        }

        public virtual void OnMouseUp(GraphMouseEventArgs e)
        {
            if (this.MouseUp != null)
            {
                this.MouseUp.Invoke(this, e);
            }
        }

        /// <summary>
        /// Raised the same way as the other six events, with no check that the wheel actually
        /// moved.
        /// </summary>
        public virtual void OnMouseWheel(GraphMouseEventArgs e)
        {
            if (this.MouseWheel != null)
            {
                this.MouseWheel.Invoke(this, e);
            }
        }
    }
}
