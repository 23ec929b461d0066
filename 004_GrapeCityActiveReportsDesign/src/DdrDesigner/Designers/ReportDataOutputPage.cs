/*
 * Builds a report property page for data output: typed value editors bound to the report's
 * DataElementName, DataTransform and DataSchema, and two radio buttons picking how text boxes
 * render. The constructor builds the controls, loads the stored DataElementStyle into the buttons,
 * then sets an initialized flag so that only later user changes write the style back.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class ReportDataOutputPage : ReportPageBase
	{
		public ReportDataOutputPage(ReportDesigner container)
			: base(container, true)
		{
			InitializeComponent();
			SetInitialValues();
			// Set last so that CheckedChanged raised while SetInitialValues loads the buttons does
			// not write the style back.
			_isInitialized = true;
		}

		private void InitializeComponent()
		{
			AutoScroll = true;

			Controls.Clear();
			_typedValueElementName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ElementName, this.Report, "DataElementName");
			_typedValueDataTransform = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.DataTransform, this.Report, "DataTransform");
			_typedValueDataSchema = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.DataSchema, this.Report, "DataSchema");
			_labelRenderTextboxesAs = new LabelEx(ServiceProvider, null);
			_radiobuttonAttributes = new RadioButtonEx(ServiceProvider);
			_radiobuttonElements = new RadioButtonEx(ServiceProvider);
			using (var suspender = new SuspendLayoutTransaction(this))
			{
				_labelRenderTextboxesAs.Text = ReportSmartPanel.RenderTextboxesAs;
				_labelRenderTextboxesAs.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
				_labelRenderTextboxesAs.TabIndex = 0;
				_radiobuttonAttributes.Text = ReportSmartPanel.Attributes;
				_radiobuttonAttributes.Checked = true;
				_radiobuttonAttributes.CheckedChanged += OnUIControlChangedCallback;
				_radiobuttonAttributes.Indentions = 1;
				_radiobuttonElements.Text = ReportSmartPanel.Elements;
				_radiobuttonElements.CheckedChanged += OnUIControlChangedCallback;
				_radiobuttonElements.Indentions = 1;
				Controls.Add(_typedValueElementName);
				Controls.Add(_typedValueDataTransform);
				Controls.Add(_typedValueDataSchema);
				Controls.Add(_labelRenderTextboxesAs);
				Controls.Add(_radiobuttonAttributes);
				Controls.Add(_radiobuttonElements);
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		private void OnUIControlChangedCallback(object oSource, EventArgs e)
		{
			if (!_isInitialized)
				return;

			if( oSource == _radiobuttonElements)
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
			// The branches agree whichever button raises the event: Elements checked stores
			// ElementNormal, Attributes checked stores AttributeNormal.
			if( oSource == _radiobuttonAttributes)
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
			object o = this.Properties["DataElementStyle"];
			if (o != null)
			{
				// If the property is null or not ElementNormal, Attributes stays checked from
				// InitializeComponent.
				_radiobuttonElements.Checked = (DataElementStyle)o == DataElementStyle.ElementNormal;
			}
		}

		public override Guid UserContext => SmartPanelContexts.ReportPropertiesSPDataOutputContext;
	}
}
