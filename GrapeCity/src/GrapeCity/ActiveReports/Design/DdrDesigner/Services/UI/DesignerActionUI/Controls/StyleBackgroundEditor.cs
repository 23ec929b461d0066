/*
 * Edits the background color of a StyleDesigner and, when enabled, its background image value,
 * source, MIME type and repeat mode. Each image sub-edit builds a new BackgroundImageDesigner from
 * the edited part plus the current values of the others. It stores that through
 * BackgroundImageProperty and reports the owner report item as changed, with the image as the new
 * value. RebindStyle points the panel at another StyleDesigner by rebuilding every control, and an
 * initialization flag suppresses handler work while controls are built.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class StyleBackgroundEditor : DesignerActionContainer
	{
		private ControlGroupHeadingLabel _backgroundSectionLabel;
		private TypedValueEditor _color;
		private TypedValueEditor _image;
		private TypedValueEditor _imageSourceEditor;
		private TypedValueEditor _imageMimeTypeEditor;
		private TypedValueEditor _backgroundRepeatEditor;
		readonly IServiceProvider _serviceProvider;
		private StyleDesigner _styleDesigner;
		private readonly ReportItem _owner;
		private bool _isInitialized;
		private readonly bool _handleComponentChanged;
		private readonly bool _showBackImage;

		public StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner) :
			this(serviceProvider, styleDesigner, owner, true, true)
		{
		}
		public StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool showBackImage) :
			this(serviceProvider, styleDesigner, owner, true, showBackImage)
		{
		}

		/// <summary>
		/// Every public overload passes true for handleComponentChanged. The flag only gates the
		/// notification after a new image value in OnExpressionEditorChangedCallback.
		/// </summary>
		protected StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool showBackImage)
			: base(serviceProvider, false)
		{
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			_styleDesigner = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_owner = owner ?? throw new ArgumentNullException("owner");
			_showBackImage = showBackImage;
			_handleComponentChanged = handleComponentChanged;

			InitializeComponent();
		}

		/// <summary>
		/// RebindStyle also calls this, so Controls is cleared and every editor is recreated
		/// against the current _styleDesigner. The source, MIME and repeat editors bind to whatever
		/// object BackgroundImage returns at this moment. With _showBackImage false, the image
		/// editors are still created but are neither wired nor added.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_backgroundSectionLabel = new ControlGroupHeadingLabel(_serviceProvider);
			Controls.Clear();

			var sourceProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "Source");
			var mimeProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "MIMEType");
			var repeatProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "BackgroundRepeat");
			_color = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundColorLabel, _styleDesigner, "BackgroundColor");
			_image = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundImageLabel, _styleDesigner.BackgroundImage, "Value", _styleDesigner, "BackgroundImage");
			_imageSourceEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageSource, sourceProperty);
			_imageMimeTypeEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageMimeType, mimeProperty);
			_backgroundRepeatEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundRepeatLabel, repeatProperty);

			using (new SuspendLayoutTransaction(this))
			{
				_backgroundSectionLabel.Dock = DockStyle.Top;
				_backgroundSectionLabel.Text = CommonSmartPanel.BackgroundLabel;

				_color.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showBackImage)
				{
					_image.ValueChanged += OnExpressionEditorChangedCallback;
					_imageSourceEditor.ValueChanged += ImageSourceEditorValueChanged;
					_imageMimeTypeEditor.ValueChanged += ImageMimeTypeEditorValueChanged;
					_backgroundRepeatEditor.ValueChanged += BackgroundRepeatEditorValueChanged;
				}

				var backgroundControls = new System.Collections.Generic.List<Control>() {_color};
				if (_showBackImage)
				{
					backgroundControls.AddRange(new[]
						{_image, _imageSourceEditor, _imageMimeTypeEditor, _backgroundRepeatEditor});
				}
				Controls.Add(Stack(_backgroundSectionLabel, Stack(1, true, backgroundControls.ToArray())));
				AutoSize = true;
				_isInitialized = true;
			}
		}

		private void ImageSourceEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// Only the source changes; value, MIME type and repeat are taken from the current
			// background image. The MIME type and repeat handlers follow the same pattern for
			// their own part.
			BackgroundImageDesigner imageDesigner = new BackgroundImageDesigner((ImageSource)_imageSourceEditor.Value, _styleDesigner.BackgroundImage.Value, _styleDesigner.BackgroundImage.MIMEType, _styleDesigner.BackgroundImage.BackgroundRepeat);
			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, imageDesigner);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		private void ImageMimeTypeEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			BackgroundImageDesigner imageDesigner = new BackgroundImageDesigner(_styleDesigner.BackgroundImage.Source, _styleDesigner.BackgroundImage.Value, _imageMimeTypeEditor.ValueAsExpression, _styleDesigner.BackgroundImage.BackgroundRepeat);
			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, imageDesigner);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		private void BackgroundRepeatEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			BackgroundImageDesigner imageDesigner = new BackgroundImageDesigner(_styleDesigner.BackgroundImage.Source, _styleDesigner.BackgroundImage.Value, _styleDesigner.BackgroundImage.MIMEType, _backgroundRepeatEditor.ValueAsExpression);
			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, imageDesigner);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		private void RaiseComponentChanged(object byUse)
		{
			if (_owner != null)
			{
				if (_owner.Site != null)
				{
					IComponentChangeService service = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if (service == null)
						return;
					// byUse is passed as the new value, and the member and old value are null. No
					// notification is sent when the owner has no site or change service.
					service.OnComponentChanged(_owner, null, null, byUse);
				}
			}
		}

		void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// Color edits also arrive here. When the image value is unchanged, a notification is
			// raised regardless of _handleComponentChanged. The three sub-editors are then rebound
			// to whatever object BackgroundImage now returns, since an earlier sub-edit may have
			// stored a new designer.
			if (_styleDesigner.BackgroundImage.Value == _image.ValueAsExpression)
			{
				RaiseComponentChanged(_styleDesigner.BackgroundImage);
				_imageSourceEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "Source");
				_imageMimeTypeEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "MIMEType");
				_backgroundRepeatEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, "BackgroundRepeat");
				return;
			}
			// A new image value keeps the current source and repeat but takes the MIME type from
			// its editor. The notification then depends on _handleComponentChanged.
			BackgroundImageDesigner imageDesigner = new BackgroundImageDesigner(_styleDesigner.BackgroundImage.Source, _image.ValueAsExpression, _imageMimeTypeEditor.ValueAsExpression, _styleDesigner.BackgroundImage.BackgroundRepeat);
			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, imageDesigner);
			if (!_handleComponentChanged)
				return;
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		public void RebindStyle(StyleDesigner style)
		{
			// InitializeComponent clears the existing controls and binds freshly created editors
			// to this style.
			_styleDesigner = style;
			InitializeComponent();
		}
	}
}
