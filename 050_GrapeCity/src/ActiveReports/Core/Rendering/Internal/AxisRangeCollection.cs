/*
 * Typed wrapper over CollectionBase for AxisRange objects; ChartWall walks it with the base
 * enumerator when drawing wall ranges.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class AxisRangeCollection : System.Collections.CollectionBase
	{
		public Int32 Add(AxisRange anObject)
		{
			return this.List.Add(anObject);
		}
		public void Remove(AxisRange anObject)
		{
			this.List.Remove(anObject);
		}
		public AxisRange Item(int index)
		{
			return ((AxisRange)this.List[index]);
		}
		public int IndexOf(AxisRange value)
		{
			return this.List.IndexOf(value);
		}
	}
}
