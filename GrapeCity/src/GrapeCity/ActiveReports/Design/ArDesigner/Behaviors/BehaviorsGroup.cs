/*
 * Sends each mouse, drag and key event to an ordered list of behaviors, and lets one behavior
 * capture the group so that it is called first. The group is itself an IBehavior and an
 * IBehaviorsHost. Capturing a behavior also asks the containing host to capture this group, and
 * releasing it asks the host to release the group. The captured behavior is kept as an index into
 * the list, so each Capture must be paired with a Release that passes the same behavior.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class BehaviorsGroup : IBehavior, IBehaviorsHost
	{
		/// <summary>
		/// The container may be null; capture then stays local to this group.
		/// </summary>
		public BehaviorsGroup(IBehaviorsHost container)
		{
			this._behaviors = new List<IBehavior>();
			this._container = container;
		}

		public void Add(IBehavior behavior)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("behavior");
			}
			// Duplicates are refused because RouteEvent would otherwise call the same behavior
			// twice per event, and IndexOf would only ever find the first copy.
			if (this._behaviors.Contains(behavior))
			{
				throw new ArgumentException("Controller already contains behavior");
			}
			this._behaviors.Add(behavior);
		}

		/// <summary>
		/// Returns the first behavior in add order that is a T, or default(T) when none matches.
		/// </summary>
		internal T LocateBehavior<T>() where T : IBehavior
		{
			return (T)((object)this._behaviors.Find((IBehavior item) => item is T));
		}

		/// <summary>
		/// Every event handler goes through here. When a behavior is captured, it runs first and
		/// the rest then run in add order with it skipped, so it is never called twice. Otherwise
		/// all behaviors run in add order. An exception from any behavior stops dispatch to the
		/// remaining ones and propagates to the caller.
		/// </summary>
		private void RouteEvent(Action<IBehavior> handler)
		{
			try
			{
				if (this.PinnedBehavior != null)
				{
					IBehavior pinned = this.PinnedBehavior;
					handler(pinned);
					this._behaviors.ForEach(delegate (IBehavior behavior)
					{
						if (behavior != pinned)
						{
							handler(behavior);
						}
					});
				}
				else
				{
					this._behaviors.ForEach(handler);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnMouseMove(g, e);
			});
		}

		public void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnMouseUp(g, e);
			});
		}

		public void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnMouseDown(g, e);
			});
		}

		public void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnDoubleClick(g, e);
			});
		}

		public void OnDragEnter(BehaviorDragEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnDragEnter(e);
			});
		}

		public void OnDragOver(BehaviorDragEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnDragOver(e);
			});
		}

		public void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnGiveFeedback(e);
			});
		}

		public void OnDragLeave(BehaviorEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnDragLeave(e);
			});
		}

		public void OnDragDrop(BehaviorDragEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnDragDrop(e);
			});
		}

		public void OnCommandKey(BehaviorCommandKeyArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnCommandKey(e);
			});
		}

		public void OnKeyDown(KeyEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnKeyDown(e);
			});
		}

		public void OnKeyUp(KeyEventArgs e)
		{
			this.RouteEvent(delegate (IBehavior behavior)
			{
				behavior.OnKeyUp(e);
			});
		}

		internal IBehavior PinnedBehavior
		{
			get
			{
				// An index of -1 means that no behavior is captured.
				if (this._pinnedBehaviorIdx >= 0)
				{
					return this._behaviors[this._pinnedBehaviorIdx];
				}
				return null;
			}
			private set
			{
				if (value == null)
				{
					this._pinnedBehaviorIdx = -1;
					return;
				}
				// Because an index is stored, only a behavior already in the list can be pinned;
				// any other behavior throws.
				this._pinnedBehaviorIdx = this._behaviors.IndexOf(value);
				if (this._pinnedBehaviorIdx < 0)
				{
					throw new ArgumentException("Behavior is not in the list");
				}
			}
		}

		public void Capture(IBehavior behavior, bool findMouseOwner)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("behavior");
			}
			// Only one behavior can hold capture at a time. A second Capture before Release
			// throws, even when it passes the same behavior.
			if (this._pinnedBehaviorIdx >= 0)
			{
				throw new InvalidOperationException("Another behavior is already active: " + this.PinnedBehavior);
			}
			this.PinnedBehavior = behavior;
			if (this._container != null)
			{
				this._container.Capture(this, findMouseOwner);
			}
		}

		public bool IsCaptured(IBehavior behavior)
		{
			// With a null argument this reports whether any behavior is captured; otherwise it
			// reports whether that specific behavior is.
			return this._pinnedBehaviorIdx >= 0 && (behavior == null || this.PinnedBehavior == behavior);
		}

		public void Release(IBehavior behavior)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("behavior");
			}
			if (this.PinnedBehavior != behavior)
			{
				throw new InvalidOperationException("Behavior specified is not currently active");
			}
			this.PinnedBehavior = null;
			if (this._container != null)
			{
				this._container.Release(this);
			}
		}

		private readonly List<IBehavior> _behaviors;

		private readonly IBehaviorsHost _container;

		private int _pinnedBehaviorIdx = -1;
	}
}
