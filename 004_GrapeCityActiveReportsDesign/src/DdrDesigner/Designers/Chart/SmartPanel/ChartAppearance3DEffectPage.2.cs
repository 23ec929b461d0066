/*
 * Smart-panel page for a chart's 3D settings. The constructor binds three property wrappers to
 * Chart.ThreeDProperties (ProjectionMode, DrawingStyle and Enabled), builds the controls, and then
 * sets which controls are enabled. Checkbox changes write through those wrappers and then report a
 * change of the whole chart to the designer's IComponentChangeService. The Use 3D checkbox enables
 * or disables every other editing control. Each handler returns early until _isInitialized is set,
 * so events raised while the controls are being built do nothing.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearance3DEffectPage.
	/// </summary>
	internal partial class ChartAppearance3DEffectPage : ChartPageBase
	{

		#region ** constructor
		public ChartAppearance3DEffectPage(ChartDesigner chartdesigner)
			: base(chartdesigner, "3DEffect_Panel")
		{
			// The wrappers are created before InitializeComponent so they exist by the time
			// OnCheckedChanged can write through them.
			_componentPropertyOrthographic = ComponentProperty.Create(Chart.ThreeDProperties,
				"ProjectionMode");
			_componentPropertyBarsAsCylinders = ComponentProperty.Create(Chart.ThreeDProperties,
				"DrawingStyle");
			_componentPropertyUse3D = ComponentProperty.Create(Chart.ThreeDProperties,
				"Enabled");
			InitializeComponent();
			// UpdateUI must follow InitializeComponent because it reads _checkBoxUse3D and touches
			// controls created there.
			UpdateUI();
		}

		#endregion

		#region ** Methods (private)

		/// <summary>
		/// Copies the chart's Enabled value into the Use 3D checkbox. If the "ThreeDProperties"
		/// entry is missing, is not a DesignThreeDProperties, or holds a non-Boolean value, the
		/// checkbox keeps its current state.
		/// </summary>
		private void SetInitialUsed3D()
		{
			DesignThreeDProperties p = Properties["ThreeDProperties"] as DesignThreeDProperties;
			if (p != null)
			{
				object oUsed3D = p.GetValue("Enabled");
				if (oUsed3D is Boolean)
				{
					_checkBoxUse3D.Checked = (bool)oUsed3D;
				}
			}
		}

		#endregion

		#region ** Events (private)

		/// <summary>
		/// Resets every 3D control to its default. A checked Orthographic box stands for Orthogonal
		/// projection, and unchecked Bars As Cylinders stands for the Default drawing style,
		/// following OnCheckedChanged.
		/// </summary>
		private void OnDefaultsButtonClick(object sender, EventArgs e)
		{
			if (!_isInitialized)
			{
				return;
			}

			_trackBarHRotation.SetToDefaultValue();
			_trackBarVRotation.SetToDefaultValue();
			_trackBarWallThickness.SetToDefaultValue();
			_trackBarPerspective.SetToDefaultValue();
			_checkBoxOrthographic.Checked = true;
			_typedValueShading.Value = ThreeDPropertiesShading.Real;
			_typedValueClustered.Value = false;
			_checkBoxBarsAsCylinders.Checked = false;
			_checkBoxUse3D.Checked = true;
		}

		#endregion

		/// <summary>
		/// Every editing control, including the Defaults button, follows the Use 3D checkbox. The
		/// checkbox itself stays enabled so 3D can be turned back on.
		/// </summary>
		private void UpdateUI()
		{
			bool use3D = _checkBoxUse3D.Checked;
			_trackBarHRotation.Enabled = use3D;
			_trackBarVRotation.Enabled = use3D;
			_trackBarWallThickness.Enabled = use3D;
			_trackBarPerspective.Enabled = use3D;
			_checkBoxOrthographic.Enabled = use3D;
			_typedValueShading.Enabled = use3D;
			_typedValueClustered.Enabled = use3D;
			_checkBoxBarsAsCylinders.Enabled = use3D;
			_buttonDefaults.Enabled = use3D;
		}
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (!_isInitialized)
			{
				return;
			}
			// Sizes the Defaults button to its measured text plus the control's padding, then pins
			// it to the bottom-right corner. For example, a 300x200 client area and an 80x24
			// button put the button at (220, 176).
			using (Graphics gr = CreateGraphics())
			{
				// Passing ClientSize.Width as the layout width lets long text wrap instead of
				// measuring wider than the page.
				SizeF sizeF = gr.MeasureString(_buttonDefaults.Text, _buttonDefaults.Font, ClientSize.Width);
				int textPadding = _buttonDefaults.ControlInfo.ButtonTextPadding;
				_buttonDefaults.Size = new Size(Convert.ToInt32(sizeF.Width) + textPadding, Convert.ToInt32(sizeF.Height) + textPadding);
				Int32 xPosition3D = ClientSize.Width - _buttonDefaults.Width; //move the defaults button on the outer right corner
				Int32 yPosition3D = ClientSize.Height - _buttonDefaults.Height;//move the defaults button on the outer bbottom corner
				// BoundsSpecified.Location means only X and Y are applied, so the zero width and
				// height are ignored and the size set above is kept.
				_buttonDefaults.SetBounds(xPosition3D, yPosition3D, 0, 0, BoundsSpecified.Location); //move the defaults button on the outer right bottom corner
			}
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!_isInitialized)
			{
				return;
			}
			// Re-reads Enabled each time the page is shown, so changes made elsewhere while it was
			// hidden appear in the checkbox.
			if (this.Visible)
			{
				SetInitialUsed3D();
			}
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
			{
				return;
			}

			// Turn on/off everything depending on whether Use 3D is checked or not
			if (sender == _checkBoxUse3D)
			{
				// The finally block runs UpdateUI and the change notification even if SetValue
				// throws, while the exception still propagates.
				try
				{
					_componentPropertyUse3D.SetValue(_checkBoxUse3D.Checked);
				}
				finally
				{
					UpdateUI();
					RaiseComponentChanged();
				}
			}
			if (sender == _checkBoxOrthographic)
			{
				try
				{
					// Checked maps to Orthogonal and unchecked maps to Perspective.
					if (_checkBoxOrthographic.Checked)
					{
						_componentPropertyOrthographic.SetValue(ThreeDPropertiesProjectionMode.Orthogonal);
					}
					else
					{
						_componentPropertyOrthographic.SetValue(ThreeDPropertiesProjectionMode.Perspective);
					}
				}
				finally
				{
					RaiseComponentChanged();
				}
			}
			if (sender == _checkBoxBarsAsCylinders)
			{
				try
				{
					// Checked maps to Cylinder and unchecked maps to Default.
					if (_checkBoxBarsAsCylinders.Checked)
					{
						_componentPropertyBarsAsCylinders.SetValue(ThreeDPropertiesDrawingStyle.Cylinder);
					}
					else
					{
						_componentPropertyBarsAsCylinders.SetValue(ThreeDPropertiesDrawingStyle.Default);
					}
				}
				finally
				{
					RaiseComponentChanged();
				}
			}
		}
		/// <summary>
		/// Reports the whole chart as changed, with null member and values. Does nothing when
		/// Chart, its Site, or the change service is absent.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if ((Chart != null) && (Chart.Site != null))
			{
				IComponentChangeService changeService = Chart.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (changeService != null)
				{
					changeService.OnComponentChanged(Chart, null, null, null);
				}
			}
		}

		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartAppearanceSP3DEffectContext;
			}
		}
		#endregion
	}

}
