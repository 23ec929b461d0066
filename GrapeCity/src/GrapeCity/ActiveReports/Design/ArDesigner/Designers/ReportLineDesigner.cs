/*
 * Designer for the section-report Line control. PreFilterProperties gives the X1, X2, Y1 and Y2
 * endpoint properties the same attribute set, so they appear in the property grid, convert through
 * FloatTypeConverter and are serialized. CreateWizardCore supplies a line-specific wizard.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportLineDesigner : ReportControlDesigner
	{
		private const int SmallestSize = 20;
		internal GrapeCity.ActiveReports.SectionReportModel.Line Line
		{
			get
			{
				// Null when the designed component is not a Line.
				return Component as GrapeCity.ActiveReports.SectionReportModel.Line;
			}
		}
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Each endpoint gets three attributes: BrowsableAttribute.Yes to show it in the grid,
			// FloatTypeConverter for parsing and display, and Visible serialization so its value
			// is written out.
			string[] pointNameArray = new string[]{"X1", "X2", "Y1", "Y2"};
			foreach (string point in pointNameArray)
			{
				ControlDesignersImpl.ReplacePropertyAttributes(properties, point, new Attribute[] {
				BrowsableAttribute.Yes,
				new TypeConverterAttribute(typeof(FloatTypeConverter)),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)
				});
			}
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return LineWizard.CreateWizard(this);
		}
	}
}
