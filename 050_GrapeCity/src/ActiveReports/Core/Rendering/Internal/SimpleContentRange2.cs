/*
 * A content range that records only its owning report item. Null is one shared instance with no
 * owner, and ToString shows the owner, or "null" when there is none.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class SimpleContentRange2 : ContentRange
	{
		private readonly IReportItem owner;

		public static readonly IContentRange Null = new SimpleContentRange2(null);

		public override IReportItem Owner
		{
			get
			{
				return owner;
			}
		}

		public SimpleContentRange2(IReportItem item)
		{
			owner = item;
		}

		public override string ToString()
		{
			if (owner != null)
			{
				return string.Concat("SimpleContentRange(", owner, ")");
			}
			return "SimpleContentRange(null)";
		}
	}
}
