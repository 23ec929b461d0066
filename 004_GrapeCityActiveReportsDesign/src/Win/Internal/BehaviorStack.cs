/*
 * Keeps designer behaviors in a list used as a stack whose last element is the current one. Pop
 * can also remove a behavior from the middle, and GetNext returns the one pushed just after a
 * given behavior.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BehaviorStack : List<Behavior>
	{
		public Behavior Current
		{
			get { return Count == 0 ? null : this[Count - 1]; }
		}

		public Behavior GetNext(Behavior behavior)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("behavior");
			}
			int index = IndexOf(behavior);
			// A behavior not in the list gives index -1, so this returns the bottom element, or
			// null when the stack is empty.
			if (index >= Count - 1)
			{
				return null;
			}
			return this[index + 1];
		}

		public Behavior Pop(Behavior behavior)
		{
			int index;
			if (behavior == null)
			{
				index = Count - 1;
			}
			else
			{
				index = IndexOf(behavior);
			}
			// Reached both for an empty stack and for a behavior that is not in the list.
			if (index < 0)
			{
				throw new InvalidOperationException("The Behavior stack is empty");
			}
			behavior = this[index];
			RemoveAt(index);
			return behavior;
		}

		public void Push(Behavior behavior)
		{
			Add(behavior);
		}
	}
}
