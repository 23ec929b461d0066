using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

// this class represents the group of behaviors, and assembles behaviors list to one global, which redistributes events handling according to pinned behaviors.
// when pinned behavior is set, there will be no other behavior activation in the system until pinned one is released.
// BehaviorsGroup implements IBehavior interface to be able to load behaviors group as one item which could be used in conjunction with other behavior
internal sealed class BehaviorsGroup : IBehavior, IBehaviorsHost
{
	private readonly List<IBehavior> _behaviors;
	private readonly IBehaviorsHost _container;
	/// <summary>
	/// Index into _behaviors of the captured behaviour, or -1 when none is captured; at most one
	/// behaviour is pinned at a time.
	/// </summary>
	private int _pinnedBehaviorIdx = -1;
	/// <summary>
	/// constructor that creates empty behaviors container
	/// </summary>
	public BehaviorsGroup(IBehaviorsHost container)
	{
		this._behaviors = new List<IBehavior>();
		this._container = container;
	}
	/// <summary>
	/// Adds the behavior instance
	/// </summary>
	/// <param name="behavior">
	/// A <see cref="IBehavior" />
	/// </param>
	public void Add(IBehavior behavior)
	{
		if (behavior == null)
		{
			throw new ArgumentNullException("behavior");
		}
		// Duplicates are rejected, so IndexOf in the PinnedBehavior setter always finds the single
		// entry and RouteEvent never calls a behaviour twice.
		if (this._behaviors.Contains(behavior))
		{
			throw new ArgumentException("Controller already contains behavior");
		}
		this._behaviors.Add(behavior);
	}
	/// <summary>
	/// LocateBehavior
	/// </summary>
	/// <typeparam name="T">
	/// </typeparam>
	/// <returns>
	/// </returns>
	internal T LocateBehavior<T>() where T : IBehavior
	{
		// Returns the first behaviour assignable to T in insertion order, or default(T) when none
		// matches.
		return (T)(object)_behaviors.Find(new Predicate<IBehavior>(delegate(IBehavior behavior)
		{
			return (object)behavior is T;
		}));
	}
	/// <summary>
	/// PinnedBehavior - current behavior that has exclusive rights with behaviors events. if set, only this behavior receive event processing. When this 
	/// property is left null, event processing is default.
	/// </summary>
	internal IBehavior PinnedBehavior
	{
		get
		{
			if (this._pinnedBehaviorIdx >= 0)
			{
				return this._behaviors[this._pinnedBehaviorIdx];
			}
			else
			{
				return null;
			}
		}
		private set
		{
			if (value == null)
			{
				this._pinnedBehaviorIdx = -1;
			}
			else
			{
				// Storing an index ties the pin to list positions, so Add appends and nothing
				// removes or reorders entries while a behaviour is pinned.
				this._pinnedBehaviorIdx = this._behaviors.IndexOf(value);
				if (this._pinnedBehaviorIdx < 0)
				{
					throw new ArgumentException("Behavior is not in the list");
				}
			}
		}
	}
	/// <summary>
	/// With a pinned behaviour, that behaviour handles the event first and the others follow in
	/// list order, so the pinned one can set Handled before they see it; without a pin, all handle
	/// it in list order.
	/// </summary>
	private void RouteEvent(Action<IBehavior> handler)
	{
		try
		{
			if (this.PinnedBehavior != null)
			{
				IBehavior pinned = this.PinnedBehavior;
				handler(pinned);
				// The reference check skips the pinned behaviour so it is not called a second time
				// in the same event.
				_behaviors.ForEach(delegate(IBehavior behavior)
				{
					// NOTE behaviors sequence changing. suggested to test pinned behavior duplication
					if ((object)behavior != (object)pinned)
					{
						handler(behavior);
					}
				});
			}
			else
			{
				_behaviors.ForEach(handler);
			}
		}
		catch (Exception)
		{
			// An exception from any handler stops the remaining behaviours from seeing this event.
			throw;
		}
	}
	#region Implementation of IBehavior
	/// <summary>
	/// Occurs when a MouseMove event is received
	/// </summary>
	/// <param name="args">
	/// event parameters
	/// </param>
	public void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnMouseMove(glyph, args);
		});
	}
	/// <summary>
	/// Occurs when a MouseUp event is received
	/// </summary>
	/// <param name="args">
	/// event parameters
	/// </param>
	public void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnMouseUp(glyph, args);
		});
	}
	/// <summary>
	/// Occurs when MouseDown event is received
	/// </summary>
	/// <param name="args">
	/// Event parameters
	/// </param>
	public void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnMouseDown(glyph, args);
		});
	}
	/// <summary>
	/// Occurs when a DoubleClick event is received
	/// </summary>
	/// <param name="args">
	/// Event parameters
	/// </param>
	public void OnDoubleClick(Glyph glyph, BehaviorEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnDoubleClick(glyph, args);
		});
	}

	public void OnDragEnter(BehaviorDragEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnDragEnter(args);
		});
	}

	public void OnDragOver(BehaviorDragEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnDragOver(args);
		});
	}

	public void OnGiveFeedback(BehaviorGiveFeedbackEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnGiveFeedback(args);
		});
	}

	public void OnDragLeave(BehaviorEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnDragLeave(args);
		});
	}

	public void OnDragDrop(BehaviorDragEventArgs args)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnDragDrop(args);
		});
	}

	public void OnCommandKey(BehaviorCommandKeyArgs e)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnCommandKey(e);
		});
	}

	public void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnKeyDown(e);
		});
	}

	public void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
	{
		RouteEvent(delegate(IBehavior behavior)
		{
			behavior.OnKeyUp(e);
		});
	}
	#endregion
	#region Implementation of IBehaviorsHost
	/// <summary>
	/// Captures the specified behavior
	/// </summary>
	/// <param name="behavior">
	/// A <see cref="IBehavior" />
	/// </param>
	/// <param name="captureMouse">
	/// A <see cref="System.Boolean" />
	/// </param>
	public void Capture(IBehavior behavior, bool captureMouse)
	{
		if (behavior == null)
		{
			throw new ArgumentNullException("behavior");
		}
		// Only one capture at a time; a second Capture before Release throws, even for the same
		// behaviour.
		if (this._pinnedBehaviorIdx >= 0)
		{
			throw new InvalidOperationException("Another behavior is already active: " + this.PinnedBehavior);
		}
		// Throws ArgumentException when the behaviour was never added, before any parent is told
		// of the capture.
		this.PinnedBehavior = behavior;
		// The parent pins this whole group, so nested groups capture all the way up and the chain
		// of pins matches the innermost captured behaviour.
		if (this._container != null)
		{
			// propagate captured behavior to the higher level container
			this._container.Capture(this, captureMouse);
		}
	}
	/// <summary>
	/// Returns boolean indicating whether the behavior was captured
	/// </summary>
	/// <param name="behavior">
	/// A <see cref="IBehavior" />
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean" />
	/// </returns>
	public bool IsCaptured(IBehavior behavior)
	{
		// A null argument asks whether any behaviour is captured; otherwise it asks whether
		// exactly this one is.
		return (this._pinnedBehaviorIdx >= 0)
			&& (behavior == null || (object)this.PinnedBehavior == (object)behavior);
	}
	/// <summary>
	/// Releases the specified behavior from its pinned state
	/// </summary>
	/// <param name="behavior">
	/// A <see cref="IBehavior" />
	/// </param>
	public void Release(IBehavior behavior)
	{
		if (behavior == null)
		{
			throw new ArgumentNullException("behavior");
		}
		// Only the pinned behaviour may release; releasing when nothing is pinned also throws.
		if ((object)this.PinnedBehavior != (object)behavior)
		{
			throw new InvalidOperationException("Behavior specified is not currently active");
		}
		this.PinnedBehavior = null;
		// The parent is released after the local pin is cleared, mirroring the order in Capture.
		if (this._container != null)
		{
			_container.Release(this);
		}
	}
	#endregion
}
