/*
 * Builds a background fill section with a color editor and, where the style designer has the
 * properties, gradient type and end-color editors. The editors write their own bound properties,
 * so this class only relays their ValueChanged to the owner's IComponentChangeService. It stops
 * relaying when handleComponentChanged is false. The gradient editors are added to the panel only
 * when showGradient is true.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class StyleBackgroundFillEditor : DesignerActionContainer
	{
		public StyleBackgroundFillEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true)
		{
		}

		public StyleBackgroundFillEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool showGradient)
			: base(serviceProvider)
		{
			_showGradient = showGradient;
			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));
			if (styleDesigner == null)
				throw new ArgumentNullException("style");
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
			_serviceProvider = serviceProvider;
			_styleDesigner = styleDesigner;
			_owner = owner;
			_handleComponentChanged = handleComponentChanged;

			InitializeComponent();
		}
		private void InitializeComponent()
		{
			_fillLabel = new ControlGroupHeadingLabel(_serviceProvider);
			_fillColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.BackgroundFillLabel, _styleDesigner, nameof(_styleDesigner.BackgroundColor));
			if (_styleDesigner.GetProperties().Find(nameof(_styleDesigner.BackgroundGradientType), true) != null)
				_fillGradient = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundFillGradientLabel, _styleDesigner, nameof(_styleDesigner.BackgroundGradientType));
			else
				_fillGradient = null;
			if (_styleDesigner.GetProperties().Find(nameof(_styleDesigner.BackgroundGradientEndColor), true) != null)
				_fillGradientEndColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundFillGradientEndColorLabel, _styleDesigner, nameof(_styleDesigner.BackgroundGradientEndColor));
			else
				_fillGradientEndColor = null;
			using (new Design.Controls.SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_fillLabel.Dock = DockStyle.Top;
				_fillLabel.Text = CommonSmartPanel.BackgroundFillColorCaption;
				_fillColor.ValueChanged += OnExpressionEditorChangedCallback;
				_fillColor.Indentions = 1;
				if (_fillGradient != null)
				{
					_fillGradient.ValueChanged += OnExpressionEditorChangedCallback;
					_fillGradient.Indentions = 1;
				}
				if (_fillGradientEndColor != null)
				{
					_fillGradientEndColor.ValueChanged += OnExpressionEditorChangedCallback;
					_fillGradientEndColor.Indentions = 1;
				}
				Controls.Add(_fillLabel);
				Controls.Add(_fillColor);
				if (_showGradient)
				{
					Controls.Add(_fillGradient);
					Controls.Add(_fillGradientEndColor);
				}
				_isInitialized = true;
			}
		}
		/// <summary>
		/// The notification names no member and carries null old and new values.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner is ReportItem reportItem && reportItem.Site != null)
			{
				var changeService = reportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (changeService == null)
				{
					return;
				}
				changeService.OnComponentChanged(_owner, null, null, null);
			}
		}
		public void RebindStyle(StyleDesigner styleDesigner)
		{
			_styleDesigner = styleDesigner;
			InitializeComponent();
		}

		private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			// Suppresses notifications during InitializeComponent and for instances created with
			// handleComponentChanged false.
			if (!_isInitialized || !_handleComponentChanged)
				return;

			RaiseComponentChanged();
		}
	}
}
