/*
 * Component with a settable site and a flag that skips component-changed handling.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IComponentInternal
	{
		ISite Site { get; set; }

		bool SkipComponentChanged { get; }
	}
}
