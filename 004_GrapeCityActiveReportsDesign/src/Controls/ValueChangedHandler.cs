/*
 * Delegate for events that report a changed value as a float, along with the sender.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal delegate void ValueChangedHandler(object sender, float value);
}
