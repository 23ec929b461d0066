using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Allows for the editing of the background properties of ReportItems.
	/// </summary>
	internal class StyleBackgroundFillEditor : DesignerActionContainer
	{
		private ControlGroupHeadingLabel _fillLabel;
		private TypedValueEditor _fillColor;
		private TypedValueEditor _fillGradient;
		private TypedValueEditor _fillGradientEndColor;
		private readonly IServiceProvider _serviceProvider;
		private StyleDesigner _styleDesigner;
		private readonly ReportItem _owner;
        private bool _isInitialized;
		private readonly bool _handleComponentChanged;
		private readonly bool _showGradient;

		/// <summary>
		/// Initializes a new instance of the StyleBackgroundEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">The StyleDesigner instance where the StyleBackgoundEditor will be rendered to.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		public StyleBackgroundFillEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			:
			this(serviceProvider, styleDesigner, owner, true, true)
		{

		}

		/// <summary>
		/// Initializes a new instance of the StyleBackgroundEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">The StyleDesigner instance where the StyleBackgoundEditor will be rendered to.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		/// <param name="handleComponentChanged">Indicates whether panel must handle editor changing and notify about changes design environment.</param>
		/// <param name="showGradient">Indicates whether gradient editors must be rendered.</param>
		public StyleBackgroundFillEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool showGradient)
			:
			base(serviceProvider)
		{
			// Stored before the null checks, so it is set even if a later check throws; it only
			// decides whether the gradient editors are added to Controls.
			_showGradient = showGradient;
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}

			if (styleDesigner == null)
			{
				throw new ArgumentNullException("style");
			}

			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this._serviceProvider = serviceProvider;
			this._styleDesigner = styleDesigner;
			this._owner = owner;
			this._handleComponentChanged = handleComponentChanged;

			this.InitializeComponent();
		}

		/// <summary>
		/// Initialize component for this control.
		/// </summary>
		private void InitializeComponent()
		{
			_fillLabel = new ControlGroupHeadingLabel(_serviceProvider);

			_fillColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.BackgroundFillLabel, _styleDesigner, "BackgroundColor");

			_fillGradient = null;
			_fillGradientEndColor = null;
			if (_styleDesigner.GetProperties().Find("BackgroundGradientType", true) != null)
			{
				_fillGradient = new TypedValueEditor(_serviceProvider,
					LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundFillGradientLabel, _styleDesigner, "BackgroundGradientType");
			}
			if (_styleDesigner.GetProperties().Find("BackgroundGradientEndColor", true) != null)
			{
				_fillGradientEndColor = new TypedValueEditor(_serviceProvider,
					LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundFillGradientEndColorLabel,
					_styleDesigner, "BackgroundGradientEndColor");
			}

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();

				this._fillLabel.Dock = DockStyle.Top;
				this._fillLabel.Text = CommonSmartPanel.BackgroundFillColorCaption;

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


				this.Controls.Add(_fillLabel);
				this.Controls.Add(_fillColor);
				if (_showGradient)
				{
					this.Controls.Add(_fillGradient);
					this.Controls.Add(_fillGradientEndColor);
				}

                _isInitialized = true;
			}
		}

		/// <summary>
		/// Passing null for the member and both values reports a change to the whole item rather
		/// than to one property. Nothing happens when the owner is not sited or the site offers no
		/// IComponentChangeService.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner?.Site is { } siteOpn && siteOpn.GetService(typeof(IComponentChangeService)) is IComponentChangeService ccs)
				ccs.OnComponentChanged(_owner, null, null, null);
		}

		/// <summary>
		/// Because the StyleDesigner has been re-instantiated, the StyleBackgroundFillEditor 
		/// must rebind itself to the new StyleDesigner.
		/// </summary>
		/// <param name="styleDesigner">A StyleDesigner to rebind.</param>
		public void RebindStyle(StyleDesigner styleDesigner)
		{
			// No null check here, unlike the constructor, so a null designer surfaces only when
			// InitializeComponent reads its properties. Old editors are cleared from Controls but
			// their ValueChanged handlers are not detached.
			_styleDesigner = styleDesigner;

			this.InitializeComponent();
		}

		/// <summary>
		/// Editor changes raised while the panel is being built are ignored, and no notification is
		/// sent when the caller chose to handle changes itself.
		/// </summary>
		private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized || !_handleComponentChanged) return;
			RaiseComponentChanged();
		}
	}
}
