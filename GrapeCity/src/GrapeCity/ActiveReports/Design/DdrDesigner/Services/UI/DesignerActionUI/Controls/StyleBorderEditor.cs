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
	/// Allows for editing of the border properties of ReportItems.
	/// </summary>
	internal sealed class StyleBorderEditor : DesignerActionContainer
	{
		private TypedValueEditor _borderStyle;
		private TypedValueEditor _borderWidth;
		private TypedValueEditor _borderColor;
        private bool _isInitialized;

		private readonly bool _handleComponentChanged;
		private readonly ReportItem _owner;
		private readonly string _caption;

		private StyleDesigner _styleDesigner;
		private TypedValueEditor _alternateValueEditor;
		private readonly bool _hideWidth;

		/// <summary>
		/// Initializes a new instance of the StyleBorderEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">A StyleDesigner instance for which the border will be edited.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			:
			this(serviceProvider, styleDesigner, owner, true)
		{
        }

		/// <summary>
		/// Initializes a new instance of the StyleBorderEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">A StyleDesigner instance for which the border will be edited.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		/// <param name="handleComponentChanged">Indicates whether panel must handle editor changing and notify about changes design environment.</param>
		public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged)
			:
			this(serviceProvider, styleDesigner, owner, handleComponentChanged, CommonSmartPanel.Border)
		{
        }

		/// <summary>
		/// Initializes a new instance of the StyleBorderEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">A StyleDesigner instance for which the border will be edited.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		/// <param name="handleComponentChanged">Indicates whether panel must handle editor changing and notify about changes design environment.</param>
		/// <param name="caption">Defines a caption displayed on top of the StyleBorderEditor.</param>
		public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption)
			:
			this(serviceProvider, styleDesigner, owner, handleComponentChanged, caption, null)
		{
        }

		/// <summary>
		/// Initializes a new instance of the StyleBorderEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">A StyleDesigner instance for which the border will be edited.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		/// <param name="handleComponentChanged">Indicates whether panel must handle editor changing and notify about changes design environment.</param>
		/// <param name="caption">Defines a caption displayed on top of the StyleBorderEditor.</param>
		/// <param name="alternateEditor">Defines a TypedValueEditor that is used instead of a border editor.</param>
		public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor alternateEditor)
			:
			this(serviceProvider, styleDesigner, owner, handleComponentChanged, caption, alternateEditor, false)
		{
        }

		/// <summary>
		/// Initializes a new instance of the StyleBorderEditor class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="styleDesigner">A StyleDesigner instance for which the border will be edited.</param>
		/// <param name="owner">A ReportItem object that owns the Style.</param>
		/// <param name="handleComponentChanged">Indicates whether panel must handle editor changing and notify about changes design environment.</param>
		/// <param name="caption">Defines a caption displayed on top of the StyleBorderEditor.</param>
		/// <param name="alternateEditor">Defines a TypedValueEditor that is used instead of a border editor.</param>
		/// <param name="hideWidth">Defines whether border width editor must be shown.</param>
		public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor alternateEditor, bool hideWidth)
			:
			base(serviceProvider, false)
		{
			_styleDesigner = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_owner = owner ?? throw new ArgumentNullException("owner"); ;
			_handleComponentChanged = handleComponentChanged;
			_caption = caption;
			_alternateValueEditor = alternateEditor;
			_hideWidth = hideWidth;

			this.InitializeComponent();
		}

		/// <summary>
		/// Cleared first so that editor values set while the editors are rebuilt during a rebind
		/// are not reported as user changes.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_borderStyle = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				CommonSmartPanel.BorderStyleLabel,
				_styleDesigner,
				"BorderStyle");
			_borderWidth = new TypedValueEditor(ServiceProvider,
				LayoutStyle.LabelAbove,
				CommonSmartPanel.BorderWidthLabel,
				_styleDesigner,
				"BorderWidth");

			_borderColor = _alternateValueEditor ??
				new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove,
					CommonSmartPanel.BorderColorLabel,
					_styleDesigner,
					"BorderColor") { Margin = new Padding(0) };

			_borderStyle.ValueChanged += OnExpressionEditorChangedCallback;
			_borderWidth.ValueChanged += OnExpressionEditorChangedCallback;
			_borderColor.ValueChanged += OnExpressionEditorChangedCallback;
			if (_hideWidth) _borderWidth.Visible = false;

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();

				this.Controls.Add(
					Category(_caption,
						Row(true, _borderStyle, _borderWidth),
						_borderColor));
			}

			_isInitialized = true;
		}

		/// <summary>
		/// Changes fired during InitializeComponent are dropped by the flag; when
		/// handleComponentChanged is false the caller is expected to notify the design environment
		/// itself.
		/// </summary>
		private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized || !_handleComponentChanged) return;
			RaiseComponentChanged();
		}

		/// <summary>
		/// The null arguments mark the whole owner item as changed rather than a single style
		/// member. Nothing is sent when the owner has no site or no IComponentChangeService is
		/// available.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner?.Site is { } siteOpn && siteOpn.GetService(typeof(IComponentChangeService)) is IComponentChangeService cs)
				cs.OnComponentChanged(_owner, null, null, null);
		}

		/// <summary>
		/// Because the StyleDesigner has been re-instantiated, the StyleBorderEditor 
		/// must rebind itself to the new StyleDesigner.
		/// </summary>
		/// <param name="styleDesigner">A StyleDesigner to rebind.</param>
		public void RebindStyle(StyleDesigner styleDesigner)
		{
			// Drops any alternate editor passed earlier, so the border colour editor reverts to
			// the built-in one.
			RebindStyle(styleDesigner, null);
		}

		/// <summary>
		/// Because the StyleDesigner has been re-instantiated, the StyleBorderEditor 
		/// must rebind itself to the new StyleDesigner.
		/// </summary>
		/// <param name="styleDesigner">A StyleDesigner to rebind.</param>
		/// <param name="alternateEditor">Defines a TypedValueEditor that is used instead of a border editor.</param>
		public void RebindStyle(StyleDesigner styleDesigner, TypedValueEditor alternateEditor)
		{
			// Replaces both the designer and the alternate editor before rebuilding; every child
			// editor is recreated against the new designer, and the previous controls are removed
			// by Controls.Clear.
			_styleDesigner = styleDesigner;
			_alternateValueEditor = alternateEditor;
			InitializeComponent();
		}
	}
}
