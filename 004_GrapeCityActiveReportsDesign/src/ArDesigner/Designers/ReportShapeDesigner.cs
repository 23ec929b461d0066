/*
 * Sets up how shape controls are edited in the designer. After the base designer filters
 * properties, it attaches color pickers, gradient and pattern editors, and a converter that shows
 * corner rounding as a percentage. Its smart-dialog wizard is always the shape wizard, whatever
 * the shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Drawing;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.Editors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Тип, работающий с ReportShape. Не supported для использования в коде.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	[CLSCompliant( false )]
	public sealed class ReportShapeDesigner : ReportControlDesigner
	{
		protected override void PreFilterProperties( IDictionary properties )
		{
			base.PreFilterProperties( properties );
			// Both background colors can be transparent. The line color uses the plain editor and
			// converter, which have no transparent option.
			SetUiEditorAndTypeConverter( properties, "BackColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter() );//for shape
			SetUiEditorAndTypeConverter( properties, "BackColor2", new DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter() );
			SetUiEditorAndTypeConverter( properties, "LineColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditor(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorTypeConverter() );
			// These two only get a UI editor; their type converters stay as the base designer left
			// them.
			SetUiEditor( properties, "GradientStyle", new GradientEditor() );
			SetUiEditor( properties, "BackgroundPattern", new PatternEditor() );
			// The corner-radius converter is the percent variant.
			SetTypeConverter( properties, "RoundingRadius", new GrapeCity.ActiveReports.AR.TypeConverters.CornersRadiusConverterPercent() );
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// No branching by shape kind, unlike the section designer.
			return SmartDialog.ShapeWizard.CreateWizard( this );
		}
	}
}
