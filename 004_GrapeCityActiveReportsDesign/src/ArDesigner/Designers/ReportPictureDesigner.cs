using System;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// This class provides design-time capabilities for the <see cref="GrapeCity.ActiveReports.SectionReportModel.Picture"/> control.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public sealed class ReportPictureDesigner : GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner
	{
		/// <summary>
		/// Allows a designer to alter the set of properties the component it is designing will expose through the Properties window.
		/// </summary>
		/// <param name="properties">An <see cref="T:System.Collections.IDictionary"></see> containing the properties for the class of the component. The keys of the dictionary are the property names. Each value is a <see cref="T:System.ComponentModel.PropertyDescriptor"></see>.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="properties"></paramref> is null.</exception>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Back and line colors use the editor and converter that also accept a transparent
			// color.
			SetUiEditorAndTypeConverter(properties, nameof(Picture.BackColor), new ColorTypeEditorWithTransparent(), new ColorWithTransparentTypeConverter());
			SetUiEditorAndTypeConverter(properties, nameof(Picture.LineColor), new ColorTypeEditorWithTransparent(), new ColorWithTransparentTypeConverter());
			// The image is edited through a picture editor while being stored as a Base64 string
			// by its converter.
			SetUiEditorAndTypeConverter(properties, nameof(Picture.ImageBase64String), new PictureUIEditor(), new GrapeCity.ActiveReports.Internal.ImageBase64Converter());
		}

		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// Builds the picture's quick-setup dialog from this designer.
			return PictureWizard.CreateWizard(this);
		}
	}
}
