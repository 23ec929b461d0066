/*
 * Adds a mouse-down event to the behavior pipeline. After the base class handles a mouse down, the
 * event is raised with the same arguments. Subscribing and unsubscribing use a lock-free
 * compare-and-swap loop, so handlers added at the same time from different threads are not lost.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class NudgeSelectionInterceptBehavior : BehaviorBase
	{
		private EventHandler mouseDown;

		public NudgeSelectionInterceptBehavior(BehaviorsGroup group) : base(group)
		{
		}

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(g, e);

			// The event is raised after the base handling, so subscribers see the arguments as the
			// base left them.
			mouseDown?.Invoke(this, e);
		}
		
		public event EventHandler MouseDown
		{
			add
			{
				var holder = mouseDown;
				EventHandler compare;
				do
				{
					compare = holder;
					var value1 = (EventHandler)Delegate.Combine(compare, value);
					// If another thread replaced the field after it was read, the exchange returns
					// that newer value and the loop rebuilds the list from it.
					holder = Interlocked.CompareExchange(ref mouseDown, value1, compare);
				} while (holder != compare);
			}
			remove
			{
				var holder = mouseDown;
				EventHandler compare;
				do
				{
					compare = holder;
					var value1 = (EventHandler)Delegate.Remove(compare, value);
					holder = Interlocked.CompareExchange(ref mouseDown, value1, compare);
				} while (holder != compare);
			}
		}
	}
}
