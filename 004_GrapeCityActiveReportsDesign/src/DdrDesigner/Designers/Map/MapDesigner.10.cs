/*
 * Declares a private nested type named DefaultStyle, with no fields, properties or methods, inside
 * the designer for map report items. The enclosing MapDesigner is a sealed partial class derived
 * from ReportItemDesigner that implements the component update, component invoker and wizard
 * provider interfaces. Its attributes hide it from editor browsing and keep it out of the toolbox.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ManagedUI.DefaultStyleDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapUi;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Undo;
using GrapeCity.ActiveReports.Design.Win.DefaultStyleDialog.Wizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Properties;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Themes;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
	{
		/// <summary>
		/// DefaultStyle has no members, so it serves only as a type name, and being private it is
		/// reachable only from code inside MapDesigner.
		/// </summary>
		private class DefaultStyle
		{
		}
	}
}
