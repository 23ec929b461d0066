/*
 * Report item designer hidden from the toolbox whose StyleProperties is a single shared empty
 * array.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Stub
{
	[ToolboxItem(false)]
	public sealed class StubDesigner : ReportItemDesigner
	{
		public StubDesigner()
		{
		}

		private static readonly Styles[] StylesArray = new Styles[0];
		public override Styles[] StyleProperties => StylesArray;
	}
}
