/*
 * Binds a smart panel page to the chart's ThreeDProperties so the 3D look can be edited. The three
 * check boxes write projection mode, drawing style and the Enabled flag through ComponentProperty
 * wrappers in OnCheckedChanged, and each write then reports a chart change to the designer. The
 * track bars and typed value editors are each handed their own ComponentProperty for one 3D
 * member. The _isInitialized flag keeps handlers idle while the controls are built. UpdateUI turns
 * every 3D control on or off to match the Use3D check box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ComponentModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.SectionReportModel.Chart;
using GrapeCity.ActiveReports.SectionReportModel.Chart.ChartTypes;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Styles;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Com.GrapeCity.ActiveReports.Design.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.Services.Html;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Represents 3D Chart Designer smart panel page.
	/// </summary>
	internal partial class ChartAppearance3DEffectPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private CheckBoxEx _checkBoxUse3D;
		private TrackBarEditor _trackBarHRotation;
		private TrackBarEditor _trackBarVRotation;
		private TrackBarEditor _trackBarWallThickness;
		private TrackBarEditor _trackBarPerspective;
		private CheckBoxEx _checkBoxOrthographic;
		private TypedValueEditor _typedValueShading;
		private TypedValueEditor _typedValueClustered;
		private CheckBoxEx _checkBoxBarsAsCylinders;
		private ButtonEx _buttonDefaults;

		/// <summary>
		/// Wrap ProjectionMode, DrawingStyle and Enabled of the chart's ThreeDProperties;
		/// OnCheckedChanged writes the check box states through them.
		/// </summary>
		private ComponentProperty _componentPropertyOrthographic;
		private ComponentProperty _componentPropertyBarsAsCylinders;
		private ComponentProperty _componentPropertyUse3D;
		/// <summary>
		/// Stays false until every control is added, so setting Checked during setup does not write
		/// back to the chart or raise a change notification.
		/// </summary>
		private bool _isInitialized;

		public ChartAppearance3DEffectPage(ChartDesigner chartDesigner) : base(chartDesigner, "3DEffect_Panel")
		{
			_componentPropertyOrthographic = ComponentProperty.Create(Chart.ThreeDProperties, "ProjectionMode");
			_componentPropertyBarsAsCylinders = ComponentProperty.Create(Chart.ThreeDProperties, "DrawingStyle");
			_componentPropertyUse3D = ComponentProperty.Create(Chart.ThreeDProperties, "Enabled");

			this.InitializeComponent();
			// Runs after the controls exist so their enabled state matches the starting Use3D
			// check.
			this.UpdateUI();
		}

		private void InitializeComponent()
		{
			this._isInitialized = false;

			_headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
			_checkBoxUse3D = new CheckBoxEx(this.ServiceProvider);
			_trackBarHRotation = new TrackBarEditor(ServiceProvider, Chart, ChartAppearance.ChartAppearance3DEffectHorizontalRotationLabel,
				ComponentProperty.Create(Chart.ThreeDProperties, "Inclination"), new TrackBarInfo(-90, 90, 20, 5, "{0}"));
			_trackBarVRotation = new TrackBarEditor(ServiceProvider, Chart, ChartAppearance.ChartAppearance3DEffectVerticalRotationLabel,
				ComponentProperty.Create(Chart.ThreeDProperties, "Rotation"), new TrackBarInfo(-90, 90, 20, 5, "{0}"));
			_trackBarWallThickness = new TrackBarEditor(ServiceProvider, Chart, ChartAppearance.ChartAppearance3DEffectWallThicknessLabel,
				ComponentProperty.Create(Chart.ThreeDProperties, "WallThickness"), new TrackBarInfo(0, 100, 0, 10, "{0}" + System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol));
			_trackBarPerspective = new TrackBarEditor(ServiceProvider, Chart, ChartAppearance.ChartAppearance3DEffectPerspectiveLabel,
				ComponentProperty.Create(Chart.ThreeDProperties, "Perspective"), new TrackBarInfo(0, 100, 0, 10, "{0}" + System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol));
			_checkBoxOrthographic = new CheckBoxEx(this.ServiceProvider);
			ComponentProperty componentProperty = ComponentProperty.Create(Chart.ThreeDProperties, "Shading");
			componentProperty.AddComponentUpdateNotification(this.Chart, Properties.GetPropertyDescriptor("ThreeDProperties"));
			_typedValueShading = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAppearance.ChartAppearance3DEffectShadingLabel, componentProperty);
			componentProperty = ComponentProperty.Create(Chart.ThreeDProperties, "Clustered");
			componentProperty.AddComponentUpdateNotification(Chart, Properties.GetPropertyDescriptor("ThreeDProperties"));
			_typedValueClustered = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAppearance.ChartAppearance3DEffectClusteredLabel, componentProperty);
			_checkBoxBarsAsCylinders = new CheckBoxEx(this.ServiceProvider);
			_buttonDefaults = new ButtonEx(ServiceProvider, null);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				_headingLabel.Text = ChartAppearance.Appearance3DEffectTitle;

				_checkBoxUse3D.Text = ChartAppearance.ChartAppearance3DEffectDisplayIn3DLabel;
				_checkBoxUse3D.Checked = Chart.ThreeDProperties.Enabled;
				_checkBoxUse3D.CheckedChanged += OnCheckedChanged;

				_checkBoxOrthographic.Text = ChartAppearance.ChartAppearance3DEffectOrthogrpahicLabel;
				_checkBoxOrthographic.CheckedChanged += OnCheckedChanged;
				_checkBoxOrthographic.Checked = Chart.ThreeDProperties.ProjectionMode == PageReportModel.ThreeDPropertiesProjectionMode.Orthographic;

				_checkBoxBarsAsCylinders.Text = ChartAppearance.ChartAppearance3DEffectBarsAsCylindersLabel;
				_checkBoxBarsAsCylinders.CheckedChanged += OnCheckedChanged;
				_checkBoxBarsAsCylinders.Checked = Chart.ThreeDProperties.DrawingStyle == PageReportModel.ThreeDPropertiesDrawingStyle.Cylindrical;

				_buttonDefaults.Text = ChartAppearance.ChartAppearance3DEfffectDefaultsLabel;
				_buttonDefaults.Click += this.OnDefaultsButtonClick;
				_buttonDefaults.TextAlign = ContentAlignment.MiddleCenter;

				this.Controls.Add(_headingLabel);
				this.Controls.Add(_checkBoxUse3D);
				this.Controls.Add(_trackBarHRotation);
				this.Controls.Add(_trackBarVRotation);
				this.Controls.Add(_trackBarWallThickness);
				this.Controls.Add(_trackBarPerspective);
				this.Controls.Add(_typedValueShading);
				this.Controls.Add(_checkBoxOrthographic);
				this.Controls.Add(_typedValueClustered);
				this.Controls.Add(_checkBoxBarsAsCylinders);
				this.Controls.Add(_buttonDefaults);
			}
			this._isInitialized = true;

		}

		/// <summary>
		/// Re-reads Enabled from the designer property bag; if the entry is not
		/// DesignThreeDProperties or the value is not a bool, the check box is left as it is. A
		/// changed Checked value goes through OnCheckedChanged, which writes it back and calls
		/// UpdateUI.
		/// </summary>
		private void SetInitialUsed3D()
		{
			if (this.Properties["ThreeDProperties"] is DesignThreeDProperties properties)
			{
				var propertyValue = properties.GetValue("Enabled");
				if (propertyValue is bool)
				{
					_checkBoxUse3D.Checked = (bool)propertyValue;
				}
			}
		}

		private void OnDefaultsButtonClick(object sender, EventArgs e)
		{
			if (!this._isInitialized)
			{
				return;
			}
			// Each track bar returns to its own default. The check box assignments below that
			// change a state pass through OnCheckedChanged, so each one is written to the chart
			// and reported as a change.
			this._trackBarHRotation.SetToDefaultValue();
			this._trackBarVRotation.SetToDefaultValue();
			this._trackBarWallThickness.SetToDefaultValue();
			this._trackBarPerspective.SetToDefaultValue();
			_checkBoxOrthographic.Checked = true;
			_typedValueShading.Value = PageReportModel.ThreeDPropertiesShading.Real;
			_typedValueClustered.Value = false;
			_checkBoxBarsAsCylinders.Checked = false;
			_checkBoxUse3D.Checked = true;
		}

		private void UpdateUI()
		{
			var enableThreeD = this._checkBoxUse3D.Checked;
			this._trackBarHRotation.Enabled = enableThreeD;
			this._trackBarVRotation.Enabled = enableThreeD;
			this._trackBarWallThickness.Enabled = enableThreeD;
			this._trackBarPerspective.Enabled = enableThreeD;
			this._checkBoxOrthographic.Enabled = enableThreeD;
			this._typedValueShading.Enabled = enableThreeD;
			this._typedValueClustered.Enabled = enableThreeD;
			this._checkBoxBarsAsCylinders.Enabled = enableThreeD;
			this._buttonDefaults.Enabled = enableThreeD;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (!this._isInitialized)
			{
				return;
			}

			// Sizes the button to its measured text, wrapped to the client width, plus padding on
			// both axes, then pins it to the bottom-right corner. For example, text measuring
			// 60x15 with padding 10 gives a 70x25 button; in a 200x150 client it lands at
			// (130,125).
			using (var g = CreateGraphics())
			{
				var buttonSize = g.MeasureString(_buttonDefaults.Text, _buttonDefaults.Font, ClientSize.Width);
				var padding = ((ButtonInfo)(object)this._buttonDefaults.ControlInfo).ButtonTextPadding;
				this._buttonDefaults.Size = new Size(Convert.ToInt32(buttonSize.Width) + padding, Convert.ToInt32(buttonSize.Height) + padding);
				var buttonX = this.ClientSize.Width - _buttonDefaults.Width;
				var buttonY = this.ClientSize.Height - _buttonDefaults.Height;
				// The size must be set first because the location is computed from Width and
				// Height.
				this._buttonDefaults.SetBounds(buttonX, buttonY, 0, 0, BoundsSpecified.Location);
			}
		}

		/// <summary>
		/// Overrides <see cref="Control.OnVisibleChanged"/>.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!this._isInitialized)
			{
				return;
			}

			// Only when the page is shown again is the Use3D check box resynced with the model's
			// current Enabled value.
			if (this.Visible)
			{
				this.SetInitialUsed3D();
			}
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if (!this._isInitialized)
			{
				return;
			}

			if (sender == this._checkBoxUse3D)
			{
				// The finally block refreshes the UI and reports the change even if SetValue
				// throws; the exception still propagates.
				try
				{
					_componentPropertyUse3D.SetValue(_checkBoxUse3D.Checked);
				}
				finally
				{
					this.UpdateUI();
					this.RaiseComponentChanged();
				}
			}
			// These checks are separate ifs, but a sender matches at most one of the three check
			// boxes.
			if (sender == this._checkBoxOrthographic)
			{
				try
				{
					if (_checkBoxOrthographic.Checked)
					{
						_componentPropertyOrthographic.SetValue(PageReportModel.ThreeDPropertiesProjectionMode.Orthographic);
					}
					else
					{
						_componentPropertyOrthographic.SetValue(PageReportModel.ThreeDPropertiesProjectionMode.Perspective);
					}
				}
				finally
				{
					this.RaiseComponentChanged();
				}
			}
			if (sender == this._checkBoxBarsAsCylinders)
			{
				try
				{
					if (_checkBoxBarsAsCylinders.Checked)
					{
						_componentPropertyBarsAsCylinders.SetValue(PageReportModel.ThreeDPropertiesDrawingStyle.Cylindrical);
					}
					else
					{
						_componentPropertyBarsAsCylinders.SetValue(PageReportModel.ThreeDPropertiesDrawingStyle.Default);
					}
				}
				finally
				{
					this.RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Does nothing if the chart, its Site or the change service is missing. The member and the
		/// old and new values are passed as null, so the change is reported for the chart as a
		/// whole.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (this.Chart != null)
			{
				if (this.Chart.Site != null)
				{
					var changeService =
						this.Chart.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as
							System.ComponentModel.Design.IComponentChangeService;
					if (changeService == null)
					{
						return;
					}
					changeService.OnComponentChanged(this.Chart, null, null, null);
				}
			}
		}

		/// <summary>
		/// Gets the user context.
		/// </summary>
		/// <value>
		/// The user context.
		/// </value>
		public override Guid UserContext
			=> SmartPanelContexts.ChartAppearanceSP3DEffectContext;
	}
}
