/*
 * Keeps an ordered list of behaviors and sends every glyph, drag and keyboard event to all of
 * them, so the group can act as a single behavior inside an outer host. A behavior can pin itself
 * with Capture. While it is pinned, it gets each event first and the rest follow in list order.
 * Only one capture may be active at a time, and each Capture or Release is passed up to the outer
 * host with this group as the behavior.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    /// <summary>
    /// Manages group of glyph behaviors
    /// </summary>
    internal sealed class BehaviorsGroup : IBehavior, IBehaviorsHost
    {
        /// <summary>
        /// The order in which behaviors are added is the order in which they receive events.
        /// </summary>
        private readonly List<IBehavior> _behaviors;
        /// <summary>
        /// The outer host that capture and release are forwarded to. When it is null, capture stays
        /// local to the group.
        /// </summary>
        private readonly IBehaviorsHost _container;

        /// <summary>
        /// Chosen behavior
        /// </summary>
        private int _pinnedBehaviorIdx = -1;

        public BehaviorsGroup(IBehaviorsHost container)
        {
            _behaviors = new List<IBehavior>();
            _container = container;
        }

        public void Add(IBehavior behavior)
        {
            if (behavior == null)
                throw new ArgumentNullException(nameof(behavior));

            if (_behaviors.Contains(behavior))
                throw new ArgumentException("Controller already contains behavior");

            _behaviors.Add(behavior);
        }

        internal T LocateBehavior<T>() where T : IBehavior
        {
            // Returns the first behavior of type T in list order. When none matches, Find yields
            // null.
            return (T)_behaviors.Find(a => a is T);
        }

        internal IBehavior PinnedBehavior
        {
            get
            {
                // The pin is stored as a list index, and -1 means nothing is pinned.
                if (_pinnedBehaviorIdx >= 0)
                    return _behaviors[_pinnedBehaviorIdx];
                return null;
            }

            private set
            {
                if (value == null)
                {
                    _pinnedBehaviorIdx = -1;
                    return;
                }

                // A behavior that is not in the list leaves the index at -1 (nothing pinned), and
                // then the setter throws.
                _pinnedBehaviorIdx = _behaviors.IndexOf(value);

                if (_pinnedBehaviorIdx < 0)
                    throw new ArgumentException("Behavior is not in the list");
            }
        }

        /// <summary>
        /// Delivers one event to every behavior: the pinned one first, then the others in list
        /// order, skipping the pinned instance so it is not called twice. An exception from any
        /// handler stops delivery to the rest and is rethrown unchanged.
        /// </summary>
        private void RouteEvent(Action<IBehavior> handler)
        {
            try
            {
                if (PinnedBehavior != null)
                {
                    var p = PinnedBehavior;
                    handler(p);
                    _behaviors.ForEach(b => { if (b != p) handler(b); });
                }
                else
                    _behaviors.ForEach(handler);
            }
            catch (Exception )
            {
                throw;
            }
        }

        #region Event routers

        public void OnMouseMove(Glyph sender, BehaviorMouseEventArgs e)
        {
            RouteEvent(c => c.OnMouseMove(sender, e));
        }

        public void OnMouseUp(Glyph sender, BehaviorMouseEventArgs e)
        {
            RouteEvent(c => c.OnMouseUp(sender, e));
        }

        public void OnMouseDown(Glyph sender, BehaviorMouseEventArgs e)
        {
            RouteEvent(c => c.OnMouseDown(sender, e));
        }

        public void OnDoubleClick(Glyph sender, BehaviorEventArgs e)
        {
            RouteEvent(c => c.OnDoubleClick(sender, e));
        }

        public void OnDragEnter(BehaviorDragEventArgs e)
        {
            RouteEvent(b => b.OnDragEnter(e));
        }

        public void OnDragOver(BehaviorDragEventArgs e)
        {
            RouteEvent(b => b.OnDragOver(e));
        }

        public void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
        {
            RouteEvent(b => b.OnGiveFeedback(e));
        }

        public void OnDragLeave(BehaviorEventArgs e)
        {
            RouteEvent(b => b.OnDragLeave(e));
        }

        public void OnDragDrop(BehaviorDragEventArgs e)
        {
            RouteEvent(b => b.OnDragDrop(e));
        }

        public void OnCommandKey(BehaviorCommandKeyArgs e)
        {
            RouteEvent(b => b.OnCommandKey(e));
        }

        public void OnKeyDown(KeyEventArgs e)
        {
            RouteEvent(b => b.OnKeyDown(e));
        }

        public void OnKeyUp(KeyEventArgs e)
        {
            RouteEvent(b => b.OnKeyUp(e));
        }

        #endregion

        #region IBehaviorsHost

        /// <summary>
        /// Pins the behavior locally, then asks the outer host to capture this whole group, so the
        /// host keeps sending events here while the pin lasts.
        /// </summary>
        public void Capture(IBehavior behavior, bool handleRelease)
        {
            if (behavior == null)
                throw new ArgumentNullException(nameof(behavior));

            // A second Capture before Release throws, even when it is for the same behavior.
            if (_pinnedBehaviorIdx >= 0)
                throw new InvalidOperationException("Another behavior is already active: " + PinnedBehavior);

            PinnedBehavior = behavior;

            if (_container != null)
                _container.Capture(this, handleRelease);
        }

        public bool IsCaptured(IBehavior behavior)
        {
            // A null argument asks whether any behavior is captured. Otherwise only the pinned
            // instance counts.
            return _pinnedBehaviorIdx >= 0 && (behavior == null || PinnedBehavior == behavior);
        }

        public void Release(IBehavior behavior)
        {
            if (behavior == null)
                throw new ArgumentNullException(nameof(behavior));

            // Only the pinned behavior may release. Any other behavior, or a release with nothing
            // pinned, throws.
            if (PinnedBehavior != behavior)
                throw new InvalidOperationException("Behavior specified is not currently active");

            PinnedBehavior = null;

            if (_container != null)
                _container.Release(this);
        }

        #endregion
    }
}
