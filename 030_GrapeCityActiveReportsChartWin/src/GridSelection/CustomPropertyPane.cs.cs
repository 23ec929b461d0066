/*
 * Declares a callback type whose only argument is the CustomPropertyPane that raised it.
 */
using System.Drawing.Text;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	internal delegate void PropertyPaneEventHandler( CustomPropertyPane sender );


}
