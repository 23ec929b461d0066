/*
 * Lets a designer be set up from a SharpGraph control, the designer host and extra parameters, and
 * track an active Item.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Chart.Win;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal interface ISGDesigner
	{
		void Init( SharpGraph control, IDesignerHost designerHost, params object[] extraParameters );
		Item ActiveItem { get; set; }
	}
}
