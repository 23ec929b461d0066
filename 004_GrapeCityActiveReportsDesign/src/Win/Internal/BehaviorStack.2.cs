/*
 * Keeps an ordered list of behaviors as a stack whose last element is the top and current one.
 * Entries can also be taken out from the middle, and callers can look up the entry pushed just
 * after a given one.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BehaviorStack : List<Behavior>
	{
		public Behavior Current
		{
			get
			{
				if (Count == 0)
				{
					return null;
				}
				return this[Count - 1];
			}
		}

		/// <summary>
		/// Returns the entry pushed right after the given behavior, or null when the given behavior
		/// is the top.
		/// </summary>
		public Behavior GetNext(Behavior behavior)
		{
			if (behavior == null)
			{
				throw new System.ArgumentNullException("behavior");
			}
			int index = IndexOf(behavior);
			if (index >= Count - 1)
			{
				return null;
			}
			return this[index + 1];
		}

		/// <summary>
		/// With null this pops the top; otherwise it removes the given behavior wherever it sits,
		/// and throws when no index is found.
		/// </summary>
		public Behavior Pop(Behavior behavior)
		{
			int num;
			if (behavior == null)
			{
				num = Count - 1;
			}
			else
			{
				num = IndexOf(behavior);
			}
			if (num < 0)
			{
				throw new System.InvalidOperationException("The Behavior stack is empty");
			}
			behavior = this[num];
			RemoveAt(num);
			return behavior;
		}

		public void Push(Behavior behavior)
		{
			Add(behavior);
		}
	}
}
