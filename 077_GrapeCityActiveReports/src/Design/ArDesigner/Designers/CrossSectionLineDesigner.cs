/*
 * Designer for a cross-section line: adds a FloatTypeConverter on X and a second rewrite of Right
 * to the base filtering, and creates LineWizard as its wizard.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CrossSectionLineDesigner : ActiveReports.Design.ArDesigner.Designers.CrossSectionControlDesigner
	{
		#region Methods

		/// <exclude/>
		/// <summary>
		/// This member overrides <see cref="System.ComponentModel.Design.ComponentDesigner.PreFilterProperties" />.
		/// </summary>
		/// <param name="attributes"></param>
		protected override void PreFilterProperties(IDictionary attributes)
		{
			base.PreFilterProperties(attributes);
			// Only the converter is swapped; X keeps its other attributes because this helper's
			// filter keeps all of them.
			ControlDesignersImpl.UpdatePropertyTypeConverter(attributes, "X", typeof(ActiveReports.Design.ArDesigner.TypeEditors.FloatTypeConverter));
			// Replaces the base's Right entry again: the filter drops the base's
			// BrowsableAttribute.No from the new list, and serialization becomes Hidden.
			ControlDesignersImpl.ReplacePropertyAttributes(attributes, "Right", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
		}

		internal override ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return LineWizard.CreateWizard(this);
		}

		#endregion
	}
}
