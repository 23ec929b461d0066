/*
 * Builds a smart-panel section that edits a style's background color and, when showBackImage is
 * true, its background image value, source, MIME type and repeat mode. Each image sub-editor has
 * its own handler: it builds a new BackgroundImageDesigner from its own new value plus the current
 * values of the other parts. It stores that object through BackgroundImageProperty and then
 * reports the change to the owner's IComponentChangeService. InitializeComponent rebuilds every
 * control, and RebindStyle reruns it against another style designer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class StyleBackgroundEditor : DesignerActionContainer
	{
		public StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true)
		{
		}

		public StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool showBackImage)
			: this(serviceProvider, styleDesigner, owner, true, showBackImage)
		{
		}

		/// <summary>
		/// handleComponentChanged is read only in OnExpressionEditorChangedCallback, when a new
		/// image value is stored; the source, MIME type and repeat handlers always report.
		/// </summary>
		protected StyleBackgroundEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool showBackImage)
			: base(serviceProvider, false)
		{
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
			_styleDesigner = styleDesigner ?? throw new ArgumentNullException(nameof(styleDesigner));
			_owner = owner ?? throw new ArgumentNullException(nameof(owner));
			_showBackImage = showBackImage;
			_handleComponentChanged = handleComponentChanged;

			InitializeComponent();
		}

		/// <summary>
		/// Handlers return while _isInitialized is false, so any ValueChanged raised during the
		/// rebuild cannot write to the style.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_backgroundSectionLabel = new ControlGroupHeadingLabel(_serviceProvider);

			Controls.Clear();

			var imageSource = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.Source));
			var imageMimeType = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.MIMEType));
			var backgroudRepeat = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.BackgroundRepeat));
			_color = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundColorLabel, _styleDesigner, nameof(StyleDesigner.BackgroundColor));
			_image = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundImageLabel, _styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.Value), _styleDesigner, nameof(StyleDesigner.BackgroundImage));
			_imageSourceEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageSource, imageSource);
			_imageMimeTypeEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, ImageSmartPanel.ImageMimeType, imageMimeType);
			_backgroundRepeatEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BackgroundRepeatLabel, backgroudRepeat);

			using var transaction = new Design.Controls.SuspendLayoutTransaction(this, true);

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

			var colorProperty = new List<Control>
			{
				_color,
			};

			if (_showBackImage)
				colorProperty.AddRange(new TypedValueEditor[] { _image, _imageSourceEditor, _imageMimeTypeEditor, _backgroundRepeatEditor });

			Controls.Add(Stack(_backgroundSectionLabel, Stack(1, true, colorProperty.ToArray())));

			AutoSize = true;
			_isInitialized = true;
		}

		private void ImageSourceEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// Only Source comes from its editor; value, MIME type and repeat are copied from the
			// stored image, so this edit changes just one part.
			var backgroundImage = new BackgroundImageDesigner(
					(ImageSource)_imageSourceEditor.Value,
					_styleDesigner.BackgroundImage.Value,
					_styleDesigner.BackgroundImage.MIMEType,
					_styleDesigner.BackgroundImage.BackgroundRepeat);

			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, backgroundImage);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		private void ImageMimeTypeEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			var backgroundImage = new BackgroundImageDesigner(
					_styleDesigner.BackgroundImage.Source,
					_styleDesigner.BackgroundImage.Value,
					_imageMimeTypeEditor.ValueAsExpression,
					_styleDesigner.BackgroundImage.BackgroundRepeat);

			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, backgroundImage);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		private void BackgroundRepeatEditorValueChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			var backgroundImage = new BackgroundImageDesigner(
					_styleDesigner.BackgroundImage.Source,
					_styleDesigner.BackgroundImage.Value,
					_styleDesigner.BackgroundImage.MIMEType,
					_backgroundRepeatEditor.ValueAsExpression);

			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, backgroundImage);
			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		/// <summary>
		/// The argument is passed as the new value, with null member and old value.
		/// </summary>
		private void RaiseComponentChanged(object changedColorString)
		{
			// When the owner has no Site or the site has no change service, the edit stays stored
			// but nothing is reported.
			if (_owner is ReportItem reportItem && reportItem.Site != null)
			{
				var changeService = reportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (changeService == null)
				{
					return;
				}
				changeService.OnComponentChanged(_owner, null, null, changedColorString);
			}
		}

		private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// An equal expression means the image value did not change, for example because the
			// color editor raised the event. The sub-editors are rebound to the object
			// BackgroundImage now returns, because the other handlers replace it with a new
			// instance.
			if (_styleDesigner.BackgroundImage.Value == _image.ValueAsExpression)
			{
				RaiseComponentChanged(_styleDesigner.BackgroundImage);
				_imageSourceEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.Source));
				_imageMimeTypeEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.MIMEType));
				_backgroundRepeatEditor.ComponentProperty = ComponentProperty.Create(_styleDesigner.BackgroundImage, nameof(BackgroundImageDesigner.BackgroundRepeat));

				return;
			}

			// Source and repeat are kept from the stored image, while the MIME type is taken from
			// its editor.
			var backgroundImage = new BackgroundImageDesigner(
					_styleDesigner.BackgroundImage.Source,
					_image.ValueAsExpression,
					_imageMimeTypeEditor.ValueAsExpression,
					_styleDesigner.BackgroundImage.BackgroundRepeat);

			_styleDesigner.BackgroundImageProperty.SetValue(_styleDesigner, backgroundImage);

			// With handleComponentChanged false, the new image is stored but no change
			// notification is sent.
			if (!_handleComponentChanged)
			{
				return;
			}

			RaiseComponentChanged(_styleDesigner.BackgroundImage);
		}

		public void RebindStyle(StyleDesigner styleDesigner)
		{
			_styleDesigner = styleDesigner;
			InitializeComponent();
		}
	}
}
