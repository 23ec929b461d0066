/*
 * Designer for the cross-section line: it adjusts two properties after the cross-section base
 * filtering and supplies the line wizard.
 */
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Defines the designer class for the <see cref="CrossSectionLine"/> control.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CrossSectionLineDesigner : CrossSectionControlDesigner
	{
		protected override void PreFilterProperties(IDictionary attributes)
		{
			// Must run first, because the two updates below act on the descriptors the base class
			// rebuilt.
			base.PreFilterProperties(attributes);
			// Swaps only the type converter of X for FloatTypeConverter and keeps every other
			// attribute.
			ControlDesignersImpl.UpdatePropertyTypeConverter(attributes, "X", typeof(FloatTypeConverter));
			// The base filter has already given Right Visible serialization and Browsable.No.
			// Replacing it again keeps only category, description and default value, plus Hidden
			// serialization. The list passed for Right therefore no longer includes
			// BrowsableAttribute.No.
			ControlDesignersImpl.ReplacePropertyAttributes(attributes, "Right", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
		}

		internal override IWizardNavigator CreateWizardCore()
		{
			return LineWizard.CreateWizard(this);
		}
	}
}
