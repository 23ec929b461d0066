/*
 * Keeps an ordered list of displayables that can be edited at both ends and then drawn or
 * hit-tested from front to back. Null entries are never stored, because every insertion goes
 * through _push or _unshift, and both drop nulls. _flush and contains walk the list in order and
 * stop at the first item whose _cutOff() is true, so items after it are neither drawn nor tested.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DisplayablePipeLine : IDisplayablePipeLine, IQueryInterface
    {
        private readonly List<IDisplayable> _content;

        /// <summary>
        /// ops may be null or may contain nulls, and both are skipped: passing (a, null, b) yields
        /// the list [a, b].
        /// </summary>
        public DisplayablePipeLine(params IDisplayable[] ops)
        {
            this._content = new List<IDisplayable>();
            if (ops != null)
            {
                foreach (IDisplayable op in ops)
                {
                    this._push(op);
                }
            }
        }

        public void _push(IDisplayable op)
        {
            if (op != null)
            {
                this._content.push(op);
            }
        }

        public void _unshift(IDisplayable op)
        {
            if (op != null)
            {
                this._content.unshift(op);
            }
        }

        /// <summary>
        /// Returns null on an empty list instead of calling shift, so callers must handle a null
        /// result; _pop behaves the same way.
        /// </summary>
        public IDisplayable _shift()
        {
            if (this._content.Count > 0)
            {
                return this._content.shift();
            }
            return null;
        }

        public IDisplayable _pop()
        {
            if (this._content.Count > 0)
            {
                return this._content.pop();
            }
            return null;
        }

        /// <summary>
        /// Removes only the first entry that is the same reference as op; later duplicates stay,
        /// and if nothing matches the list is left unchanged.
        /// </summary>
        public void _delete(IDisplayable op)
        {
            for (var i = 0; i < this._content.Count; i++)
            {
                if (this._content[i] == op)
                {
                    this._content.splice(i, 1);
                    break;
                }
            }
        }

        public double _indexOf(IDisplayable op)
        {
            return this._content.indexOf(op);
        }

        public void _flush(IRender render, IRenderContext context)
        {
            // cutoff is read before _draw is called, so the item that triggers the cutoff is still
            // drawn before the loop stops.
            bool cutoff;
            foreach (IDisplayable op in this._content)
            {
                cutoff = op._cutOff();
                op._draw(render, context);
                if (cutoff)
                {
                    break;
                }
            }
        }

        public bool contains(IPoint point)
        {
            bool cutoff,
                result,
                tmpResult = false;

            foreach (IDisplayable op in this._content)
            {
                cutoff = op._cutOff();
                result = op._contains(point);

                // A cutoff item's own answer is final even when it is false: for [a (miss,
                // cutoff), b (hit)], the result is false because b is never tested.
                if (cutoff)
                {
                    tmpResult = result;
                    break;
                }

                if (result)
                {
                    tmpResult = true;
                    break;
                }
            }
            return tmpResult;
        }

        public List<IDisplayable> _filter(IDisplayableCheckCallBack callback)
        {
            return this._content.filter(a => callback(a));
        }

        /// <summary>
        /// Returns null for every name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
