/*
 * Base class for hit-test results. Empty is a shared instance whose AcceptsEvents and ShowTooltip
 * are both false.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class HitTestInfoBase
	{
		public bool AcceptsEvents { get; protected set; }

		public bool ShowTooltip { get; protected set; }

		protected HitTestInfoBase()
		{
		}

		public static readonly HitTestInfoBase Empty = new HitTestInfoBase.NullHitTestInfo();

		private class NullHitTestInfo : HitTestInfoBase
		{
		}
	}
}
