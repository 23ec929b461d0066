using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// This class provides design-time capabilities for the <see cref="GrapeCity.ActiveReports.SectionReportModel.Line"/> control.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportLineDesigner : GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner
	{
		const int SmallestSize = 20;

		internal Line Line
		{
			get
			{
				return this.Component as Line;
			}
		}

		/// <summary>
		/// Allows a designer to alter the set of properties the component it is designing will expose through the Properties window. 
		/// </summary>
		/// <param name="properties">An <see cref="T:System.Collections.IDictionary"></see> containing the properties for the class of the component. The keys of the dictionary are the property names. Each value is a <see cref="T:System.ComponentModel.PropertyDescriptor"></see>.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="properties"></paramref> is null.</exception>
		protected override void PreFilterProperties(IDictionary properties)
		{
			// Base filtering runs first so the editor and converter overrides below replace
			// whatever the base designer registered.
			base.PreFilterProperties(properties);
			SetUiEditorAndTypeConverter(properties, nameof(Line.LineColor), new ColorTypeEditor(), new ColorTypeConverter());
			// The endpoint coordinates are forced browsable and serialized visibly so they can be
			// edited and persisted individually.
			string[] names = new [] { nameof(Line.X1), nameof(Line.X2), nameof(Line.Y1), nameof(Line.Y2) };
			foreach (string name in names)
			{
				ControlDesignersImpl.ReplacePropertyAttributes(properties, name, new Attribute[] { BrowsableAttribute.Yes, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible) });
				// Each coordinate gets a float converter so the grid parses and shows it as a
				// single number.
				SetTypeConverter(properties, name, new FloatTypeConverter());
			}
		}

		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// Builds the quick-setup dialog for this line from the designer instance.
			return LineWizard.CreateWizard(this);
		}
	}
}
