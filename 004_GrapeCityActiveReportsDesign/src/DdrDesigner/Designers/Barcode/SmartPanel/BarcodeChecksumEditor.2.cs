using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeChecksumEditor : TableLayoutContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BarcodeChecksumEditor"/> class.
		/// </summary>
		public BarcodeChecksumEditor(IServiceProvider serviceProvider, object context, string labelText, string propertyName)
			: base(serviceProvider, context, false, 1, 1)
		{
			// The label and property name are stored before InitializeComponent, because the base
			// container may call CreateControls during setup and that method reads both fields.
			_labelText = labelText;
			_propertyName = propertyName;
			InitializeComponent();
		}

		/// <summary>
		/// Create the individual controls that are placed in the control
		/// container.
		/// </summary>
		/// <param name="context">The base DesignerActionList object.</param>
		protected override void CreateControls(object context)
		{
			// The container caption is always the resource checksum text; the label passed in goes
			// to the single editor cell instead.
			this.LabelText = Resources.BarcodeSmartPanel.Checksum;
			// Only cell 0,0 exists, matching the one-by-one grid passed to the base constructor.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, _labelText, context, _propertyName)
			{
				Indentions = 1
			};
		}
	}
}
