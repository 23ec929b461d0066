using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Maintains a Stack of Behavior objects.
    /// </summary>
    /// <exclude/>
    internal sealed class BehaviorStack : List<Behavior>
    {
        /// <summary>
        /// Gets the Behavior on the top of the stack
        /// </summary>
        public Behavior Current
        {
            // The top of the stack is the last list element; an empty stack yields null rather
            // than throwing.
            get => Count > 0 ? this[Count - 1] : null;
        }

        /// <summary>
        /// Get the IBehavior after 'behavior'
        /// </summary>
        public Behavior GetNext(Behavior behavior)
        {
            if (behavior == null)
            {
                throw new ArgumentNullException("behavior");
            }

            // A behavior not on the stack gives index -1, so the element at index 0, the bottom of
            // the stack, is returned.
            int index = IndexOf(behavior);
            if (index >= Count - 1) // already last
            {
                return null;
            }
            return this[index + 1];
        }


        /// <summary>
        /// Pop 'behavior' off the stack. If the behavior is not
        /// at the top of the stack, it will be removed.
        /// </summary>
        public Behavior Pop(Behavior behavior)
        {
            // A null argument pops the top; otherwise the named behavior is removed from wherever
            // it sits, and those above it move down one place.
            int index;
            if (behavior == null)
            {
                index = Count - 1;
            }
            else
            {
                index = IndexOf(behavior);
            }

            // Also reached when a non-null behavior is not on the stack, so the message can be
            // misleading in that case.
            if (index < 0)
            {
                throw new InvalidOperationException("The Behavior stack is empty");
            }

            behavior = this[index];
            RemoveAt(index);

            return behavior;
        }

        /// <summary>
        /// Push a behavior onto the stack.
        /// </summary>
        public void Push(Behavior behavior) => Add(behavior);
    }
}
