using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    /// <summary>
    /// Base for behaviours that live in one group; every handler is a no-op so a subclass overrides
    /// only the events it reacts to.
    /// </summary>
    internal abstract class BehaviorBase : IBehavior
    {
        private readonly BehaviorsGroup _group;

        /// <summary>
        /// The group is required and fixed for the behaviour's lifetime; a null group throws
        /// ArgumentNullException.
        /// </summary>
        protected BehaviorBase(BehaviorsGroup group)
        {
            if (group == null)
                throw new System.ArgumentNullException(nameof(group));

            _group = group;
        }

        /// <summary>
        /// Handles MouseMove event for glyphs
        /// </summary>
        /// <param name="sender">Glyph object which actually receives mouse move</param>
        /// <param name="e">mouse event arguments</param>
        public virtual void OnMouseMove(Glyph sender, BehaviorMouseEventArgs e)
        { }

        /// <summary>
        /// Handles MouseUp event for glyphs
        /// </summary>
        /// <param name="sender">Glyph object which actually receives mouse up</param>
        /// <param name="e">mouse event arguments</param>
        public virtual void OnMouseUp(Glyph sender, BehaviorMouseEventArgs e)
        { }

        /// <summary>
        /// Handles MouseDown event for glyphs
        /// </summary>
        /// <param name="sender">Glyph object which actually receives mouse down</param>
        /// <param name="e">mouse event arguments</param>
        public virtual void OnMouseDown(Glyph sender, BehaviorMouseEventArgs e)
        { }

        /// <summary>
        /// Handles double click event for glyphs
        /// </summary>
        /// <param name="sender">Glyph object which actually receives mouse click</param>
        /// <param name="e">mouse event arguments</param>
        public virtual void OnDoubleClick(Glyph sender, BehaviorEventArgs e)
        { }

        /// <summary>
        /// Drag, key and command handlers below default to doing nothing; the group still calls
        /// them on every behaviour it holds.
        /// </summary>
        public virtual void OnDragEnter(BehaviorDragEventArgs e)
        { }

        public virtual void OnDragOver(BehaviorDragEventArgs e)
        { }

        public virtual void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
        { }

        public virtual void OnDragLeave(BehaviorEventArgs e)
        { }

        public virtual void OnDragDrop(BehaviorDragEventArgs e)
        { }

        public virtual void OnCommandKey(BehaviorCommandKeyArgs e)
        { }

        public virtual void OnKeyDown(KeyEventArgs e)
        { }

        public virtual void OnKeyUp(KeyEventArgs e)
        { }

        /// <summary>
        /// Owning group, which a behaviour uses to capture or release routing for itself.
        /// </summary>
        public BehaviorsGroup Group
        {
            get { return _group; }
        }
    }
}
