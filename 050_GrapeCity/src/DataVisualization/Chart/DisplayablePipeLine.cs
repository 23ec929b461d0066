/*
 * Holds an ordered list of displayable items and runs drawing and hit-testing over them in that
 * order. _flush and contains walk the list from the front and stop at the first item whose
 * _cutOff() is true, so items after it are neither drawn nor hit-tested. The constructor, _push
 * and _unshift all drop null items, so no null entry reaches those loops.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class DisplayablePipeLine : IDisplayablePipeLine, IQueryInterface
	{
		private readonly List<IDisplayable> trn = new List<IDisplayable>();
        /// <summary>
        /// DisplayablePipeLine
        /// </summary>
        public DisplayablePipeLine(params IDisplayable[] ops)
		{
            // A null params array, as in new DisplayablePipeLine((IDisplayable[])null), adds
            // nothing rather than throwing.
            if (ops != null) {
                foreach(var op in ops) { this._push(op); }
            }
		}
        /// <summary>
        /// _push
        /// </summary>
        public void _push(IDisplayable op)
		{
			if (op != null)
			{
				trn.push(op);
			}
		}
        /// <summary>
        /// _unshift
        /// </summary>
        public void _unshift(IDisplayable op)
		{
			if (op != null)
			{
				trn.unshift(op);
			}
		}
        /// <summary>
        /// _shift
        /// </summary>
        public IDisplayable _shift()
		{
			// An empty list returns null instead of calling shift.
			if (trn.Count > 0)
			{
				return trn.shift();
			}
			return null;
		}
        /// <summary>
        /// _pop
        /// </summary>
        public IDisplayable _pop()
		{
			// An empty list returns null instead of calling pop.
			if (trn.Count > 0)
			{
				return trn.pop();
			}
            return null;
		}
        /// <summary>
        /// _delete
        /// </summary>
        public void _delete(IDisplayable op)
		{
			for (int i = 0; i < trn.Count; i++)
			{
				// The object casts compare references, so an item is matched only by identity and
				// never through an overloaded ==.
				if ((object)trn.get(i) == (object)op)
				{
					trn.splice(i, 1);
					// Returning right after splice removes only the first match and keeps the loop
					// from reading shifted indices.
					return;
				}
			}
		}
        /// <summary>
        /// _indexOf
        /// </summary>
        public double _indexOf(IDisplayable op)
		{
			return trn.indexOf(op);
		}
        /// <summary>
        /// _flush
        /// </summary>
        public void _flush(IRender render, IRenderContext context)
		{
			foreach (var item in trn)
			{
				// _cutOff is read before _draw, so the cut-off item is still drawn; with items A,
				// B (cut off) and C, A and B are drawn and C is skipped.
				var cutOff = item._cutOff();
				item._draw(render, context);
				if (cutOff)
				{
					break;
				}
			}
		}
        /// <summary>
        /// contains
        /// </summary>
        public bool contains(IPoint point)
		{
			foreach (var op in trn)
			{
				// _contains runs on each visited item before the cut-off check, so every item up
				// to and including the cut-off one is hit-tested.
				var cutOff = op._cutOff();
				var hit = op._contains(point);
				if (cutOff)
				{
					// The cut-off item's result is final even when false; with A missing, B cut
					// off and missing, and C, the answer is false and C is never tested.
					return hit;
				}
				if (hit)
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// _filter
        /// </summary>
        public List<IDisplayable> _filter(IDisplayableCheckCallBack callback)
		{
			return trn.filter((IDisplayable item) => callback(item));
        }
        /// <summary>
        /// queryInterface
        /// </summary>
        public IQueryInterface queryInterface(string name)
		{
			// Every name, including an empty one, gets null.
			return null;
		}
	}
}
