/*
 * Wraps one typed value editor, for a caller-chosen label and property, in a table container and
 * exposes it so callers can reach the symbology editor directly.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeSymbologyEditor : TableLayoutContainer
	{
		public BarcodeSymbologyEditor( IServiceProvider serviceProvider, object editContextInstance, string labelText, string propertyName )
			: base( serviceProvider, editContextInstance, false, 3, 1 )
		{
			_labelText = labelText;
			_propertyName = propertyName;
			InitializeComponent();
			this.AccessibleName = "SymbologyPanel";
		}

		protected override void CreateControls(object? model)
		{
			Editors[0, 0] = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, _labelText, model, _propertyName ) { Indentions = 1 };
		}
		
		/// <summary>
		/// Casts the editor CreateControls stores in slot [0,0]; the cast throws if that slot holds
		/// another control type.
		/// </summary>
		public TypedValueEditor SymbologyEditor => (TypedValueEditor)Editors[0, 0];
	}
}
