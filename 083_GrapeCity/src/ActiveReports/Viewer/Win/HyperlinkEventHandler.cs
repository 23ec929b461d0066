/*
 * The signature for hyperlink event handlers, which receive the sender and HyperLinkEventArgs.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	public delegate void HyperLinkEventHandler(Object sender, HyperLinkEventArgs e);
}
