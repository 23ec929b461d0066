/*
 * Gives behaviors a do-nothing implementation of every IBehavior event handler, so a subclass
 * overrides only the mouse, drag or key events it needs. Each behavior is bound at construction to
 * the BehaviorsGroup that routes events to it, and that binding never changes afterwards.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal abstract class BehaviorBase : IBehavior
	{
		private readonly BehaviorsGroup _group;

		/// <summary>
		/// Rejecting null here guarantees that Group never returns null for any behavior derived
		/// from this class.
		/// </summary>
		protected BehaviorBase(BehaviorsGroup group)
		{
			if (group == null)
			{
				throw new ArgumentNullException("group");
			}
			this._group = group;
		}

		public BehaviorsGroup Group
		{
			get
			{
				return this._group;
			}
		}

		public virtual void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
		}

		public virtual void OnDragEnter(BehaviorDragEventArgs e)
		{
		}

		public virtual void OnDragOver(BehaviorDragEventArgs e)
		{
		}

		public virtual void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
		{
		}

		public virtual void OnDragLeave(BehaviorEventArgs e)
		{
		}

		public virtual void OnDragDrop(BehaviorDragEventArgs e)
		{
		}

		public virtual void OnCommandKey(BehaviorCommandKeyArgs e)
		{
		}

		public virtual void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
		}

		public virtual void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
		{
		}
	}
}
