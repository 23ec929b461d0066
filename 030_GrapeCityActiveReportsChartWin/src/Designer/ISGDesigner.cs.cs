/*
 * Contract for a designer set up with a SharpGraph control, a designer host and optional extra
 * arguments, which exposes a readable and settable active Item.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	interface ISGDesigner
	{
		void Init( SharpGraph control, IDesignerHost designerHost, params object[] extraParameters );
		Item ActiveItem
		{
			get;
			set;
		} 
	}

}
