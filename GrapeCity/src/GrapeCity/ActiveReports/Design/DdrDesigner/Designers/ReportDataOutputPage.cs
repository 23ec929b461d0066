/*
 * Binds three typed-value editors to the report's DataElementName, DataTransform and DataSchema
 * properties, and uses two radio buttons to choose the report's DataElementStyle. The constructor
 * builds the controls, loads the stored style into the buttons, and then marks the page
 * initialized. Once initialized, each button change writes ElementNormal or AttributeNormal
 * through SetShadowProperty.
 */
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Property page for the report's data output: element name, transform, schema, and whether
	/// text boxes render as attributes or elements.
	/// </summary>
	internal class ReportDataOutputPage : ReportPageBase
	{
		private TypedValueEditor _typedValueElementName;
		private TypedValueEditor _typedValueDataTransform;
		private TypedValueEditor _typedValueDataSchema;
		private LabelEx _labelRenderTextboxesAs;
		private RadioButtonEx _radiobuttonAttributes;
		private RadioButtonEx _radiobuttonElements;
		private readonly bool _isInitialized;

		public ReportDataOutputPage(ReportDesigner reportDesigner) : base(reportDesigner, true)
		{
			InitializeComponent();
			SetInitialValues();
			// Set after SetInitialValues so checking a radio button from the stored value writes
			// nothing back to the report.
			_isInitialized = true;
		}

		/// <summary>
		/// Adds the six controls while layout is suspended and registers a StackLayoutManager in
		/// ComponentsToDispose.
		/// </summary>
		private void InitializeComponent()
		{
			AutoScroll = true;
			Controls.Clear();

			_typedValueElementName = new TypedValueEditor(
				this.ServiceProvider,
				LayoutStyle.LabelAbove,
				CommonSmartPanel.ElementName,
				this.Report,
				"DataElementName");

			_typedValueDataTransform = new TypedValueEditor(
				this.ServiceProvider,
				LayoutStyle.LabelAbove,
				ReportSmartPanel.DataTransform,
				this.Report,
				"DataTransform");

			_typedValueDataSchema = new TypedValueEditor(
				this.ServiceProvider,
				LayoutStyle.LabelAbove,
				ReportSmartPanel.DataSchema,
				this.Report,
				"DataSchema");

			_labelRenderTextboxesAs = new LabelEx(ServiceProvider, null)
			{
				Text = ReportSmartPanel.RenderTextboxesAs,
				TextAlign = System.Drawing.ContentAlignment.BottomLeft,
				TabIndex = 0
			};

			_radiobuttonAttributes = new RadioButtonEx(ServiceProvider)
			{
				Text = ReportSmartPanel.Attributes,
				Checked = true,
				Indentions = 1
			};

			_radiobuttonAttributes.CheckedChanged += this.OnUIControlChangedCallback;

			_radiobuttonElements = new RadioButtonEx(ServiceProvider)
			{
				Text = ReportSmartPanel.Elements,
				Indentions = 1
			};

			_radiobuttonElements.CheckedChanged += this.OnUIControlChangedCallback;

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Add(_typedValueElementName);
				this.Controls.Add(_typedValueDataTransform);
				this.Controls.Add(_typedValueDataSchema);
				this.Controls.Add(_labelRenderTextboxesAs);
				this.Controls.Add(_radiobuttonAttributes);
				this.Controls.Add(_radiobuttonElements);
				this.ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		/// <summary>
		/// Elements checked or Attributes unchecked gives ElementNormal; Elements unchecked or
		/// Attributes checked gives AttributeNormal.
		/// </summary>
		private void OnUIControlChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// Both buttons raise CheckedChanged when the choice flips, and both write the same
			// resulting style, so the second write repeats the first.
			if (sender == _radiobuttonElements)
			{
				if (_radiobuttonElements.Checked)
				{
					SetShadowProperty("DataElementStyle", DataElementStyle.ElementNormal);
				}
				else
				{
					SetShadowProperty("DataElementStyle", DataElementStyle.AttributeNormal);
				}
			}

			if (sender == _radiobuttonAttributes)
			{
				if (_radiobuttonAttributes.Checked)
				{
					SetShadowProperty("DataElementStyle", DataElementStyle.AttributeNormal);
				}
				else
				{
					SetShadowProperty("DataElementStyle", DataElementStyle.ElementNormal);
				}
			}
		}

		private void SetInitialValues()
		{
			object dataElementStyle = this.Properties["DataElementStyle"];

			// When the property is null, Attributes stays checked as built.
			if (dataElementStyle != null)
			{
				// A stored ElementNormal checks Elements; any other stored style sets Elements
				// unchecked and leaves Attributes checked as built.
				_radiobuttonElements.Checked = (DataElementStyle)dataElementStyle == DataElementStyle.ElementNormal;
			}
		}

		/// <summary>
		/// Returns a fixed context id for the data output page.
		/// </summary>
		public override Guid UserContext
		{
			get {return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ReportPropertiesSPDataOutputContext;}
		}
	}
}
