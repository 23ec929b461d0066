/*
 * Keeps behaviors as a stack in a List whose last item is the top. Push appends, Current reads the
 * last item, and Pop removes the given behavior or the top.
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
            get
            {
                if (Count == 0)
                {
                    return null;
                }
                return this[Count - 1];
            }
        }

        public Behavior GetNext(Behavior behavior)
        {
            if (behavior == null)
            {
                throw new ArgumentNullException("behavior");
            }
            int index = IndexOf(behavior);
            // A behavior not in a non-empty list gets index -1 and yields the first item. The last
            // item has no next.
            if (index >= Count - 1)
            {
                return null;
            }
            return this[index + 1];
        }

        public Behavior Pop(Behavior behavior)
        {
            // A null argument pops the top. An absent behavior, or an empty list, gives -1 and
            // throws.
            int index = ((behavior != null) ? IndexOf(behavior) : (Count - 1));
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
