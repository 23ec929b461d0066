/*
 * Designer for Line controls that exposes the four endpoint coordinates in the property grid and
 * supplies the line wizard.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportLineDesigner : ReportControlDesigner
	{
		private const int SmallestSize = 20;

		/// <summary>
		/// Typed view of the component; the "as" cast makes it null when the component is not a
		/// Line.
		/// </summary>
		internal Line Line
		{
			get { return Component as Line; }
		}


		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
            // Each endpoint coordinate gets the same three attributes: it is shown in the grid,
            // edited through the float type converter, and serialized as visible.
            foreach ( var name in new string[] { "X1", "X2", "Y1", "Y2" } )
            {
                ControlDesignersImpl.ReplacePropertyAttributes( properties,
                                                name,
                                                new Attribute[]
                                                {
                                                    BrowsableAttribute.Yes,
                                                    new TypeConverterAttribute( typeof( TypeEditors.FloatTypeConverter ) ),
                                                    new DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Visible )
                                                } );
            }
		}

		internal override IWizardNavigator CreateWizardCore()
		{
			// No type check is made here, unlike the info designer; the line wizard is returned
			// for every component.
			return LineWizard.CreateWizard(this);
		}
	}
}
