/*
 * Lays out six typed value editors, each with its label above, for a style's font and text
 * settings in a table container. The four font editors target sub-properties of the designer's
 * Font object and name the designer's Font property as their parent. The color and decoration
 * editors target the designer's own properties directly.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class StyleFontEditor : TableLayoutContainer
	{
		private readonly StyleDesigner _designer;

		public StyleFontEditor(IServiceProvider provider, StyleDesigner designer)
			: base(provider, designer, false, 2, 3)
		{
			_designer = designer;
			InitializeComponent();
		}

		/// <summary>
		/// Overload for nested values: the edited property lives on component, which is itself the
		/// parentPropertyName value of parent.
		/// </summary>
		TypedValueEditor CreateEditor(string label, object component, string propertyName, object parent, string parentPropertyName)
		{
			return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, component, propertyName, parent, parentPropertyName);
		}

		TypedValueEditor CreateEditor(string label, object component, string propertyName)
		{
			return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, component, propertyName);
		}
		protected override void CreateControls(object component)
		{
			// Each of the six cells with indices [0..1, 0..2] is filled exactly once.
			Editors[0, 0] = CreateEditor(
				CommonSmartPanel.FontFamily,
				_designer.Font, _designer.Font.FontFamilyProperty.Name, _designer, _designer.FontProperty.Name);
			Editors[1, 0] = CreateEditor(
				CommonSmartPanel.FontSize,
				_designer.Font, _designer.Font.FontSizeProperty.Name, _designer, _designer.FontProperty.Name);
			Editors[0, 1] = CreateEditor(
				CommonSmartPanel.FontStyle,
				_designer.Font, _designer.Font.FontStyleProperty.Name, _designer, _designer.FontProperty.Name);
			Editors[1, 1] = CreateEditor(
				CommonSmartPanel.FontWeight,
				_designer.Font, _designer.Font.FontWeightProperty.Name, _designer, _designer.FontProperty.Name);
			// Color and decoration sit directly on the designer, so they use the overload without
			// a parent.
			Editors[0, 2] = CreateEditor(
				CommonSmartPanel.FontColor,
				_designer, _designer.ColorProperty.Name);
			Editors[1, 2] = CreateEditor(
				CommonSmartPanel.FontDecoration,
				_designer, _designer.TextDecorationProperty.Name);
		}
	}
}
